/*
 * Implements a page-editor command that lets an editor pick a DAM image or file for a link field
 * and stores it as an external link. Execute captures the posted raw value and starts a Sheer
 * pipeline at Run. Run's first pass opens the asset selector for the image and file types in
 * single Image mode and waits. On postback, ProcessAssetSelectorResult turns the JSON result into
 * link XML. RenderLink then renders that XML with a FieldRenderer, using ParseParameters for the
 * web-edit parameters, and Run sends the HTML and raw value back to the editor.
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Commands
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Security;
    using Newtonsoft.Json;
    using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;
    using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
    using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration;
    using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
    using Sitecore;
    using Sitecore.Collections;
    using Sitecore.Data;
    using Sitecore.Data.Fields;
    using Sitecore.Data.Items;
    using Sitecore.Diagnostics;
    using Sitecore.Globalization;
    using Sitecore.Shell.Applications.WebEdit.Commands;
    using Sitecore.Shell.Framework.Commands;
    using Sitecore.Sites;
    using Sitecore.Web;
    using Sitecore.Web.UI;
    using Sitecore.Web.UI.Sheer;
    using Sitecore.Web.UI.WebControls;
    using Sitecore.Xml.Xsl;

    public class SelectDamLink : WebEditLinkCommand
    {
        public IConnectorConfigurationService ConfigurationService { get; set; }
        /// <summary>
        /// Field is reassigned on every pass of Run and is read when building the selector URL.
        /// </summary>
        protected Field Field { get; set; }

        public SelectDamLink() : this(ServiceLocator.ConnectorConfigurationService)
        {
        }

        public SelectDamLink(IConnectorConfigurationService connectorConfigurationService)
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
            string fieldValue = WebUtil.GetFormValue("scPlainValue");
            context.Parameters.Add("fieldValue", fieldValue);
            // Run receives these parameters on the first call and again on the postback after the
            // dialog closes.
            Context.ClientPage.Start(this, "Run", context.Parameters);
        }

        /// <summary>
        /// Runs the pipeline.
        /// </summary>
        /// <param name="args">The args.</param>
        protected void Run(ClientPipelineArgs args)
        {
            Item item = Context.ContentDatabase.GetItem(args?.Parameters["itemid"]);
            Field field = item?.Fields[args?.Parameters["fieldid"]];

            // If the arguments, item or field are missing, the command ends quietly without a
            // dialog.
            if (args == null || item == null || field == null)
            {
                return;
            }

            Field = field;
            if (args.IsPostBack)
            {
                if (args.HasResult)
                {
                    // The JSON result is replaced by link XML, or by an empty string when no asset
                    // was chosen, and that becomes the stored plain value.
                    args.Result = ProcessAssetSelectorResult(args.Result);

                    RenderFieldResult renderFieldResult = this.RenderLink(args);
                    string html = renderFieldResult.ToString();
                    // When rendering produces no HTML, the editor shows the default link text
                    // instead of an empty control.
                    SheerResponse.SetAttribute("scHtmlValue", "value", string.IsNullOrEmpty(html) ? WebEditLinkCommand.GetDefaultText() : html);
                    SheerResponse.SetAttribute("scPlainValue", "value", args.Result);
                    ScriptInvokationBuilder invokationBuilder = new ScriptInvokationBuilder("scSetHtmlValue");
                    invokationBuilder.AddString(args?.Parameters["controlid"], Array.Empty<object>());
                    // The extra true argument is added when the HTML has markup but no text once
                    // tags are removed, for example a link wrapping only an image.
                    if (!string.IsNullOrEmpty(html) && string.IsNullOrEmpty(StringUtil.RemoveTags(html)))
                        invokationBuilder.Add("true");
                    SheerResponse.Eval(invokationBuilder.ToString());
                }
                return;
            }

            var url = UIUtil.GetUri("/AssetSelector/AssetSelector.aspx");
            // Only one asset can be picked (Image mode), both images and files are offered, and no
            // preselection is sent.
            url += this.ConfigurationService.Configuration.GetCompactViewParameters(null, "image,file", AssetSelectorMode.Image.ToString(), null, Field?.ID.ToString());
            SheerResponse.ShowModalDialog(new ModalDialogOptions(url)
            {
                Header = "Asset Selector",
                Width = "1250",
                Height = "800",
                Response = true
            });
            // Suspends the pipeline; the dialog's response re-enters Run with IsPostBack set.
            args.WaitForPostBack();
        }

        /// <summary>
        /// Processes the asset selector result.
        /// </summary>
        /// <param name="result">The result.</param>
        public string ProcessAssetSelectorResult(string result)
        {
            // Only the first asset is used; a null selection, null asset list or empty list all
            // yield an empty string.
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(result);
            var asset = assetSelection?.Assets?.FirstOrDefault();
            if (asset == null)
            {
                return string.Empty;
            }

            // The name, URL and description go into attributes escaped by SecurityElement.Escape,
            // so a name "A & B" becomes text="A &amp; B". The full JSON is kept in CDATA.
            return $"<link text=\"{SecurityElement.Escape(asset.Name)}\" linktype=\"external\" url=\"{SecurityElement.Escape(asset.Url)}\" title=\"{SecurityElement.Escape(asset.Description)}\"><![CDATA[{result}]]></link>";
        }

        /// <summary>
        /// Renders the field result.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private RenderFieldResult RenderLink(ClientPipelineArgs args)
        {
            Assert.ArgumentNotNull(args, nameof(args));
            string itemId = args.Parameters["itemid"];
            string language = args.Parameters["language"];
            string version = args.Parameters["version"];
            string fieldId = args.Parameters["fieldid"];
            // Unlike Run, this lookup uses the language and version from the parameters, so the
            // rendering matches the version being edited.
            Item item = Context.ContentDatabase.GetItem(ID.Parse(itemId), Language.Parse(language), Sitecore.Data.Version.Parse(version));
            if (item == null)
            {
                // The empty result then makes Run fall back to the default link text.
                SheerResponse.Alert("The item was not found.\n\nIt may have been deleted by another user.", new string[0]);
                return new RenderFieldResult();
            }
            Field field = item.Fields[ID.Parse(fieldId)];
            using (FieldRenderer fieldRenderer = new FieldRenderer())
            {
                string queryString = args.Parameters["webeditparams"];
                SafeDictionary<string> parameters = new SafeDictionary<string>();
                if (!string.IsNullOrEmpty(queryString))
                    parameters = this.ParseParameters(queryString);
                fieldRenderer.Item = item;
                fieldRenderer.FieldName = field.Name;
                fieldRenderer.Parameters = WebUtil.BuildQueryString(parameters, false);
                // Renders the new, not yet saved value, and turns off web editing so the output is
                // plain markup without editor chrome.
                fieldRenderer.OverrideFieldValue(args.Result);
                fieldRenderer.DisableWebEditing = true;
                // When the page names a site, rendering runs inside that site's context; the
                // assert fails if the name resolves to no site.
                string formValue = WebUtil.GetFormValue("scSite");
                if (!string.IsNullOrEmpty(formValue))
                {
                    SiteContext siteContext = SiteContextFactory.GetSiteContext(formValue);
                    Assert.IsNotNull(siteContext, "siteContext");
                    using (new SiteContextSwitcher(siteContext))
                        return fieldRenderer.RenderField();
                }
                else
                    return fieldRenderer.RenderField();
            }
        }

        private SafeDictionary<string> ParseParameters(string queryString)
        {
            // Keys are case-insensitive, and the literal "undefined" is treated like no
            // parameters.
            var parameters = new SafeDictionary<string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(queryString) || queryString == "undefined")
            {
                return parameters;
            }

            var tokenKey = "text";
            // When "text=" appears, everything after it becomes the URL-encoded text value and no
            // other parameter is kept, so text containing & is not split. For example, "text=Read
            // more&x" gives text "Read+more%26x".
            var tokenPosition = queryString.IndexOf(tokenKey + "=", StringComparison.Ordinal);
            if (tokenPosition > -1)
            {
                var data = queryString.Substring(tokenPosition + tokenKey.Length + 1);
                parameters[tokenKey] = WebUtility.UrlEncode(data);
            }
            else
            {
                parameters = WebUtil.ParseQueryString(queryString);
            }

            return parameters;
        }
    }
}
