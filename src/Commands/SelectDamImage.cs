/*
 * Implements a page-editor command that lets an editor pick DAM images for a field and writes the
 * selection back into the editor. Execute stores the posted raw value and starts a Sheer client
 * pipeline at Run. Run resolves the item and field into the shared Item and Field properties and
 * then calls the subclass's HandleSelection. SelectAsset is called from there with a mode and runs
 * in two passes. The first pass preselects the assets already stored in the field, opens the
 * selector dialog and waits. The postback pass wraps the returned JSON in an asset element,
 * renders it through RenderImages and pushes both values to the editor.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Shell.Applications.WebEdit.Commands;
using Sitecore.Shell.Framework.Commands;
using Sitecore.Web;
using Sitecore.Web.UI.Sheer;
using Sitecore;
using Sitecore.Collections;
using Sitecore.Resources.Media;
using Sitecore.Xml.Xsl;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Commands
{
    public abstract class SelectDamImage : WebEditImageCommand
    {
        /// <summary>
        /// Supplies the compact-view query string that SelectAsset appends to the selector URL.
        /// </summary>
        public IConnectorConfigurationService ConfigurationService { get; set; }

        /// <summary>
        /// Item and Field are set by Run just before HandleSelection, so SelectAsset, which reads
        /// Field, is only usable after Run has resolved them.
        /// </summary>
        protected Item Item { get; set; }
        protected Field Field { get; set; }

        /// <summary>
        /// The parameterless constructor takes the service from ServiceLocator, and the other one
        /// lets a caller pass its own.
        /// </summary>
        public SelectDamImage() : this(ServiceLocator.ConnectorConfigurationService)
        {
        }

        public SelectDamImage(IConnectorConfigurationService connectorConfigurationService)
        {
            this.ConfigurationService = connectorConfigurationService;
        }

        /// <summary>
        /// Executes the command in the specified context.
        /// </summary>
        /// <param name="context">The context.</param><contract><requires name="context" condition="not null" /></contract>
        public override void Execute(CommandContext context)
        {
            Assert.ArgumentNotNull(context, "context");            
            // Expands the web-edit parameters into context.Parameters, which later supplies
            // itemid, fieldid, controlid and webeditparams to the pipeline.
            WebEditCommand.ExplodeParameters(context);
            // The editor's current raw field value is carried along to the pipeline as fieldValue.
            string fieldValue = WebUtil.GetFormValue("scPlainValue");
            context.Parameters.Add("fieldValue", fieldValue);
            // The same parameter collection comes back to Run on every pass, including the
            // postback after the dialog closes.
            Context.ClientPage.Start(this, "Run", context.Parameters);
        }

        /// <summary>
        /// Runs the pipeline.
        /// </summary>
        /// <param name="args">The args.</param>
        protected virtual void Run(ClientPipelineArgs args)
        {
            Item item = Context.ContentDatabase.GetItem(args?.Parameters["itemid"]);
            Field field = item?.Fields[args?.Parameters["fieldid"]];

            // If any of these is missing, the command ends quietly without opening a dialog.
            if (args == null || item == null || field == null)
            {
                return;
            }

            Item = item;
            Field = field;
            HandleSelection(args);
        }

        protected abstract void HandleSelection(ClientPipelineArgs args);

        protected void SelectAsset(ClientPipelineArgs args, AssetSelectorMode mode)
        {
            AssetSelection assetSelection;
            string preselectedAssets;

            // The postback pass runs after the modal closes; a closed dialog with no result leaves
            // the field unchanged.
            if (args.IsPostBack)
            {
                if (args.HasResult)
                {
                    // The stored value becomes XML whose text is the selector's JSON, wrapped as
                    // CDATA so the JSON needs no escaping.
                    args.Result = $"<asset><![CDATA[{args.Result}]]></asset>";
                    SheerResponse.SetAttribute("scHtmlValue", "value", RenderField(args));
                    SheerResponse.SetAttribute("scPlainValue", "value", args.Result);
                    // Calls the page's scSetHtmlValue for the edited control so it picks up the
                    // two values just set.
                    SheerResponse.Eval($"scSetHtmlValue('{args.Parameters["controlid"]}')");
                }
                return;
            }

            // The existing value is read as selection JSON only when its document element is
            // asset; any other value means nothing is preselected.
            var content = new XmlValue(Field.Value, "root");
            if (content?.Xml?.DocumentElement?.Name == "asset")
            {
               
                var json = content.Xml.InnerText;
                // A null deserialization falls back to an empty selection; for example, asset IDs
                // 12 and 34 give "12,34".
                assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json) ?? new AssetSelection();
                preselectedAssets = string.Join(",", assetSelection.Assets.Select(x => x.Id));
            }
            else
            {
                preselectedAssets = null;
            }

            var url = UIUtil.GetUri("/AssetSelector/AssetSelector.aspx");
            // Passes asset type "image", the mode name (Image or MultiImage), the preselected IDs
            // and the field ID.
            url += ConfigurationService.Configuration.GetCompactViewParameters(null, "image", mode.ToString(), preselectedAssets, Field?.ID.ToString());
            SheerResponse.ShowModalDialog(new ModalDialogOptions(url) {
                    Header = "Asset Selector",
                    Width = "1250",
                    Height = "800",
                    Response = true
                });
            // Suspends the pipeline until the dialog responds, after which Run is invoked again
            // with IsPostBack set.
            args.WaitForPostBack();
        }

        private string RenderField(ClientPipelineArgs args)
        {
            // Only the class entry of the &-and-= separated web-edit parameters is used; a missing
            // entry becomes an empty string.
            NameValueCollection fieldParameters = StringUtil.ParseNameValueCollection(args.Parameters["webeditparams"], '&', '=');
            string className = fieldParameters["class"] ?? string.Empty;
            var renderResult = RenderImages(args.Result, className);
            return renderResult.FirstPart + renderResult.LastPart;
        }  

        /// <summary>
        /// Parses the asset XML, deserializes its text as an AssetSelection and emits one img per
        /// asset inside a div. For example, two assets with class "hero" give the classes
        /// "alteza-dam-image alteza-dam-multiasset hero". Both the class name and each URL are
        /// HTML-encoded.
        /// </summary>
        public static RenderFieldResult RenderImages(string fieldValue, string className)
        {
            var xml = new XmlValue(fieldValue, "root");
            var json = xml?.Xml?.InnerText;
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json);
            var assetCountClass = "singleasset";
            if (assetSelection.Assets.Count > 1)
            {
                assetCountClass = "multiasset";
            }
            var result = $"<div class=\"alteza-dam-image alteza-dam-{assetCountClass} {HttpUtility.HtmlEncode(className)}\">";

            foreach (var asset in assetSelection.Assets)
            {
                result = $"{result}<img src=\"{HttpUtility.HtmlEncode(asset.Url)}\" />";
            }

            result = $"{result}</div>";
            return new RenderFieldResult(result);
        }
    }
}
