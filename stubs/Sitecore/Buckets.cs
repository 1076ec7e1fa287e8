// Stands in for Sitecore, the CMS that loads this module: the bucket link dialog's search filter.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Sitecore.Data.Items;

namespace Sitecore.Buckets.Util
{
    public static class Constants
    {
        public const string FilterUrlHandleName = "filter";
    }
}

namespace Sitecore.Buckets.FieldTypes
{
    public class SourceFilterBuilderFactory
    {
        public virtual SourceFilterBuilder CreateSourceFilterBuilder(Item item, string fieldId, string source) => new SourceFilterBuilder(item, source);
    }

    /// <summary>Builds a search filter of name and value parts from a field source such as
    /// "StartSearchLocation={…}&amp;FullTextQuery=news" and the item being edited.</summary>
    public class SourceFilterBuilder
    {
        private readonly Item item;
        private readonly NameValueCollection source;
        private readonly List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();

        public SourceFilterBuilder(Item item, string source)
        {
            this.item = item;
            this.source = StringUtil.ParseNameValueCollection(source, '&', '=');
        }

        /// <summary>The location that the source names, else the item being edited.</summary>
        public void BuildLocationPart(string key, string name) => Add(name, source[key] ?? item?.ID.ToString());

        /// <summary>The source's own filter, "name:value|name:value", a part for each pair.</summary>
        public void BuildFilterPart(string key)
        {
            foreach (var pair in (source[key] ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Where(p => p.Contains(':')))
                Add(pair.Substring(0, pair.IndexOf(':')), pair.Substring(pair.IndexOf(':') + 1));
        }

        /// <summary>The source's value under the key; multiple makes a part of each "|"-separated value, and ids writes
        /// a value that is an ID in its braced form.</summary>
        public void BuildPart(string key, string name, bool multiple = false, bool ids = false)
        {
            foreach (var value in multiple ? (source[key] ?? string.Empty).Split('|') : new[] { source[key] })
                Add(name, ids && Data.ID.TryParse(value, out var id) ? id.ToString() : value);
        }

        public List<KeyValuePair<string, string>> GetResult() => parts;

        public string JoinParts(string partSeparator, string nameSeparator, List<KeyValuePair<string, string>> result) =>
            string.Join(partSeparator, result.Select(p => p.Key + nameSeparator + p.Value));

        private void Add(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
                parts.Add(new KeyValuePair<string, string>(name, value));
        }
    }
}
