/*
 * Adds two commands to the content editor's general link field: choosing an asset in the asset
 * selector dialog, and inserting an external link. HandleMessage starts a client pipeline for each
 * command. SelectSingleFile opens the modal selector on its first pass. On postback,
 * ProcessAssetSelectorResult turns the first selected asset into external link XML whose CDATA
 * holds the raw selection JSON. InsertLinkOverride runs the base external link dialog and then
 * copies the old CDATA block into the new link, so the stored selection survives the edit.
 */
using System;
using System.Collections.Specialized;
using System.Security;
using System.Linq;
using System.Web.UI;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Newtonsoft.Json;
using Sitecore;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Web.UI.Sheer;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields
{
    public class AssetSelectorGeneralLinkField : Link
    {
        /// <summary>
        /// The setter is public, so the service can be replaced after construction; the
        /// parameterless constructor fills it from the shared ServiceLocator instance.
        /// </summary>
        public IConnectorConfigurationService ConfigurationService { get; set; }

        public AssetSelectorGeneralLinkField() : this(ServiceLocator.ConnectorConfigurationService)
        {
        }

        public AssetSelectorGeneralLinkField(IConnectorConfigurationService connectorConfigurationService)
        {
            ConfigurationService = connectorConfigurationService;
        }

        public override void HandleMessage(Message message)
        {
            base.HandleMessage(message);

            // The base handler sees every message first; only messages that carry a name and whose
            // id matches this control go further.
            if (message["id"] != ID || string.IsNullOrWhiteSpace(message.Name))
            {
                return;
            }

            switch (message.Name)
            {
                case "alteza:link:insertdamlink":
                    // Runs SelectSingleFile as a client pipeline, so it can pause for the modal
                    // dialog and resume on postback.
                    Sitecore.Context.ClientPage.Start(this, "SelectSingleFile");
                    break;

                case "alteza:link:externallink":
                    Sitecore.Context.ClientPage.Start(this, "InsertExternalLink");
                    break;
            }
        }

        protected void SelectSingleFile(ClientPipelineArgs args)
        {
            // The first pass opens the dialog; the postback pass reads what the dialog returned.
            if (args.IsPostBack)
            {
                ProcessAssetSelectorResult(args);
            }
            else
            {
                var urlString = UIUtil.GetUri("/AssetSelector/AssetSelector.aspx");
                // The shown GetCompactViewParameters uses only mode and types, so this appends
                // "?mode=Image&types=image,file" and the field id does not appear in the URL.
                urlString += ConfigurationService.Configuration.GetCompactViewParameters(assetType: "image,file", mode: AssetSelectorMode.Image.ToString(), sitecoreFieldId: GetFieldId());
                SheerResponse.ShowModalDialog(new ModalDialogOptions(urlString) { Header = "Asset Selector", Width = "1250", Height = "800", Response = true });
                // Pauses the pipeline; because Response is true, the dialog's return value arrives
                // as args.Result on the postback.
                args.WaitForPostBack();
            }
        }

        protected void InsertExternalLink(ClientPipelineArgs args)
        {
            // Passed as pipeline parameters to InsertLinkOverride, whose base InsertLink gets the
            // external link dialog page and its height from them.
            var parameters = new NameValueCollection{
                { "url", "/sitecore/shell/Applications/Dialogs/External link.aspx" },
                { "height", "425" }
            };

            Sitecore.Context.ClientPage.Start(this, "InsertLinkOverride", parameters);
        }


        protected void InsertLinkOverride(ClientPipelineArgs args)
        {
            // Read before base InsertLink, which may replace the value when it handles the
            // postback.
            var currentValue = GetValue();
            base.InsertLink(args);

            // The old CDATA block, the selection JSON written by ProcessAssetSelectorResult, is
            // carried over only for a real result; the literal "undefined" counts as no result.
            if (args.IsPostBack && !string.IsNullOrEmpty(args.Result) && args.Result != "undefined" && currentValue.Contains("<![CDATA["))
            {
                var wrapper = new XmlValue(args.Result, "link");
                var currentWrapper = new XmlValue(currentValue, "link");
                var currentInnerText = currentWrapper.Xml.InnerText;

                // Relies on the new link being self-closing: "<link url=\"x\" />" becomes "<link
                // url=\"x\" ><![CDATA[...]]></link>".
                var result = wrapper.ToString()
                    .Replace("/>", $"><![CDATA[{EscapeCData(currentInnerText)}]]></link>");

                this.SetValue(result);
                this.SetModified();
            }
        }

        protected void ProcessAssetSelectorResult(ClientPipelineArgs args)
        {
            // Does nothing when there is no result or the result equals the current value.
            if (args.HasResult && !Value.Equals(args.Result))
            {
                // Only the first asset is used; null JSON, a null list or an empty list all give
                // null, and the field is left unchanged.
                var asset = JsonConvert.DeserializeObject<AssetSelection>(args.Result)?.Assets?.FirstOrDefault();
                if (asset == null || !IsWebUrl(asset.Url))
                {
                    return;
                }

                // Attribute values are XML-escaped after invalid characters are removed; the whole
                // selection JSON goes into CDATA.
                var result = $"<link text=\"{SecurityElement.Escape(asset.Name.RemoveInvalidXmlChars())}\" " +
                             $"linktype=\"external\" " +
                             $"url=\"{SecurityElement.Escape(asset.Url)}\" " +
                             $"title=\"{SecurityElement.Escape(asset.Description.RemoveInvalidXmlChars())}\">" +
                                $"<![CDATA[{EscapeCData(args.Result)}]]>" +
                             $"</link>";

                this.SetValue(result);
                this.SetModified();
            }
        }

        private string GetFieldId()
        {
            if (ControlAttributes.IndexOf("fld=") == -1)
            {
                return null;
            }

            // Takes the 38 characters after "fld=", the length of a braced GUID; this throws if
            // fewer characters follow.
            return ControlAttributes.Substring(ControlAttributes.IndexOf("fld=") + 4, 38);
        }

        private static bool IsWebUrl(string url)
        {
            // True for absolute http and https URLs and for anything that is not an absolute URI,
            // such as a relative path or null; false only for absolute URIs with another scheme,
            // such as ftp.
            return !Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   || uri.Scheme == Uri.UriSchemeHttp
                   || uri.Scheme == Uri.UriSchemeHttps;
        }

        private static string EscapeCData(string value)
        {
            // CDATA cannot contain "]]>", so each one is split across two sections: "a]]>b"
            // becomes "a]]]]><![CDATA[>b", which reads back as "a]]>b". Null stays null.
            return value?.Replace("]]>", "]]]]><![CDATA[>");
        }
    }
}
