/*
 * Local settings; the picker URL can be set only from inside this assembly.
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration
{
    public class LocalConfiguration
    {
        public string TallerenAssetPickerUrl { get; internal set; }
    }
}
