/*
 * Selection command that passes AssetSelectorMode.Image to the inherited SelectAsset, so one image
 * asset is picked per selection.
 */
using Sitecore.Web.UI.Sheer;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Commands
{
    public class SelectDamImageSingleAsset : SelectDamImage
    {
        protected override void HandleSelection(ClientPipelineArgs args)
        {
            SelectAsset(args, AssetSelectorMode.Image);
        }
    }
}
