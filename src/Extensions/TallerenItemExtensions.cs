/*
 * Reads DAM asset selections stored in Sitecore fields. The Item overloads look a field up by name
 * or ID and forward to the Field overloads. IsAssetField gates on the field's type key.
 * GetAssetSelection loads the value as XML, treats its inner text as JSON and deserializes an
 * AssetSelection, which GetSingleAsset and GetMultiAssets then narrow. Null items, missing fields,
 * other field types, empty values and parse failures give null, or false for IsAssetField.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Newtonsoft.Json;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions
{
    public static class TallerenItemExtensions
    {
        public static AssetSelection GetAssetSelection(this Item item, string fieldName)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldName];
            if (field == null)
                return null;

            return GetAssetSelection(field);
        }

        public static AssetSelection GetAssetSelection(this Item item, ID fieldId)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldId];
            if (field == null)
                return null;

            return GetAssetSelection(field);
        }

        /// <summary>
        /// A null field passes the first check because IsAssetField returns false for null, so this
        /// returns null instead of throwing.
        /// </summary>
        public static AssetSelection GetAssetSelection(this Field field)
        {
            if (!field.IsAssetField())
                return null;

            if (string.IsNullOrEmpty(field.Value))
                return null;

            try
            {
                var doc = new XmlDocument();
                // LoadXml throws on malformed or non-XML values; the catch below turns that into a
                // logged error and a null result.
                doc.LoadXml(field.Value);
                // InnerText joins the text and CDATA content of every node, so a value like
                // "<root>{json}</root>" yields just the JSON string.
                var json = doc.InnerText;
                if (string.IsNullOrEmpty(json))
                    return null;

                return JsonConvert.DeserializeObject<AssetSelection>(json);
            }
            catch (Exception e)
            {
                // JSON errors from deserialization land here as well, so callers get null rather
                // than an exception for a corrupt value.
                Log.Error("TallerenItemExtensions.GetAssetSelection failed to extract JSON from field.", e, new object());
            }

            return null;
        }

        public static bool IsAssetField(this Item item, string fieldName)
        {
            if (item == null)
                return false;

            var field = item.Fields[fieldName];
            return field?.IsAssetField() == true;
        }

        public static bool IsAssetField(this Item item, ID fieldId)
        {
            if (item == null)
                return false;

            var field = item.Fields[fieldId];
            return field?.IsAssetField() == true;
        }

        /// <summary>
        /// Only these five type keys count as asset fields; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public static bool IsAssetField(this Field field)
        {
            if (field == null)
                return false;

            var type = field.TypeKey;
            switch (type)
            {
                case "hdisimagesingleasset":
                case "hdisimagemultiasset":
                case "hdisimagesinglefile":
                case "hdisgenerallink":
                case "hdisgenerallinksearch":
                    return true;
            }

            return false;
        }

        public static Asset GetSingleAsset(this Item item, string fieldName)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldName];
            if (field == null)
                return null;

            return GetSingleAsset(field);
        }

        public static Asset GetSingleAsset(this Item item, ID fieldId)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldId];
            if (field == null)
                return null;

            return GetSingleAsset(field);
        }

        public static Asset GetSingleAsset(this Field field)
        {
            if (field == null)
                return null;

            var assetSelection = GetAssetSelection(field);
            // Returns null when there is no selection, its Assets list is null, or the list is
            // empty.
            return assetSelection?.Assets?.FirstOrDefault();
        }

        public static IEnumerable<Asset> GetMultiAssets(this Item item, string fieldName)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldName];
            if (field == null)
                return null;

            return GetMultiAssets(field);
        }

        public static IEnumerable<Asset> GetMultiAssets(this Item item, ID fieldId)
        {
            if (item == null)
                return null;

            var field = item.Fields[fieldId];
            if (field == null)
                return null;

            return GetMultiAssets(field);
        }

        public static IEnumerable<Asset> GetMultiAssets(this Field field)
        {
            if (field == null)
                return null;

            var assetSelection = GetAssetSelection(field);
            // Hands back the deserialized list itself, which may be null rather than empty, so
            // callers must check for null.
            return assetSelection?.Assets;
        }
    }
}
