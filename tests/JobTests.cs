/*
 * Drives every job of the connector through Program.Run, which is given a field type key, the
 * field's stored value, a mode ("read", "message", "command" or "render") and that mode's
 * arguments, and prints labelled lines of output. For "message" and "command", the argument after
 * the message is the result the dialog posts back. The private helpers build stored values and
 * selections, and pick single labelled lines out of the output for the assertions. The J2 and J3
 * tests instead request pages from a web host that must already be listening on localhost:8080.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Example;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Exceptions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Globalization;
using Xunit;

// The host's state (content database, client page, include files) is process-wide, as in Sitecore.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Tests
{
    /// <summary>Each job of the module, run through the example as it joins the module, the include and the stand-in.</summary>
    public class JobTests
    {
        /// <summary>
        /// Type keys of the single-image, multi-image and link DAM fields; J11 uses "general link"
        /// for comparison as the standard link type.
        /// </summary>
        private const string Single = "hdisimagesingleasset", Multi = "hdisimagemultiasset", LinkType = "hdisgenerallink";
        /// <summary>
        /// J6 and J12 expect the media URL to hold this id in lower case with the braces and dashes
        /// removed: c0000000000040008000000000000003.
        /// </summary>
        private const string MediaId = "{C0000000-0000-4000-8000-000000000003}";
        private const string NewLink = "<link text=\"New\" linktype=\"external\" url=\"https://new.example/\" />";
        /// <summary>
        /// Three assets in the order a1, b2, c3; the clear and move tests check the ids against
        /// this order.
        /// </summary>
        private static readonly string Json = Selection("a1", "b2", "c3");
        /// <summary>
        /// One client is shared by every HTTP test, and its relative paths resolve against this
        /// base address.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://localhost:8080") };

        private static string Selection(params string[] ids) =>
            "{\"assets\":[" + string.Join(",", ids.Select(id => $"{{\"id\":\"{id}\",\"url\":\"https://dam.example/{id}.jpg\",\"name\":\"Name {id}\",\"description\":\"About {id}\"}}")) + "]}";

        /// <summary>
        /// The form the tests expect a stored image selection to take: the selection JSON unchanged
        /// inside CDATA in an asset element.
        /// </summary>
        private static string Asset(string json) => "<asset><![CDATA[" + json + "]]></asset>";

        /// <summary>
        /// A stored DAM link takes its text, url and title from the first asset, a1, while the
        /// CDATA holds the whole JSON, even when that lists several assets.
        /// </summary>
        private static string Link(string json) => "<link text=\"Name a1\" linktype=\"external\" url=\"https://dam.example/a1.jpg\" title=\"About a1\"><![CDATA[" + json + "]]></link>";

        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            // Program.Run writes to the given writer, so the whole output comes back as one string
            // for the assertions.
            Program.Run(args, output);
            return output.ToString();
        }

        /// <summary>
        /// First throws when no line starts with the prefix, so a missing output line fails the
        /// test rather than reading as empty.
        /// </summary>
        private static string Line(string output, string prefix) => output.Split('\n').First(l => l.StartsWith(prefix)).Substring(prefix.Length);

        /// <summary>
        /// Pulls the ids out of the printed value in their order; for a value holding a1 and c3 the
        /// result is "a1,c3", and for an empty value it is "".
        /// </summary>
        private static string Ids(string output) => string.Join(",", Regex.Matches(Line(output, "value: "), "\"id\":\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));

        /// <summary>A message for another control: the control only renders.</summary>
        private static string Html(string typeKey, string value, params string[] options) =>
            Line(Run(new[] { typeKey, value, "message", "alteza:image:clear(id=F2)" }.Concat(options).ToArray()), "html: ");

        [Fact]
        public void J1_InitializeLoadsThePickerUrlFromTheInclude()
        {
            // Running in "read" mode prints the setting the connector loaded at initialization, so
            // this checks the value taken from the include file.
            Assert.Equal("http://localhost:8080/picker/index.html", Line(Run(Single, "", "read"), "initialize: AssetPickerUrl = "));
        }

        [Fact]
        public void J1_MissingSettingIsLoggedAndThrows()
        {
            // The extra include gives the picker URL setting an empty value; the finally block
            // deletes it so later tests again see the real setting.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Config", "Include", "zz.Tests.config");
            File.WriteAllText(file, "<configuration><sitecore><settings><setting name=\"Alteza.Dam.Talleren.AssetPickerUrl\" value=\"\" /></settings></sitecore></configuration>");
            var log = new StringWriter();
            var error = Console.Error;
            // Console.Error is swapped for a writer so the logged error can be checked, and the
            // original is restored even when the assertion fails.
            Console.SetError(log);
            try
            {
                Assert.Throws<ConfigurationException>(() => new ConnectorConfigurationService());
            }
            finally
            {
                Console.SetError(error);
                File.Delete(file);
            }
            Assert.Contains("Missing setting 'Alteza.Dam.Talleren.AssetPickerUrl'", log.ToString());
        }

        [Fact]
        public async Task J2_SelectorEmbedsThePickerWithModeAndTypes()
        {
            // Mode and types pass from the page's query string into the iframe source, where & is
            // written as &amp;; with no query the defaults are mode=Image and types=image,file,
            // the comma encoded as %2c.
            Assert.Contains("src=\"http://localhost:8080/picker/index.html?mode=MultiImage&amp;types=image\"", await Http.GetStringAsync("/AssetSelector/AssetSelector.aspx?mode=MultiImage&types=image"));
            var page = await Http.GetStringAsync("/AssetSelector/AssetSelector.aspx");
            Assert.Contains("src=\"http://localhost:8080/picker/index.html?mode=Image&amp;types=image%2cfile\"", page);
            Assert.Contains("window.top.dialogClose(", page);
        }

        [Fact]
        public async Task J3_RichTextEditorScriptCarriesThePickerUrl()
        {
            var response = await Http.GetAsync("/sitecore/shell/Controls/Rich_Text_Editor/Alteza/ConfigurableFile.aspx");
            // The editor script is expected to be served as JavaScript, with the picker URL
            // written into it.
            Assert.Equal("text/javascript", response.Content.Headers.ContentType.MediaType);
            Assert.Contains("assetPickerUrl: \"http://localhost:8080/picker/index.html\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public void J4_SelectionIsStoredWrappedAndSaved()
        {
            // The field is empty and the dialog posts back Json, so the value becomes that JSON
            // wrapped in an asset element and a save message is sent.
            var output = Run(Multi, "", "message", "alteza:image:selectmultiasset(id=F1)", Json);
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=MultiImage&types=image", Line(output, "ShowModalDialog "));
            Assert.Contains("SendMessage contenteditor:save", output);
            Assert.Equal(Asset(Json), Line(output, "value: "));
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=Image&types=image", Line(Run(Single, "", "message", "alteza:image:selectsingleasset(id=F1)"), "ShowModalDialog "));
            // An empty asset element counts as no selection and is replaced.
            Assert.Equal(Asset(Json), Line(Run(Multi, "<asset></asset>", "message", "alteza:image:selectmultiasset(id=F1)", Json), "value: "));
        }

        [Fact]
        public void J4_SameSelectionAgainChangesNothing()
        {
            // Posting back the selection the field already holds must neither send a save nor mark
            // the page modified.
            var output = Run(Multi, Asset(Json), "message", "alteza:image:selectmultiasset(id=F1)", Json);
            Assert.DoesNotContain("SendMessage", output);
            Assert.Contains("modified: False", output);
        }

        [Fact]
        public void J5_ClearAssetRemovesThatAssetAndTheLastEmptiesTheField()
        {
            // Clearing b2 out of a1,b2,c3 leaves a1,c3; clearing the only asset leaves an empty
            // value instead of an empty list, and this still saves.
            Assert.Equal("a1,c3", Ids(Run(Multi, Asset(Json), "message", "alteza:image:clearasset(id=F1,asset=b2)")));
            var output = Run(Multi, Asset(Selection("a1")), "message", "alteza:image:clearasset(id=F1,asset=a1)");
            Assert.Equal("", Line(output, "value: "));
            Assert.Contains("SendMessage contenteditor:save", output);
        }

        [Fact]
        public void J5_MovesShiftAnAssetOnePlaceAtEachEnd()
        {
            // moveright on a1 swaps it with b2, giving b2,a1,c3; moveleft on c3 swaps it with b2,
            // giving a1,c3,b2.
            Assert.Equal("b2,a1,c3", Ids(Run(Multi, Asset(Json), "message", "alteza:image:moveright(id=F1,asset=a1)")));
            Assert.Equal("a1,c3,b2", Ids(Run(Multi, Asset(Json), "message", "alteza:image:moveleft(id=F1,asset=c3)")));
        }

        [Fact]
        public void J5_ClearAndOtherMessagesEmptyTheFieldOnlyForThisControl()
        {
            // Both clear and an unknown alteza:image message empty a field with id F1.
            Assert.Equal("", Line(Run(Multi, Asset(Json), "message", "alteza:image:clear(id=F1)"), "value: "));
            Assert.Equal("", Line(Run(Multi, Asset(Json), "message", "alteza:image:other(id=F1)"), "value: "));
            // A message outside the alteza prefix leaves the plain image value as it is and sends
            // no save.
            var output = Run(Single, $"<image mediaid=\"{MediaId}\" />", "message", "contentimage:refresh(id=F1)");
            Assert.Equal($"<image mediaid=\"{MediaId}\" />", Line(output, "value: "));
            Assert.DoesNotContain("SendMessage", output);
            // A message addressed to F2 leaves F1's value untouched.
            Assert.Equal(Asset(Json), Line(Run(Multi, Asset(Json), "message", "alteza:image:clear(id=F2)"), "value: "));
        }

        [Fact]
        public void J5_PropertiesAreRefusedOnDamValuesOnly()
        {
            // The properties message is refused with an alert when the value is a DAM selection; a
            // plain image opens the standard image properties dialog.
            Assert.Contains("Alert You cannot show properties on DAM selections.", Run(Multi, Asset(Json), "message", "alteza:image:properties(id=F1)"));
            Assert.Equal("/sitecore/shell/Applications/Media/ImageProperties.aspx", Line(Run(Multi, $"<image mediaid=\"{MediaId}\" />", "message", "alteza:image:properties(id=F1)"), "ShowModalDialog "));
        }

        [Fact]
        public void J6_AssetsShowWithTheLinksTheirPositionAllows()
        {
            var html = Html(Multi, Asset(Json));
            // Each of the three assets gets a clear link. The first asset has only moveright, the
            // last only moveleft and the middle one both, which makes four move links.
            Assert.Equal(3, Regex.Matches(html, "alteza:image:clearasset\\(id=F1,asset=").Count);
            Assert.Equal(new[] { "moveright(id=F1,asset=a1", "moveright(id=F1,asset=b2", "moveleft(id=F1,asset=b2", "moveleft(id=F1,asset=c3" },
                Regex.Matches(html, "move\\w+\\(id=F1,asset=\\w+").Cast<Match>().Select(m => m.Value));
            Assert.Contains("These images are selected from the DAM.", html);
            var single = Html(Single, Asset(Selection("a1")));
            Assert.Contains("This image is selected from the DAM.", single);
            // A single-asset field shows the singular notice and no move links.
            Assert.DoesNotContain("move", single);
        }

        [Fact]
        public void J6_PlainImageShowsTheThumbnailAndDetailsAndNoValueSaysSo()
        {
            // The --media option describes the media item the value points to; the thumbnail is
            // expected at height 128 with a maximum width of 640, and the field's alt text is
            // shown before the media item's default.
            var html = Html(Multi, $"<image mediaid=\"{MediaId}\" alt=\"Field alt\" />", $"--media={MediaId}|Media alt|640 x 480|480");
            Assert.Contains("<iframe src=\"/-/media/c0000000000040008000000000000003.ashx?thn=1&h=128&mw=640\"", html);
            Assert.Contains("Dimensions: 640 x 480", html);
            Assert.Contains("Alternate Text: \"Field alt\" (Default Alternate Text: \"Media alt\")", html);
            Assert.Contains("No media item selected.", Html(Multi, ""));
        }

        [Fact]
        public void J7_DamLinkIsStoredEscapedWithTheJsonInCData()
        {
            // The name holds an ampersand, a U+0001 control character (written as a JSON escape)
            // and angle brackets, and the description holds quotes.
            var json = "{\"assets\":[{\"id\":\"a1\",\"url\":\"https://dam.example/a1.pdf\",\"name\":\"R&D\\u0001 <report>\",\"description\":\"\\\"Q1\\\"\"}]}";
            var output = Run(LinkType, "", "message", "alteza:link:insertdamlink(id=F1)", json);
            // Here types=image,file is kept unencoded in the dialog URL, unlike in the HTML of J2.
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=Image&types=image,file", Line(output, "ShowModalDialog "));
            // The attributes are expected XML-escaped, with the control character dropped and its
            // space kept, while the CDATA keeps the JSON exactly as it was posted.
            Assert.Equal("<link text=\"R&amp;D &lt;report&gt;\" linktype=\"external\" url=\"https://dam.example/a1.pdf\" title=\"&quot;Q1&quot;\"><![CDATA[" + json + "]]></link>", Line(output, "value: "));
        }

        [Fact]
        public void J7_NoAssetOrANonWebUrlLeavesTheValue()
        {
            // An asset whose url is ftp rather than http or https, or an empty assets list, leaves
            // the earlier link unchanged.
            Assert.Equal(Link(Json), Line(Run(LinkType, Link(Json), "message", "alteza:link:insertdamlink(id=F1)", "{\"assets\":[{\"id\":\"x\",\"url\":\"ftp://dam.example/x\"}]}"), "value: "));
            Assert.Equal(Link(Json), Line(Run(LinkType, Link(Json), "message", "alteza:link:insertdamlink(id=F1)", "{\"assets\":[]}"), "value: "));
        }

        [Fact]
        public void J7_ExternalLinkKeepsTheOldCData()
        {
            var output = Run(LinkType, Link(Json), "message", "alteza:link:externallink(id=F1)", NewLink);
            Assert.Equal("/sitecore/shell/Applications/Dialogs/External link.aspx", Line(output, "ShowModalDialog "));
            // The new external link takes the dialog's attributes, but the old value's CDATA is
            // carried over into it.
            Assert.Equal(NewLink.Replace("/>", "><![CDATA[" + Json + "]]></link>"), Line(output, "value: "));
        }

        [Fact]
        public void J8_SearchFieldStoresDamLinksAndFiltersTheBucketDialog()
        {
            // The search link type is expected to store DAM links and external links as the plain
            // link type does.
            Assert.Equal(Link(Selection("a1")), Line(Run("hdisgenerallinksearch", "", "message", "alteza:link:insertdamlink(id=F1)", Selection("a1")), "value: "));
            Assert.Equal(NewLink.Replace("/>", "><![CDATA[" + Json + "]]></link>"), Line(Run("hdisgenerallinksearch", Link(Json), "message", "alteza:link:externallink(id=F1)", NewLink), "value: "));
            // With the source FullTextQuery=news, the bucket dialog's filter should combine the
            // item's location with the text query: location:{ItemId};text:news.
            var dialog = Line(Run("hdisgenerallinksearch", "", "message", "contentlink:bucketlink(id=F1)", "--source=FullTextQuery=news"), "ShowModalDialog ");
            Assert.StartsWith("/sitecore/shell/Applications/Dialogs/Bucket link.aspx?", dialog);
            Assert.Equal($"location:{Program.ItemId};text:news", HttpUtility.ParseQueryString(dialog.Substring(dialog.IndexOf('?')))["filter"]);
        }

        [Fact]
        public void J9_ImageCommandSetsTheHtmlAndPlainValues()
        {
            // In command mode, class=hero from webeditparams is appended to the wrapper's classes.
            // The HTML value gets one img per asset, the plain value the wrapped JSON, and the
            // field's HTML is then refreshed by calling scSetHtmlValue for F1.
            var output = Run(Multi, "", "command", "alteza:selectdamimagemultiasset(webeditparams=class=hero)", Json);
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=MultiImage&types=image", Line(output, "ShowModalDialog "));
            Assert.Equal("<div class=\"alteza-dam-image alteza-dam-multiasset hero\"><img src=\"https://dam.example/a1.jpg\" /><img src=\"https://dam.example/b2.jpg\" /><img src=\"https://dam.example/c3.jpg\" /></div>",
                Line(output, "SetAttribute scHtmlValue.value = "));
            Assert.Equal(Asset(Json), Line(output, "SetAttribute scPlainValue.value = "));
            Assert.Contains("Eval scSetHtmlValue('F1')", output);
        }

        [Fact]
        public void J9_OneAssetIsSingleAndAMissingItemOpensNothing()
        {
            var output = Run(Single, "", "command", "alteza:selectdamimagesingleasset()", Selection("a1"));
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=Image&types=image", Line(output, "ShowModalDialog "));
            // With no class given, the single-asset wrapper's class ends in a trailing space.
            Assert.StartsWith("<div class=\"alteza-dam-image alteza-dam-singleasset \">", Line(output, "SetAttribute scHtmlValue.value = "));
            // An itemid that names no item should end the command before any dialog opens, while
            // an empty asset element still opens it.
            Assert.DoesNotContain("ShowModalDialog", Run(Single, "", "command", "alteza:selectdamimagesingleasset(itemid={A1000000-0000-4000-8000-000000000009})"));
            Assert.Contains("ShowModalDialog", Run(Single, "<asset></asset>", "command", "alteza:selectdamimagesingleasset()"));
        }

        [Fact]
        public void J10_LinkCommandRendersTheFirstAssetThroughRenderField()
        {
            // The text from webeditparams becomes the link text, HTML-encoded, and the href and
            // title come from the first asset, a1.
            var output = Run(LinkType, "", "command", "alteza:selectdamlink(webeditparams=text=Read & more)", Json);
            Assert.Equal("/AssetSelector/AssetSelector.aspx?mode=Image&types=image,file", Line(output, "ShowModalDialog "));
            Assert.Equal("<a href=\"https://dam.example/a1.jpg\" title=\"About a1\">Read &amp; more</a>", Line(output, "SetAttribute scHtmlValue.value = "));
            Assert.Equal(Link(Json), Line(output, "SetAttribute scPlainValue.value = "));
        }

        [Fact]
        public void J10_EmptySelectionShowsTheDefaultText()
        {
            var output = Run(LinkType, "", "command", "alteza:selectdamlink()", "{\"assets\":[]}");
            // With no asset chosen, the HTML value is the default placeholder text and the plain
            // value is empty.
            Assert.Equal("[No text in field]", Line(output, "SetAttribute scHtmlValue.value = "));
            Assert.Equal("", Line(output, "SetAttribute scPlainValue.value = "));
        }

        [Fact]
        public void J11_EditLinkKeepsTheStoredCDataOnDamLinksOnly()
        {
            // On the DAM link type, editing keeps the stored CDATA; on a standard general link,
            // the dialog's value is stored as it is.
            Assert.Equal(NewLink.Replace("/>", "><![CDATA[" + Json + "]]></link>"), Line(Run(LinkType, Link(Json), "command", "webedit:editlink()", NewLink), "SetAttribute scPlainValue.value = "));
            Assert.Equal(NewLink, Line(Run("general link", Link(Json), "command", "webedit:editlink()", NewLink), "SetAttribute scPlainValue.value = "));
        }

        [Fact]
        public void J12_RenderFieldRendersAssetsAndLinks()
        {
            // The parameters w=300, height=200 and crop=1 become width=300, height=200 and
            // crop=true on the asset URL, with & written as &amp; in the tag.
            Assert.Equal("<img src=\"https://dam.example/a1.jpg?width=300&amp;height=200&amp;crop=true\" />", Line(Run(Single, Asset(Selection("a1")), "render", "w=300&height=200&crop=1"), "renderField: "));
            Assert.Equal("<img src=\"https://dam.example/a1.jpg\" /><img src=\"https://dam.example/b2.jpg\" /><img src=\"https://dam.example/c3.jpg\" />", Line(Run(Multi, Asset(Json), "render", ""), "renderField: "));
            // A stored link renders as an anchor built from its attributes: the url becomes href,
            // the title stays and the text becomes the content.
            Assert.Equal("<a href=\"https://dam.example/a1.jpg\" title=\"About a1\">Name a1</a>", Line(Run("hdisgenerallinksearch", Link(Json), "render", ""), "renderField: "));
        }

        [Fact]
        public void J12_EmptyOrSeveralAssetsRenderWithoutFailing()
        {
            // An empty multi-asset value renders nothing. A single-asset field with no assets
            // still renders an img with an empty src, and with several assets it renders only the
            // first.
            Assert.Equal("", Line(Run(Multi, "<asset></asset>", "render", ""), "renderField: "));
            Assert.Equal("<img src=\"\" />", Line(Run(Single, "<asset></asset>", "render", ""), "renderField: "));
            Assert.Equal("<img src=\"\" />", Line(Run(Single, Asset(Selection()), "render", "w=300"), "renderField: "));
            Assert.Equal("<img src=\"https://dam.example/a1.jpg\" />", Line(Run(Single, Asset(Json), "render", ""), "renderField: "));
        }

        [Fact]
        public void J12_PlainImageReachesTheStandardImageProcessor()
        {
            // A plain image value is expected to go through the standard image processor, which
            // builds the src from the media id.
            Assert.Equal("<img src=\"/-/media/c0000000000040008000000000000003.ashx\" />", Line(Run(Single, $"<image mediaid=\"{MediaId}\" />", "render", "", $"--media={MediaId}"), "renderField: "));
        }

        [Fact]
        public void J13_ReadsTheSelectionByNameAndById()
        {
            // The argument 300 is the width passed to GetResizedUrl; with no height, the URL is
            // expected to carry height= empty and crop=False.
            var output = Run(Multi, Asset(Json), "read", "300");
            Assert.Equal("True, by ID True", Line(output, "IsAssetField: "));
            Assert.Equal($"{Json}, by ID {Json}", Line(output, "GetAssetSelection: "));
            Assert.StartsWith("{\"id\":\"a1\"", Line(output, "GetSingleAsset: "));
            Assert.Equal("https://dam.example/a1.jpg?width=300&height=&crop=False", Line(output, "GetResizedUrl: "));
        }

        [Fact]
        public void J13_OtherTypesMissingFieldsEmptyAndMalformedValuesReadAsNull()
        {
            // A bare item with fields that break each reading: a non-DAM type, an empty value, XML
            // whose CDATA is never closed, and JSON cut off after the opening bracket.
            var item = new Item(Program.ItemId, Language.Parse("en"));
            item.Fields.Add(new Field(new ID(Guid.NewGuid()), "Text", "single-line text", Asset(Json)));
            item.Fields.Add(new Field(new ID(Guid.NewGuid()), "Empty", LinkType, ""));
            item.Fields.Add(new Field(new ID(Guid.NewGuid()), "BadXml", Single, "<asset><![CDATA[" + Json));
            item.Fields.Add(new Field(new ID(Guid.NewGuid()), "BadJson", Multi, Asset("{\"assets\":[")));
            Assert.False(item.IsAssetField("Text"));
            Assert.Null(item.GetAssetSelection("Text"));
            Assert.Null(item.GetMultiAssets("Empty"));
            Assert.Null(item.GetSingleAsset("BadXml"));
            Assert.Null(item.GetAssetSelection("BadJson"));
            // This item has no field with Program.FieldId, so reading by that ID gives null rather
            // than throwing.
            Assert.Null(item.GetAssetSelection(Program.FieldId));
            // IsAssetField on a null item is expected to return false rather than throw.
            Assert.False(((Item)null).IsAssetField("Text"));
        }
    }
}
