/*
 * Extends the Content Editor image field so it can hold either an ordinary image value or a DAM
 * asset selection, stored as JSON inside a CDATA section of an <asset> element. HandleMessage
 * routes client messages for this control into Sheer client pipelines that open the asset
 * selector, remove, reorder or clear assets, or show image properties. Each of those steps
 * deserializes the element's inner text, changes the selection and writes it back with SetValue
 * and SetModified. DoRender draws thumbnails with links that post those same messages, and defers
 * to the base rendering when the value is not an asset selection.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Assets;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Newtonsoft.Json;
using Sitecore;
using Sitecore.Diagnostics;
using Sitecore.Globalization;
using Sitecore.Pipelines;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Web;
using Sitecore.Web.UI.Sheer;
using System.Linq;
using System.Web;
using System.Web.UI;
using Constants = Sitecore.Buckets.Util.Constants;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields
{
    public class AssetSelectorImageField : SitecoreImageField
    {
        /// <summary>
        /// Supplies the connector configuration used to build the asset selector query string; it
        /// is settable, so a different service can be assigned after construction.
        /// </summary>
        public IConnectorConfigurationService ConfigurationService { get; set; }

        /// <summary>
        /// The parameterless constructor resolves the configuration service through ServiceLocator.
        /// </summary>
        public AssetSelectorImageField() : this(ServiceLocator.ConnectorConfigurationService) { }

        public AssetSelectorImageField(IConnectorConfigurationService connectorConfigurationService)
        {
            ConfigurationService = connectorConfigurationService;
        }

        public override void HandleMessage(Message message)
        {
            Assert.ArgumentNotNull(message, nameof(message));

            // The base gets every message first, so its own commands still work; the check below
            // then ignores messages addressed to another control or without a name.
            base.HandleMessage(message);
            if (message["id"] != ID || string.IsNullOrWhiteSpace(message.Name)) return;

            // Only the clear and move pipelines receive these args; the asset ID from the message
            // travels as the args' message text, which those methods read back from args.Message.
            var args = new ClientPipelineArgs();
            if (!string.IsNullOrEmpty(message["asset"]))
            {
                args.AddMessage(message["asset"]);
            }

            switch (message.Name)
            {
                case "alteza:image:selectsingleasset":
                    Sitecore.Context.ClientPage.Start(this, "SelectSingleAsset");
                    break;
                case "alteza:image:selectmultiasset":
                    Sitecore.Context.ClientPage.Start(this, "SelectMultiAsset");
                    break;
                case "alteza:image:clearasset":
                    Sitecore.Context.ClientPage.Start(this, "ClearAsset", args);
                    break;
                case "alteza:image:moveright":
                    Sitecore.Context.ClientPage.Start(this, "MoveAssetRight", args);
                    break;
                case "alteza:image:moveleft":
                    Sitecore.Context.ClientPage.Start(this, "MoveAssetLeft", args);
                    break;
                case "alteza:image:clear":
                    Sitecore.Context.ClientPage.Start(this, "Clear");
                    break;
                case "alteza:image:properties":
                    Sitecore.Context.ClientPage.Start(this, "ShowPropertiesOverride");
                    break;
                default:
                    // Any other named message of this field's own for this control empties the value,
                    // marking the field modified only when there was something to clear; the base's
                    // messages (browse, edit, refresh) are left to the base.
                    if (!message.Name.StartsWith("alteza:image:")) break;
                    if (Value.Length > 0)
                    {
                        SetModified();
                    }
                    Value = string.Empty;
                    break;
            }
        }

        protected void SelectSingleAsset(ClientPipelineArgs args)
        {
            SelectAsset(args, AssetSelectorMode.Image);
        }

        protected void SelectMultiAsset(ClientPipelineArgs args)
        {
            SelectAsset(args, AssetSelectorMode.MultiImage);
        }

        /// <summary>
        /// Runs twice as a Sheer pipeline: the first pass opens the modal selector and waits, and
        /// the pipeline resumes with IsPostBack set, when the dialog's result is stored.
        /// </summary>
        protected void SelectAsset(ClientPipelineArgs args, AssetSelectorMode mode)
        {
            if (args.IsPostBack)
            {
                ProcessAssetSelectorResult(args);
                return;
            }

            // This is the pre-selection passed to the dialog: assets with IDs a1 and b2 give
            // "a1,b2"; it stays null when the value is an ordinary image.
            string existing = null;
            if (XmlValue?.Xml?.DocumentElement?.Name == "asset")
            {
                var json = XmlValue.Xml.InnerText;
                var selection = JsonConvert.DeserializeObject<AssetSelection>(json) ?? new AssetSelection();
                existing = string.Join(",", selection.Assets.Select(x => x.Id));
            }

            var url = UIUtil.GetUri("/AssetSelector/AssetSelector.aspx");
            // The query string carries the mode name (Image or MultiImage), the pre-selected IDs
            // and the field ID read from the control attributes.
            url += ConfigurationService.Configuration.GetCompactViewParameters(null, "image", mode.ToString(), existing, GetFieldId());

            var options = new ModalDialogOptions(url)
            {
                Header = "Asset Selector",
                Width = "1250",
                Height = "800",
                Response = true
            };
            SheerResponse.ShowModalDialog(options);
            args.WaitForPostBack();
        }

        protected void ProcessAssetSelectorResult(ClientPipelineArgs args)
        {
            Assert.ArgumentNotNull(args, nameof(args));

            // The dialog's result is stored as-is inside CDATA, the same shape the other methods
            // parse; the value is rewritten and marked modified only when it has changed.
            var xmlValue = $"<asset><![CDATA[{args.Result}]]></asset>";
            if (args.HasResult && !Value.Equals(xmlValue))
            {
                SetValue(xmlValue);
                SetModified();
            }
        }

        protected void ClearAsset(ClientPipelineArgs args)
        {
            if (XmlValue?.Xml?.DocumentElement?.Name != "asset") return;
            
            // Newline characters are trimmed from the carried ID before it is compared with the
            // asset IDs.
            var removeId = args.Message?.Trim('\n');
            var json = XmlValue.Xml.InnerText;
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json);
            var asset = assetSelection.Assets.FirstOrDefault(x => x.Id.Equals(removeId));
            // Only the first asset with a matching ID is removed; when none is left the value
            // becomes empty, so DoRender falls back to the base image rendering.
            assetSelection.Assets.Remove(asset);

            var xmlValue = assetSelection.Assets.Any() 
                ? $"<asset><![CDATA[{JsonConvert.SerializeObject(assetSelection)}]]></asset>" 
                : string.Empty;
            SetValue(xmlValue);
            SetModified();
        }

        protected void MoveAssetRight(ClientPipelineArgs args)
        {
            MoveAsset(args, true);
        }
        
        protected void MoveAssetLeft(ClientPipelineArgs args)
        {
            MoveAsset(args, false);
        }

        /// <summary>
        /// Empties the whole value, whether it held an ordinary image or a DAM selection.
        /// </summary>
        protected void Clear(ClientPipelineArgs args)
        {
            SetValue(string.Empty);
            SetModified();
        }

        protected void ShowPropertiesOverride(ClientPipelineArgs args)
        {
            // The base properties dialog is offered only for ordinary image values; DAM selections
            // get an alert instead.
            if (XmlValue?.Xml?.DocumentElement?.Name == "asset")
            {
                SheerResponse.Alert(Translate.Text("You cannot show properties on DAM selections."));
                return;
            }
            ShowProperties(args);
        }

        protected override void DoRender(HtmlTextWriter output)
        {
            // Values that are empty or are not an asset selection, including ordinary image
            // values, are drawn by the base control.
            if (XmlValue?.Xml?.DocumentElement?.Name != "asset" || string.IsNullOrEmpty(XmlValue?.Xml?.InnerText))
            {
                base.DoRender(output);
                return;
            }

            var json = XmlValue.Xml.InnerText;
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json);
            
            output.Write("<div id=\"" + ID + "_pane\" class=\"scContentControlImagePane\" style=\"border-top: 1px solid #ccc\">");
            output.Write("<div class=\"scContentControlImageImage\" style=\"text-align:left\">");

            var imageStyle = "display:inline-block; position: relative; margin-right: 10px";
            var closeStyle = "position: absolute; right: 5px; top: 5px; background: #fff; border: 1px solid #000; text-decoration: none; box-shadow: 2px 2px 2px rgba(0,0,0,0.5); border-radius: 5px";
            var arrowStyle = "position: absolute; bottom: 8px; background: #fff; border: 1px solid #000; text-decoration: none; font-size: 16px; padding: 0 3px; box-shadow: 2px 2px 2px rgba(0,0,0,0.5); border-radius: 5px";
            // The running position limits each thumbnail's arrow links to moves that stay inside
            // the list.
            var index = 0;
            foreach (var asset in assetSelection.Assets)
            {
                output.Write("<div style=\"" + imageStyle + "\">");
                if (asset != null)
                {
                    output.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(asset.Url) + "\" height=\"160\" />");
                }
                else
                {
                    output.Write("<div style=\"border:1px solid #000; width: 140px; height: 140px; padding: 10px;\">Could not load preview. Derivative '" + HttpUtility.HtmlEncode(asset.Url) + "' not found.</div>");
                }
                if (assetSelection.Assets.Count > 0)
                {
                    // Each link posts a message back to HandleMessage with this control's ID and
                    // the asset's ID, encoded for use inside the script string.
                    output.Write("<a href=\"#\" style=\"" + closeStyle + "\" onclick=\"javascript:return scForm.postEvent(this,event,'alteza:image:clearasset(id=" + ID + ",asset=" + EncodeMessageArgument(asset.Id) + ")')\">&#10060;</a>");
                }
                if (assetSelection.Assets.Count > 1)
                {
                    // With three assets, index 0 gets only the right arrow, index 1 gets both, and
                    // index 2 gets only the left arrow, since 2 is greater than Count - 2 = 1.
                    if (index <= (assetSelection.Assets.Count - 2))
                    {
                        output.Write("<a href=\"#\" style=\"" + arrowStyle + "; right: 5px\" onclick=\"javascript:return scForm.postEvent(this,event,'alteza:image:moveright(id=" + ID + ",asset=" + EncodeMessageArgument(asset.Id) + ")')\">&#129094;</a>");
                    }
                    if (index > 0)
                    {
                        output.Write("<a href=\"#\" style=\"" + arrowStyle + "; left: 5px\" onclick=\"javascript:return scForm.postEvent(this,event,'alteza:image:moveleft(id=" + ID + ",asset=" + EncodeMessageArgument(asset.Id) + ")')\">&#129092;</a>");
                    }
                }
                output.Write("</div>");
                index++;
            }

            output.Write("</div>");
            output.Write("<div id=\"" + ID + "_details\" class=\"scContentControlImageDetails\">");
            // The caption switches between plural and singular wording depending on how many
            // assets are shown.
            if (assetSelection.Assets.Count > 1)
            {
                output.Write("<div>" + Translate.Text("These images are selected from the DAM.") + "</div>");
            }
            else
            {
                output.Write("<div>" + Translate.Text("This image is selected from the DAM.") + "</div>");
            }
            output.Write("</div>");
            output.Write("</div>");
        }

        /// <summary>
        /// Reorders by removing the asset and reinserting it one place over: moving B right in [A,
        /// B, C] removes index 1 to give [A, C], then inserts at 2 to give [A, C, B]; moving B left
        /// inserts at 0 to give [B, A, C]. DoRender only offers the arrows that keep the target
        /// index in range.
        /// </summary>
        private void MoveAsset(ClientPipelineArgs args, bool moveRight)
        {
            Assert.ArgumentNotNull(args, nameof(args));

            if (XmlValue?.Xml?.DocumentElement?.Name != "asset") return;

            var moveId = args.Message?.Trim('\n');
            var json = XmlValue.Xml.InnerText;
            var assetSelection = JsonConvert.DeserializeObject<AssetSelection>(json);
            var idx = assetSelection.Assets.FindIndex(x => x.Id.Equals(moveId));
            var asset = assetSelection.Assets[idx];
            assetSelection.Assets.RemoveAt(idx);
            if (moveRight)
            {
                assetSelection.Assets.Insert(idx + 1, asset);
            }
            else
            {
                assetSelection.Assets.Insert(idx - 1, asset);
            }
            var xmlValue = assetSelection.Assets.Any() 
                ? $"<asset><![CDATA[{JsonConvert.SerializeObject(assetSelection)}]]></asset>" 
                : string.Empty;
            SetValue(xmlValue);
            SetModified();
        }

        /// <summary>
        /// The ID ends up inside a single-quoted script string within an onclick attribute, so it
        /// is escaped for JavaScript first and then for the HTML attribute.
        /// </summary>
        private static string EncodeMessageArgument(string value)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        /// <summary>
        /// Returns the 38 characters after the first "fld=" in ControlAttributes, or null when that
        /// marker is absent.
        /// </summary>
        private string GetFieldId()
        {
            if (ControlAttributes.IndexOf("fld=") == -1)
            {
                return null;
            }
            return ControlAttributes.Substring(ControlAttributes.IndexOf("fld=") + 4, 38);
        }
    }
}
