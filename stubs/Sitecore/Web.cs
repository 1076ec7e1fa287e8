// Stands in for Sitecore, the CMS that loads this module: URLs, the field renderer and the Sheer client pipelines.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web;
using Sitecore.Collections;
using Sitecore.Data.Items;
using Sitecore.Pipelines;
using Sitecore.Pipelines.RenderField;
using Sitecore.Xml.Xsl;

namespace Sitecore.Text
{
    public class UrlString
    {
        private string url;

        public UrlString(string url)
        {
            this.url = url;
        }

        public void Append(string key, string value) => url += (url.Contains("?") ? "&" : "?") + key + "=" + HttpUtility.UrlEncode(value);

        public string GetUrl() => url;
    }
}

namespace Sitecore.Web
{
    public static class WebUtil
    {
        /// <summary>The posted form value; empty outside a web request.</summary>
        public static string GetFormValue(string name) => HttpContext.Current?.Request.Form[name] ?? string.Empty;

        /// <summary>Joins the parameters as they are, without encoding them.</summary>
        public static string BuildQueryString(SafeDictionary<string> parameters, bool xhtml) =>
            string.Join(xhtml ? "&amp;" : "&", parameters.Select(p => p.Key + "=" + p.Value));

        public static SafeDictionary<string> ParseQueryString(string query)
        {
            var result = new SafeDictionary<string>();
            var pairs = StringUtil.ParseNameValueCollection(query, '&', '=');
            foreach (string key in pairs)
                result[key] = HttpUtility.UrlDecode(pairs[key]);
            return result;
        }
    }

    /// <summary>The entries handed to a dialog; this stand-in carries them in the dialog's URL.</summary>
    public class UrlHandle : NameValueCollection
    {
    }
}

namespace Sitecore.Web.UI
{
    public class WebControl
    {
        public string Parameters { get; set; }
    }
}

namespace Sitecore.Web.UI.WebControls
{
    /// <summary>Renders an item's field, or a value in its place, through the renderField pipeline.</summary>
    public class FieldRenderer : WebControl, IDisposable
    {
        private string fieldValue;

        public Item Item { get; set; }

        public string FieldName { get; set; }

        public bool DisableWebEditing { get; set; }

        public void OverrideFieldValue(string value) => fieldValue = value;

        public RenderFieldResult RenderField()
        {
            var args = new RenderFieldArgs
            {
                Item = Item,
                FieldName = FieldName,
                FieldTypeKey = Item.Fields[FieldName]?.TypeKey,
                FieldValue = fieldValue ?? Item[FieldName],
                Parameters = Web.WebUtil.ParseQueryString(Parameters)
            };
            CorePipeline.Run("renderField", args);
            return args.Result;
        }

        public void Dispose()
        {
        }
    }
}

namespace Sitecore.Web.UI.Sheer
{
    public class ClientPipelineArgs : PipelineArgs
    {
        public ClientPipelineArgs() : this(new NameValueCollection())
        {
        }

        public ClientPipelineArgs(NameValueCollection parameters)
        {
            Parameters = parameters;
        }

        public NameValueCollection Parameters { get; }

        public bool IsPostBack { get; internal set; }

        public string Result { get; set; }

        public bool HasResult => !string.IsNullOrEmpty(Result);

        internal object Target { get; set; }

        internal string Method { get; set; }

        /// <summary>Ends this pass; the host resumes the pipeline with the dialog's result through ClientPage.PostBack.</summary>
        public void WaitForPostBack() => Context.ClientPage.Waiting = this;
    }

    /// <summary>The client page of one request: what the module sends to the client is kept in order in Responses.</summary>
    public class ClientPage
    {
        public List<string> Responses { get; } = new List<string>();

        public bool Modified { get; set; }

        /// <summary>The pipeline waiting for a dialog's result, if any.</summary>
        public ClientPipelineArgs Waiting { get; internal set; }

        public void Start(object target, string method) => Start(target, method, new ClientPipelineArgs());

        public void Start(object target, string method, NameValueCollection parameters) => Start(target, method, new ClientPipelineArgs(parameters));

        public void Start(object target, string method, ClientPipelineArgs args)
        {
            args.Target = target;
            args.Method = method;
            Waiting = null;
            Run(args);
        }

        /// <summary>Posts the dialog's result back: the waiting method runs again.</summary>
        public void PostBack(string result)
        {
            var args = Waiting;
            Waiting = null;
            args.IsPostBack = true;
            args.Result = result;
            Run(args);
        }

        /// <summary>
        /// In this stub the message is only recorded in Responses and the sender is ignored; in
        /// Sitecore, SendMessage dispatches the message to its handlers on the server.
        /// </summary>
        public void SendMessage(object sender, string message) => Responses.Add("SendMessage " + message);

        /// <summary>Calls the named method taking the args on the target's own type first, then on its bases.</summary>
        private static void Run(ClientPipelineArgs args)
        {
            const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            for (var type = args.Target.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(args.Method, Any, null, new[] { typeof(ClientPipelineArgs) }, null);
                if (method != null)
                {
                    MainUtil.Invoke(method, args.Target, args);
                    return;
                }
            }
            throw new MissingMethodException(args.Target.GetType().FullName, args.Method);
        }
    }

    public static class SheerResponse
    {
        /// <summary>
        /// Only the URL is recorded here; the header, width, height and Response flag, which
        /// Sitecore sends to the client to open the dialog, are ignored.
        /// </summary>
        public static void ShowModalDialog(ModalDialogOptions options) => Add("ShowModalDialog " + options.Url);

        public static void SetAttribute(string id, string name, string value) => Add($"SetAttribute {id}.{name} = {value}");

        public static void Eval(string script) => Add("Eval " + script);

        /// <summary>
        /// The arguments are dropped in this stub and only the text is queued; Sitecore fills them
        /// into the text before showing the alert.
        /// </summary>
        public static void Alert(string text, params string[] arguments) => Add("Alert " + text);

        private static void Add(string response) => Context.ClientPage.Responses.Add(response);
    }

    public class ModalDialogOptions
    {
        public ModalDialogOptions(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public string Header { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }

        public bool Response { get; set; }
    }

    public class Message
    {
        public string Name { get; private set; }

        public NameValueCollection Arguments { get; private set; } = new NameValueCollection();

        public string this[string key] => Arguments[key];

        /// <summary>Reads a message as the client posts it, such as "alteza:image:clearasset(id=F1,asset=b2)".</summary>
        public static Message Parse(string text)
        {
            var open = text.IndexOf('(');
            return open < 0
                ? new Message { Name = text }
                : new Message { Name = text.Substring(0, open), Arguments = StringUtil.ParseNameValueCollection(text.Substring(open + 1).TrimEnd(')'), ',', '=') };
        }
    }

    public class ScriptInvokationBuilder
    {
        private readonly string function;
        private readonly List<string> arguments = new List<string>();

        public ScriptInvokationBuilder(string function)
        {
            this.function = function;
        }

        public void AddString(string value, params object[] parameters) =>
            arguments.Add("'" + HttpUtility.JavaScriptStringEncode(Globalization.Translate.Text(value ?? string.Empty, parameters)) + "'");

        public void Add(string value) => arguments.Add(value);

        public override string ToString() => function + "(" + string.Join(",", arguments) + ")";
    }
}
