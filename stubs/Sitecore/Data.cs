// Stands in for Sitecore, the CMS that loads this module: items, fields and media in an in-memory content database.
using System;
using System.Collections.Generic;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Globalization;

namespace Sitecore.Data
{
    public class ID
    {
        public ID(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public static ID Parse(string value) => new ID(Guid.Parse(value));

        public static bool TryParse(string value, out ID id)
        {
            id = Guid.TryParse(value, out var guid) ? new ID(guid) : null;
            return id != null;
        }

        public override string ToString() => Guid.ToString("B").ToUpperInvariant();
    }

    public class Version
    {
        public int Number { get; private set; }

        public static Version Parse(string value) => new Version { Number = MainUtil.GetInt(value, 1) };
    }

    /// <summary>Holds one version of each item the host adds, whatever the language or version asked for.</summary>
    public class Database
    {
        private readonly Dictionary<Guid, Item> items = new Dictionary<Guid, Item>();

        public void Add(Item item) => items[item.ID.Guid] = item;

        /// <summary>
        /// This stub accepts only ID text; a path or anything else gives null, unlike Sitecore,
        /// which also resolves item paths.
        /// </summary>
        public Item GetItem(string id) => ID.TryParse(id, out var itemId) ? GetItem(itemId, null, null) : null;

        public Item GetItem(string id, Language language) => GetItem(id);

        /// <summary>
        /// Language and version are ignored here, unlike Sitecore, which returns the item in the
        /// language and version asked for.
        /// </summary>
        public Item GetItem(ID id, Language language, Version version) => items.TryGetValue(id.Guid, out var item) ? item : null;
    }
}

namespace Sitecore.Data.Items
{
    public class Item
    {
        public Item(ID id, Language language)
        {
            ID = id;
            Language = language;
        }

        public ID ID { get; }

        public Language Language { get; }

        public FieldCollection Fields { get; } = new FieldCollection();

        public string this[string fieldName] => Fields[fieldName]?.Value ?? string.Empty;
    }

    public class MediaItem
    {
        public MediaItem(Item item)
        {
            InnerItem = item;
        }

        public Item InnerItem { get; }

        public static implicit operator MediaItem(Item item) => item == null ? null : new MediaItem(item);
    }
}

namespace Sitecore.Data.Fields
{
    public class Field
    {
        public Field(ID id, string name, string typeKey, string value)
        {
            ID = id;
            Name = name;
            TypeKey = typeKey;
            Value = value;
        }

        public ID ID { get; }

        public string Name { get; }

        public string TypeKey { get; }

        public string Value { get; set; }
    }

    public class FieldCollection : List<Field>
    {
        /// <summary>A field by its ID in text or by its name.</summary>
        public Field this[string name] => ID.TryParse(name, out var id) ? this[id] : Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        public Field this[ID id] => Find(f => f.ID.Guid == id?.Guid);
    }
}

namespace Sitecore.Links.UrlBuilders
{
    public class MediaUrlBuilderOptions
    {
        public bool? Thumbnail { get; set; }

        public int? Height { get; set; }

        public int? MaxWidth { get; set; }

        public bool? UseDefaultIcon { get; set; }

        public static MediaUrlBuilderOptions GetThumbnailOptions(MediaItem item) => new MediaUrlBuilderOptions { Thumbnail = true };
    }
}

namespace Sitecore.Resources.Media
{
    public static class MediaManager
    {
        /// <summary>The media handler URL of the item, with the options that are set in its query.</summary>
        public static string GetMediaUrl(MediaItem item, Links.UrlBuilders.MediaUrlBuilderOptions options)
        {
            var url = new Text.UrlString("/-/media/" + item.InnerItem.ID.Guid.ToString("N") + ".ashx");
            if (options.Thumbnail == true) url.Append("thn", "1");
            if (options.Height != null) url.Append("h", options.Height.ToString());
            if (options.MaxWidth != null) url.Append("mw", options.MaxWidth.ToString());
            return url.GetUrl();
        }
    }
}
