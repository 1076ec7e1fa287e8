/*
 * Top-level JSON from the asset selector; a null or absent "assets" keeps the empty list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets
{
    public class AssetSelection
    {
        [JsonProperty("assets", NullValueHandling = NullValueHandling.Ignore)]
        public List<Asset> Assets { get; set; } = new List<Asset>();
    }
}
