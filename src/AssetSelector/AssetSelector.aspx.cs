/*
 * Backs the asset selector page by exposing three values: mode and types from the query string,
 * with Image and image,file passed as fallbacks, and the picker URL from the shared configuration
 * service.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.AssetSelector
{
    public class AssetSelector : System.Web.UI.Page
    {
        public string Mode => Request.QueryString.Get("mode", "Image");
        public string AssetTypes => Request.QueryString.Get("types", "image,file");
        public string AssetPickerUrl => ServiceLocator.ConnectorConfigurationService.Configuration.Local.TallerenAssetPickerUrl;
    }
}
