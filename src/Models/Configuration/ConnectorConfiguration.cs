/*
 * Holds the loaded settings and builds the selector query string; only mode and assetType are
 * used, e.g. "?mode=Image&types=image,file".
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration
{
    public class ConnectorConfiguration
    {
        public LocalConfiguration Local { get; set; }

        public string GetCompactViewParameters(string language = null, string assetType = "image,file", string mode = null, string preselectedAssets = null, string sitecoreFieldId = null)
        {
            return $"?mode={mode}&types={assetType}";
        }
    }
}
