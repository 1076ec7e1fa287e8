/*
 * Selector modes whose names are passed in the asset selector URL.
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Models
{
    public enum AssetSelectorMode
    {
        Image,
        MultiImage
    }
}
