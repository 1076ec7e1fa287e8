/*
 * Render-field step for image fields that also handles two asset field types. Ordinary images go
 * to the base renderer, and so do asset-type fields whose value does not start with "<asset".
 * Asset values that start with "<asset" go to a single- or multi-asset renderer chosen by field
 * type. That renderer is set up from the args, and its output becomes the field result. Any other
 * field is left untouched.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields.Renderers;
using Sitecore.Pipelines.RenderField;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Pipelines.RenderField
{
    public class RenderDamImageField : GetImageFieldValue
    {
        public override void Process(RenderFieldArgs args)
        {
            if (IsImage(args))
            {
                base.Process(args);
                return;
            }

            if (!IsDamImage(args))
            {
                return;
            }

            var imageRenderer = CreateRenderer(args);
            ConfigureRenderer(args, imageRenderer);
            SetRenderFieldResult(imageRenderer.Render(), args);
        }

        protected override bool IsImage(RenderFieldArgs args)
        {
            // For the two asset types, this is true only when there is a value and it does not
            // start with "<asset"; a null value gives false.
            return args.FieldTypeKey != "hdisimagesingleasset" && args.FieldTypeKey != "hdisimagemultiasset"
                ? base.IsImage(args)
                : args != null && args.FieldValue?.StartsWith("<asset", System.StringComparison.OrdinalIgnoreCase) == false;
        }

        protected bool IsDamImage(RenderFieldArgs args)
        {
            return args.FieldTypeKey == "hdisimagesingleasset" || args.FieldTypeKey == "hdisimagemultiasset"
                ? args != null && args.FieldValue?.StartsWith("<asset", System.StringComparison.OrdinalIgnoreCase) == true
                : false;
        }


        protected void ConfigureRenderer(RenderFieldArgs args, IAssetRenderer imageRenderer)
        {
            var item = args.Item;
            imageRenderer.Item = item;
            imageRenderer.FieldName = args.FieldName;
            imageRenderer.FieldValue = args.FieldValue;
            imageRenderer.Parameters = args.Parameters;

            if (item == null)
            {
                return;
            }

            // Adds the item's language name under "la" to the renderer parameters; skipped when
            // there is no item.
            imageRenderer.Parameters.Add("la", item.Language.Name);
        }

        protected IAssetRenderer CreateRenderer(RenderFieldArgs args)
        {
            if (args.FieldTypeKey == "hdisimagesingleasset")
            {
                return new DamSingleAssetRenderer();
            }

            if (args.FieldTypeKey == "hdisimagemultiasset")
            {
                return new DamMultiAssetRenderer();
            }

            // Process cannot reach this, because IsDamImage lets through only the two types
            // handled above.
            throw new System.Exception($"Invalid field type {args.FieldTypeKey}. No renderer available.");
        }
    }
}
