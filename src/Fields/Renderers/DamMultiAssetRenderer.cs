using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Newtonsoft.Json;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Xml.Xsl;
using System.Text;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields.Renderers
{
    /// <summary>
    /// Renders each asset in the stored selection as a bare img tag with only a src, in stored
    /// order. No sizing parameters are applied.
    /// </summary>
    public class DamMultiAssetRenderer : ImageRenderer, IAssetRenderer
    {
        public override RenderFieldResult Render()
        {
            var assetSelection = GetAssetSelection();
            var sb = new StringBuilder();
            foreach (var asset in assetSelection.Assets)
            {
                sb.Append("<img");
                AddAttribute(sb, "src", asset.Url);
                sb.Append(" />");
            }
            return new RenderFieldResult(sb.ToString());
        }

        protected AssetSelection GetAssetSelection()
        {
            // The field stores XML under a "root" element, and its inner text carries the JSON
            // selection; missing or empty text gives an empty selection.
            var value = new XmlValue(FieldValue, "root");
            var json = value.Xml?.InnerText;
            return JsonConvert.DeserializeObject<AssetSelection>(json ?? string.Empty) ?? new AssetSelection();
        }
    }
}
