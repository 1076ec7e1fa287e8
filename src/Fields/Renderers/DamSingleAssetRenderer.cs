/*
 * Renders a single-asset image field by overriding ImageRenderer's source step. The field's XML
 * inner text is parsed as a JSON selection and the first asset's URL is taken. Width, height and
 * crop values from the rendering parameters are then appended as query parameters.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Newtonsoft.Json;
using Sitecore;
using Sitecore.Collections;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Text;
using Sitecore.Xml.Xsl;
using System.Linq;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields.Renderers
{
    public class DamSingleAssetRenderer : ImageRenderer, IAssetRenderer
    {
        /// <summary>
        /// Builds the URL of the selection's first asset, then adds width, height and crop query
        /// parameters taken from the rendering parameters; with no asset the source is empty.
        /// </summary>
        protected override string GetSource()
        {
            var value = new XmlValue(FieldValue, "root");
            var json = value.Xml?.InnerText;
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json ?? string.Empty);
            
            // A null selection reaches the empty-source return through the null-conditional.
            var asset = assetSelection?.Assets.FirstOrDefault();
            if (asset == null) return string.Empty;
            var urlString = new UrlString(asset.Url);

            // "width" is read before "w"; a value that does not parse falls back to 0 and is
            // skipped. For example, w=200 and crop=true on "/a.jpg" give
            // "/a.jpg?width=200&crop=true".
            var width = MainUtil.GetInt(Extract(Parameters, "width", "w"), 0);
            var height = MainUtil.GetInt(Extract(Parameters, "height", "h"), 0);
            var crop = MainUtil.GetBool(Extract(Parameters, "crop"), false);

            if (width != 0)
            {
                urlString.Append("width", width.ToString());
            }

            if (height != 0)
            {
                urlString.Append("height", height.ToString());
            }

            if (crop)
            {
                urlString.Append("crop", "true");
            }

            return urlString.GetUrl();
        }

        /// <summary>
        /// Keys are tried in the order given and the first non-null value wins. An empty string
        /// counts as a value, so it stops the search.
        /// </summary>
        protected override string Extract(SafeDictionary<string> values, params string[] keys)
        {
            Assert.ArgumentNotNull(values, "values");
            Assert.ArgumentNotNull(keys, "keys");
            foreach (var key in keys)
            {
                var value = values[key];
                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }
    }
}
