/*
 * Abstract base for image field controls. It shows a preview and a details block for the media
 * library item named by the field's mediaid attribute, and asks for a save on every change.
 * DoRender looks up the item once and passes it to GetSrc, which builds the iframe thumbnail URL,
 * and to GetDetails, which builds the dimension and alt text HTML. With no item, the source is
 * empty and the details read "No media item selected."
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Sitecore.Configuration;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.Links.UrlBuilders;
using Sitecore.Resources.Media;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Text;
using Sitecore.Web;
using Sitecore.Web.UI.Sheer;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields
{
    public abstract class SitecoreImageField : Sitecore.Shell.Applications.ContentEditor.Image
    {
        /// <summary>
        /// Besides marking the field modified, sends contenteditor:save, so each change is saved at
        /// once.
        /// </summary>
        protected override void SetModified()
        {
            base.SetModified();
            Sitecore.Context.ClientPage.SendMessage(this, "contenteditor:save");
        }

        protected override void DoRender(HtmlTextWriter output)
        {
            Assert.ArgumentNotNull(output, "output");

            var mediaItem = this.GetMediaItem();
            var src = this.GetSrc(mediaItem);
            var details = this.GetDetails(mediaItem);

            output.Write("<div id=\"" + this.ID + "_pane\" class=\"scContentControlImagePane\" style=\"border-top: 1px solid #ccc\">");
            output.Write("<div class=\"scContentControlImageImage\">");
            // The iframe shows the thumbnail URL; alt comes from the item's Alt field,
            // HTML-encoded, and is empty when there is no item.
            output.Write("<iframe src=\"" + src + "\" id=\"" + this.ID + "_image\" alt=\"" + HttpUtility.HtmlEncode(mediaItem?["Alt"] ?? string.Empty) + "\" frameborder=\"0\" marginwidth=\"0\" marginheight=\"0\" width=\"100%\" height=\"128\" allowtransparency=\"allowtransparency\"></iframe>");
            output.Write("</div>");
            output.Write("<div id=\"" + this.ID + "_details\" class=\"scContentControlImageDetails\">");
            output.Write(details);
            output.Write("</div>");
            output.Write("</div>");
        }

        private string GetSrc(MediaItem mediaItem)
        {
            if (mediaItem == null)
            {
                return string.Empty;
            }

            MediaUrlBuilderOptions thumbnailOptions = MediaUrlBuilderOptions.GetThumbnailOptions(mediaItem);
            // The item's Height field; an empty or non-numeric value falls back to 128.
            if (!int.TryParse(mediaItem.InnerItem["Height"], out int height))
            {
                height = 128;
            }

            // Caps the preview height at 128 and the width at 640: an item 600 high shows at 128,
            // one 90 high keeps 90.
            thumbnailOptions.Height = Math.Min(128, height);
            thumbnailOptions.MaxWidth = 640;
            thumbnailOptions.UseDefaultIcon = true;

            return MediaManager.GetMediaUrl(mediaItem, thumbnailOptions);
        }

        private Item GetMediaItem()
        {
            string id = this.XmlValue.GetAttribute("mediaid");
            // An empty mediaid means nothing is selected, so no lookup is made.
            if (id.Length == 0)
            {
                return null;
            }

            var language = Sitecore.Globalization.Language.Parse(this.ItemLanguage);
            // Looks the item up in the content database, in the language of the item being edited.
            return Sitecore.Client.ContentDatabase.GetItem(id, language);
        }

        private string GetDetails(MediaItem mediaItem)
        {
            if (mediaItem == null)
            {
                return Sitecore.Globalization.Translate.Text("No media item selected.");
            }

            var item = mediaItem.InnerItem;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(
                "<div>" +
                Sitecore.Globalization.Translate.Text("This image is selected from the Sitecore Media Library.") +
                "</div>");
            stringBuilder.Append("<div style=\"padding:2px 0px 0px 0px\">");
            // The item's stored dimensions. If the field sets width or height, both are shown with
            // the original: width 300 and no height give "Dimensions: 300 x  (Original: 600 x
            // 400)".
            string dimensions = item["Dimensions"];
            // Field attributes are HTML-encoded because they are written straight into the details
            // markup.
            string width = HttpUtility.HtmlEncode(this.XmlValue.GetAttribute("width"));
            string height = HttpUtility.HtmlEncode(this.XmlValue.GetAttribute("height"));
            if (!string.IsNullOrEmpty(width) || !string.IsNullOrEmpty(height))
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Dimensions: {0} x {1} (Original: {2})", width, height, dimensions));
            }
            else
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Dimensions: {0}", dimensions));
            }

            stringBuilder.Append("</div>");
            stringBuilder.Append("<div style=\"padding:2px 0px 0px 0px\">");
            string defaultAlt = HttpUtility.HtmlEncode(item["Alt"]);
            string alt = HttpUtility.HtmlEncode(this.XmlValue.GetAttribute("alt"));
            // Four cases: both alt texts, only the field's alt, only the item's default alt, or
            // neither, which gives a warning.
            if (!string.IsNullOrEmpty(alt) && !string.IsNullOrEmpty(defaultAlt))
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Alternate Text: \"{0}\" (Default Alternate Text: \"{1}\")", alt, defaultAlt));
            }
            else if (!string.IsNullOrEmpty(alt))
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Alternate Text: \"{0}\"", alt));
            }
            else if (!string.IsNullOrEmpty(defaultAlt))
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Default Alternate Text: \"{0}\"", defaultAlt));
            }
            else
            {
                stringBuilder.Append(Sitecore.Globalization.Translate.Text("Warning: Alternate Text is missing."));
            }

            stringBuilder.Append("</div>");
            return stringBuilder.ToString();
        }
    }
}
