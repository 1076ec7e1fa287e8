/*
 * Adjusts the link edit command for fields whose type key is hdisgenerallink: on a postback that
 * has a dialog result, the inner text of the field's current link XML is carried into the result
 * before the inherited Run continues the edit.
 */
using Sitecore;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Shell.Applications.WebEdit;
using Sitecore.Shell.Applications.WebEdit.Commands;
using Sitecore.Web.UI.Sheer;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Commands
{
    public class EditLink : Sitecore.Shell.Applications.WebEdit.Commands.EditLink
    {
        protected static new void Run(ClientPipelineArgs args)
        {
            var item = Context.ContentDatabase.GetItem(args?.Parameters["itemid"]);
            var field = item?.Fields[args?.Parameters["fieldid"]];
            if (args == null || item == null || field == null)
                return;

            if (field.TypeKey == "hdisgenerallink" && args.IsPostBack && args.HasResult)
            {
                var value = new XmlValue(field.Value, "link");
                var innerText = value.Xml.InnerText;

                if (!string.IsNullOrEmpty(innerText))
                {
                    // Puts the stored text back into the dialog's self-closing link element as
                    // CDATA, so "<link linktype=\"x\" />" becomes "<link
                    // linktype=\"x\"><![CDATA[text]]></link>"; every "/>" in the result is
                    // replaced.
                    args.Result = args.Result.Replace("/>", "><![CDATA[" + innerText + "]]></link>");
                }
            }

            Sitecore.Shell.Applications.WebEdit.Commands.EditLink.Run(args);
        }
    }
}
