// Stands in for Sitecore, the CMS that loads this module: the content editor's field controls and XML values.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Xml;
using Sitecore.Text;
using Sitecore.Web;
using Sitecore.Web.UI.Sheer;

namespace Sitecore.Web.UI.HtmlControls
{
    /// <summary>The base of the field controls: a System.Web.UI control holding the field's value.</summary>
    public class Control : System.Web.UI.Control
    {
        public string Value { get; set; } = string.Empty;

        public string ControlAttributes { get; set; } = string.Empty;

        public string GetValue() => Value;

        public void SetValue(string value) => Value = value;

        public virtual void HandleMessage(Message message)
        {
        }

        protected virtual void SetModified() => Sitecore.Context.ClientPage.Modified = true;

        protected virtual void DoRender(HtmlTextWriter output) => output.Write($"<input id=\"{ID}\" value=\"{HttpUtility.HtmlAttributeEncode(Value)}\" />");

        protected override void Render(HtmlTextWriter output) => DoRender(output);

        protected string GetViewStateString(string key) => ViewState[key] as string ?? string.Empty;

        protected void SetViewStateString(string key, string value) => ViewState[key] = value;
    }
}

namespace Sitecore.Shell.Applications.ContentEditor
{
    /// <summary>An XML field value; an empty or malformed value reads as an empty element named root.</summary>
    public class XmlValue
    {
        public XmlValue(string value, string root)
        {
            try
            {
                Xml.LoadXml(value ?? string.Empty);
            }
            catch (XmlException)
            {
                Xml.LoadXml($"<{root} />");
            }
        }

        public XmlDocument Xml { get; } = new XmlDocument();

        public string GetAttribute(string name) => Xml.DocumentElement.GetAttribute(name);

        public override string ToString() => Xml.DocumentElement.OuterXml;
    }

    public class Link : Web.UI.HtmlControls.Control
    {
        public string Source { get; set; }

        /// <summary>Opens the dialog at the "url" parameter; a link posted back, not empty or "undefined", becomes the value.</summary>
        protected void InsertLink(ClientPipelineArgs args)
        {
            if (!args.IsPostBack)
            {
                SheerResponse.ShowModalDialog(new ModalDialogOptions(args.Parameters["url"]) { Width = args.Parameters["width"], Height = args.Parameters["height"], Response = true });
                args.WaitForPostBack();
            }
            else if (args.HasResult && args.Result != "undefined")
            {
                SetValue(args.Result);
                SetModified();
            }
        }

        /// <summary>Starts InsertLink on the dialog at url, with GetHandle's entries in its query.</summary>
        protected void Insert(string url, NameValueCollection additionalParameters)
        {
            var urlString = new UrlString(url);
            var handle = GetHandle();
            foreach (string key in handle)
                urlString.Append(key, handle[key]);
            Sitecore.Context.ClientPage.Start(this, "InsertLink", new NameValueCollection(additionalParameters) { { "url", urlString.GetUrl() } });
        }

        protected virtual UrlHandle GetHandle() => new UrlHandle { { "value", Value }, { "source", Source } };
    }

    public class Image : Web.UI.HtmlControls.Control
    {
        public string ItemLanguage { get; set; }

        public XmlValue XmlValue => new XmlValue(Value, "image");

        /// <summary>Opens the image properties dialog; the image posted back becomes the value.</summary>
        protected void ShowProperties(ClientPipelineArgs args)
        {
            if (!args.IsPostBack)
            {
                SheerResponse.ShowModalDialog(new ModalDialogOptions("/sitecore/shell/Applications/Media/ImageProperties.aspx") { Response = true });
                args.WaitForPostBack();
            }
            else if (args.HasResult)
            {
                SetValue(args.Result);
                SetModified();
            }
        }
    }
}
