/*
 * Selection command that passes AssetSelectorMode.MultiImage to the inherited SelectAsset whenever
 * the base class hands it a selection.
 */
using Sitecore.Web.UI.Sheer;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Commands
{
    public class SelectDamImageMultiAsset : SelectDamImage
    {
        protected override void HandleSelection(ClientPipelineArgs args)
        {
            SelectAsset(args, AssetSelectorMode.MultiImage);
        }
    }
}
