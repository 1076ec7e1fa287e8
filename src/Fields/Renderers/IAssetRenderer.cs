/*
 * Contract for rendering a DAM asset field: the caller sets item, field name, value and
 * parameters, then calls Render.
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields.Renderers
{
    using Sitecore;
    using Sitecore.Collections;
    using Sitecore.Data.Items;
    using Sitecore.Xml.Xsl;

    public interface IAssetRenderer
    {
        Item Item { get; set; }
        string FieldName { get; set; }
        string FieldValue { get; set; }
        SafeDictionary<string> Parameters { get; set; }
        RenderFieldResult Render();
    }
}
