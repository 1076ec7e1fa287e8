// Stands in for Sitecore, the CMS that loads this module: commands and the experience editor's command bases.
using System.Collections.Specialized;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.Shell.Framework.Commands;
using Sitecore.Web.UI.Sheer;
using Sitecore.Web.UI.WebControls;

namespace Sitecore.Shell.Framework.Commands
{
    public class CommandContext
    {
        public NameValueCollection Parameters { get; } = new NameValueCollection();
    }

    public abstract class Command
    {
        public abstract void Execute(CommandContext context);
    }

    public static class CommandManager
    {
        /// <summary>Makes the command that the includes register under the name, the last one winning; null for none.</summary>
        public static Command GetCommand(string name)
        {
            var node = Factory.GetConfigNodes($"commands/command[@name='{name}']").LastOrDefault();
            return node == null ? null : (Command)Factory.CreateObject(node);
        }
    }
}

namespace Sitecore.Shell.Applications.WebEdit.Commands
{
    public abstract class WebEditCommand : Command
    {
        /// <summary>The host hands the experience editor's parameters in one by one, so nothing is left to explode.</summary>
        public static void ExplodeParameters(CommandContext context)
        {
        }
    }

    public abstract class WebEditImageCommand : WebEditCommand
    {
    }

    public abstract class WebEditLinkCommand : WebEditCommand
    {
        public static string GetDefaultText() => "[No text in field]";
    }

    public class EditLink : WebEditLinkCommand
    {
        public override void Execute(CommandContext context) => Context.ClientPage.Start(this, "Run", context.Parameters);

        /// <summary>Opens the link dialog; the link posted back goes to scPlainValue, and rendered through the
        /// renderField pipeline, to scHtmlValue.</summary>
        protected static void Run(ClientPipelineArgs args)
        {
            if (!args.IsPostBack)
            {
                SheerResponse.ShowModalDialog(new ModalDialogOptions("/sitecore/shell/Applications/Dialogs/General link.aspx") { Response = true });
                args.WaitForPostBack();
                return;
            }
            if (!args.HasResult)
                return;
            var item = Context.ContentDatabase.GetItem(args.Parameters["itemid"]);
            using (var renderer = new FieldRenderer { Item = item, FieldName = item.Fields[args.Parameters["fieldid"]].Name, DisableWebEditing = true })
            {
                renderer.OverrideFieldValue(args.Result);
                SheerResponse.SetAttribute("scHtmlValue", "value", renderer.RenderField().ToString());
            }
            SheerResponse.SetAttribute("scPlainValue", "value", args.Result);
            SheerResponse.Eval($"scSetHtmlValue('{args.Parameters["controlid"]}')");
        }
    }
}
