/*
 * JSON model of one selected asset. It compares by Id, ignoring case, against the other object's
 * ToString, and builds resize URLs from query parameters.
 */
using System;
using Newtonsoft.Json;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets
{
    public class Asset : IComparable
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
        public int CompareTo(object obj)
        {
            return string.Compare(Id, obj?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null values show as empty: width 200 alone gives
        /// "{Url}?width=200&amp;height=&amp;crop=False".
        /// </summary>
        public string GetResizedUrl(int? width = null, int? height = null, bool? crop = false)
        {
            return $"{Url}?width={width}&height={height}&crop={crop}";
        }
    }
}
