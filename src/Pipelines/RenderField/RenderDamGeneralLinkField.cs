/*
 * Link field renderer that also handles the hdisgenerallink and hdisgenerallinksearch field types.
 */
using Sitecore.Pipelines.RenderField;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Pipelines.RenderField
{
    public class RenderDamGeneralLinkField : GetLinkFieldValue
    {
        protected override bool SkipProcessor(RenderFieldArgs args)
        {
            // Skips only when the base would skip and the type is neither custom link type.
            return base.SkipProcessor(args) && args.FieldTypeKey != "hdisgenerallink" &&
                   args.FieldTypeKey != "hdisgenerallinksearch";
        }
    }
}
