// The start: a console program that plays Sitecore's part for the module. It runs the initialize pipeline from the
// shipped include, puts one item with one field into the content database, hands the module one host event and
// prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Newtonsoft.Json;
using Sitecore;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Globalization;
using Sitecore.Pipelines;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Shell.Framework.Commands;
using Sitecore.Web.UI.Sheer;
using Sitecore.Web.UI.WebControls;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Example
{
    /// <summary>
    /// Handles one host event per call. Run replaces the static Client.ContentDatabase and
    /// Context.ClientPage, and the other helpers read those.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The words are the arguments that do not start with "--". The --media value is split on
        /// "|": first the media item's ID, then its Alt, Dimensions and Height values, in that
        /// order.
        /// </summary>
        public const string Usage = "Example.exe TYPEKEY VALUE EVENT [--media=ID|Alt|Dimensions|Height] [--source=SOURCE]\n" +
            "EVENT: render PARAMETERS | message MESSAGE [RESULT] | command NAME(PARAMETERS) [RESULT] | read [WIDTH] [HEIGHT] [CROP]";

        public const string FieldName = "Asset";
        public const string ControlId = "F1";
        public static readonly ID ItemId = ID.Parse("{A1000000-0000-4000-8000-000000000001}");
        public static readonly ID FieldId = ID.Parse("{F1000000-0000-4000-8000-000000000002}");

        /// <summary>The content editor control of each field type, as a field type item names it.</summary>
        private static readonly Dictionary<string, string> Controls = new Dictionary<string, string>
        {
            ["hdisimagesingleasset"] = "alteza:AssetSelectorImageField",
            ["hdisimagemultiasset"] = "alteza:AssetSelectorImageField",
            ["hdisgenerallink"] = "alteza:AssetSelectorGeneralLinkField",
            ["hdisgenerallinksearch"] = "alteza:AssetSelectorGeneralLinkSearchField"
        };

        public static int Main(string[] args)
        {
            // Options do not count toward the three words. For example, "hdisgenerallink x
            // --source=s" has two words, so the usage goes to standard error and the exit code is
            // 2.
            if (args.Count(a => !a.StartsWith("--")) < 3)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Run(args, Console.Out);
            return 0;
        }

        public static void Run(string[] args, TextWriter output)
        {
            var words = args.Where(a => !a.StartsWith("--")).ToArray();
            // The key is the text before the first "=" and the value is the text after it. An
            // option without "=" gets IndexOf -1, so Substring(0) makes the whole argument its
            // value. A repeated option key makes ToDictionary throw.
            var options = args.Where(a => a.StartsWith("--")).ToDictionary(a => a.Split('=')[0], a => a.Substring(a.IndexOf('=') + 1));
            // Gives null past the end, so optional words such as PARAMETERS or RESULT arrive as
            // null.
            string Word(int index) => index < words.Length ? words[index] : null;

            // The initialize processors registered by the includes must run before the connector
            // configuration is read on the next line.
            CorePipeline.Run("initialize", new PipelineArgs());
            output.WriteLine("initialize: AssetPickerUrl = " + ServiceLocator.ConnectorConfigurationService.Configuration.Local.TallerenAssetPickerUrl);

            // A fresh database and client page on each call keep items, responses and waiting
            // dialogs from carrying over between runs.
            Client.ContentDatabase = new Database();
            Context.ClientPage = new ClientPage();
            var item = new Item(ItemId, Language.Parse("en"));
            item.Fields.Add(new Field(FieldId, FieldName, words[0], words[1]));
            Client.ContentDatabase.Add(item);
            if (options.TryGetValue("--media", out var media))
            {
                var values = media.Split('|');
                // The media item takes the item's language, and each of its three fields gets a
                // new random ID and type key "text". Missing values become null:
                // "--media={…}|Logo" gives Alt "Logo" and null Dimensions and Height.
                var mediaItem = new Item(ID.Parse(values[0]), item.Language);
                mediaItem.Fields.AddRange(new[] { "Alt", "Dimensions", "Height" }.Select((name, i) => new Field(new ID(Guid.NewGuid()), name, "text", values.ElementAtOrDefault(i + 1))));
                Client.ContentDatabase.Add(mediaItem);
            }

            // words[2] picks the event; any other word throws an ArgumentException that carries
            // the usage text.
            switch (words[2])
            {
                case "render":
                    using (var renderer = new FieldRenderer { Item = item, FieldName = FieldName, Parameters = Word(3) })
                        output.WriteLine("renderField: " + renderer.RenderField());
                    break;
                case "message":
                    // Throws KeyNotFoundException when the type key is none of the four in
                    // Controls.
                    var control = CreateControl(words[0]);
                    control.ID = ControlId;
                    control.Value = words[1];
                    // Each property is set only when the control derives from that class. A
                    // BucketLink can also be a Link, so it may get both Source and the IDs.
                    if (control is Image image) image.ItemLanguage = item.Language.Name;
                    if (control is Link link) link.Source = options.TryGetValue("--source", out var source) ? source : null;
                    if (control is BucketLink bucketLink)
                    {
                        bucketLink.ItemID = ItemId.ToString();
                        bucketLink.FieldID = FieldId.ToString();
                    }
                    // The message is handled before the post back. A message that starts a dialog
                    // leaves ClientPage.Waiting set, and the fifth word is then posted as that
                    // dialog's result.
                    control.HandleMessage(Message.Parse(words[3]));
                    PostBack(Word(4), output);
                    Responses(output);
                    output.WriteLine("value: " + control.Value);
                    using (var html = new StringWriter())
                    {
                        control.RenderControl(new HtmlTextWriter(html));
                        output.WriteLine("html: " + html);
                    }
                    break;
                case "command":
                    // The message name selects the command, and the message's arguments are copied
                    // after the defaults. An argument named itemid therefore replaces the fixed
                    // item ID.
                    var message = Message.Parse(words[3]);
                    var context = new CommandContext();
                    context.Parameters["itemid"] = ItemId.ToString();
                    context.Parameters["fieldid"] = FieldId.ToString();
                    context.Parameters["controlid"] = ControlId;
                    context.Parameters["language"] = item.Language.Name;
                    context.Parameters["version"] = "1";
                    foreach (string key in message.Arguments)
                        context.Parameters[key] = message.Arguments[key];
                    CommandManager.GetCommand(message.Name).Execute(context);
                    PostBack(Word(4), output);
                    Responses(output);
                    break;
                case "read":
                    output.WriteLine($"IsAssetField: {item.IsAssetField(FieldName)}, by ID {item.IsAssetField(FieldId)}");
                    output.WriteLine($"GetAssetSelection: {Json(item.GetAssetSelection(FieldName))}, by ID {Json(item.GetAssetSelection(FieldId))}");
                    output.WriteLine($"GetSingleAsset: {Json(item.GetSingleAsset(FieldName))}, by ID {Json(item.GetSingleAsset(FieldId))}");
                    output.WriteLine($"GetMultiAssets: {Json(item.GetMultiAssets(FieldName))}, by ID {Json(item.GetMultiAssets(FieldId))}");
                    // A null result from GetMultiAssets prints no GetResizedUrl lines instead of
                    // throwing.
                    foreach (var asset in item.GetMultiAssets(FieldName) ?? Enumerable.Empty<Models.Assets.Asset>())
                        output.WriteLine("GetResizedUrl: " + asset.GetResizedUrl(Number(Word(3)), Number(Word(4)), Word(5) == null ? false : bool.Parse(Word(5))));
                    break;
                default:
                    throw new ArgumentException("Unknown event " + words[2] + "\n" + Usage);
            }
        }

        /// <summary>Makes the control through the control source that the include registers for its prefix.</summary>
        private static Sitecore.Web.UI.HtmlControls.Control CreateControl(string typeKey)
        {
            // "alteza:AssetSelectorImageField" splits into the prefix "alteza", used to find the
            // control source, and the class name.
            var name = Controls[typeKey].Split(':');
            // When several includes register the prefix, the last one wins. Last throws
            // InvalidOperationException when none does.
            var source = Factory.GetConfigNodes($"controlSources/source[@prefix='{name[0]}']").Last().Attributes;
            // Builds "namespace.class, assembly"; with throwOnError true, a type that cannot be
            // found throws instead of giving null.
            return (Sitecore.Web.UI.HtmlControls.Control)Activator.CreateInstance(Type.GetType($"{source["namespace"].Value}.{name[1]}, {source["assembly"].Value}", true));
        }

        private static void PostBack(string result, TextWriter output)
        {
            if (result == null)
                return;
            // A result with no dialog waiting is reported rather than posted.
            if (Context.ClientPage.Waiting == null)
                output.WriteLine("no dialog waits for the result");
            else
                Context.ClientPage.PostBack(result);
        }

        private static void Responses(TextWriter output)
        {
            foreach (var response in Context.ClientPage.Responses)
                output.WriteLine(response);
            output.WriteLine("modified: " + Context.ClientPage.Modified);
        }

        /// <summary>
        /// Returns null for null or non-numeric text; "300" gives 300.
        /// </summary>
        private static int? Number(string text) => int.TryParse(text, out var number) ? number : (int?)null;

        /// <summary>
        /// A null value is written as "null".
        /// </summary>
        private static string Json(object value) => JsonConvert.SerializeObject(value);
    }
}
