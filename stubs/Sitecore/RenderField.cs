// Stands in for Sitecore, the CMS that loads this module: the renderField pipeline's arguments, standard processors and renderers.
using System.Linq;
using System.Text;
using System.Web;
using Sitecore.Collections;
using Sitecore.Data.Items;
using Sitecore.Links.UrlBuilders;
using Sitecore.Resources.Media;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Xml.Xsl;

namespace Sitecore.Pipelines.RenderField
{
    public class RenderFieldArgs : PipelineArgs
    {
        public string FieldTypeKey { get; set; }

        public string FieldValue { get; set; }

        public string FieldName { get; set; }

        public Item Item { get; set; }

        public SafeDictionary<string> Parameters { get; set; } = new SafeDictionary<string>();

        public RenderFieldResult Result { get; set; } = new RenderFieldResult();
    }

    /// <summary>The standard processor of the image field type: an img tag for the media item of the value.</summary>
    public class GetImageFieldValue
    {
        public virtual void Process(RenderFieldArgs args)
        {
            if (!IsImage(args))
                return;
            var renderer = new ImageRenderer { Item = args.Item, FieldName = args.FieldName, FieldValue = args.FieldValue, Parameters = args.Parameters };
            SetRenderFieldResult(renderer.Render(), args);
        }

        protected virtual bool IsImage(RenderFieldArgs args) => args.FieldTypeKey == "image";

        protected virtual void SetRenderFieldResult(RenderFieldResult result, RenderFieldArgs args) => args.Result = result;
    }

    /// <summary>The standard processor of the link field types: an anchor with the link's url and title, and the
    /// "text" parameter or else the link's text.</summary>
    public class GetLinkFieldValue
    {
        public virtual void Process(RenderFieldArgs args)
        {
            if (SkipProcessor(args) || string.IsNullOrEmpty(args.FieldValue))
                return;
            var link = new XmlValue(args.FieldValue, "link");
            var text = args.Parameters["text"] ?? link.GetAttribute("text");
            args.Result = new RenderFieldResult(
                $"<a href=\"{HttpUtility.HtmlAttributeEncode(link.GetAttribute("url"))}\" title=\"{HttpUtility.HtmlAttributeEncode(link.GetAttribute("title"))}\">{HttpUtility.HtmlEncode(text)}")
                { LastPart = "</a>" };
        }

        protected virtual bool SkipProcessor(RenderFieldArgs args) =>
            args.FieldTypeKey != "link" && args.FieldTypeKey != "general link" && args.FieldTypeKey != "general link with search";
    }
}

namespace Sitecore.Xml.Xsl
{
    public class RenderFieldResult
    {
        public RenderFieldResult() : this(string.Empty)
        {
        }

        public RenderFieldResult(string firstPart)
        {
            FirstPart = firstPart;
        }

        public string FirstPart { get; set; }

        public string LastPart { get; set; } = string.Empty;

        public override string ToString() => FirstPart + LastPart;
    }

    /// <summary>Renders one img tag whose src is GetSource().</summary>
    public class ImageRenderer
    {
        public Item Item { get; set; }

        public string FieldName { get; set; }

        public string FieldValue { get; set; }

        public SafeDictionary<string> Parameters { get; set; }

        public virtual RenderFieldResult Render()
        {
            var markup = new StringBuilder("<img");
            AddAttribute(markup, "src", GetSource());
            return new RenderFieldResult(markup.Append(" />").ToString());
        }

        /// <summary>The URL of the media item that the value's mediaid names, empty when there is none.</summary>
        protected virtual string GetSource()
        {
            MediaItem media = Context.ContentDatabase.GetItem(new XmlValue(FieldValue, "image").GetAttribute("mediaid"));
            return media == null ? string.Empty : MediaManager.GetMediaUrl(media, new MediaUrlBuilderOptions());
        }

        protected virtual string Extract(SafeDictionary<string> values, params string[] keys) => keys.Select(key => values[key]).FirstOrDefault(value => value != null);

        protected void AddAttribute(StringBuilder result, string name, string value) => result.Append($" {name}=\"{HttpUtility.HtmlAttributeEncode(value)}\"");
    }
}
