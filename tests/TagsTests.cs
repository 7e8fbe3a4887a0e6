/*
 * Starts the process-wide page server in this process on a master called demo that the fixture
 * writes to a temporary folder, with a site1 file that overrides part of it. The tests then fetch
 * tag resources from the master's resource manager, or compile and evaluate expressions in fresh
 * sessions of site1. They check each tag family: dictionary fallback, program state per session,
 * XML datasource paging, list state from the request, menu and tab trees, publications, style
 * lookup, conversion of old attributes, and reloading after a file change. The fixture must finish
 * EndInit before any session or resource is requested.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Converter;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tags;
using Valdaza.Kernel.Tags.Datasource;
using Valdaza.Kernel.Tags.Datasource.Helpers;
using Valdaza.Kernel.Tags.Enum;
using Valdaza.Kernel.Tags.List.Helpers;
using Valdaza.Kernel.Tags.Menu;
using Valdaza.Kernel.Tags.Menu.Helpers;
using Valdaza.Kernel.Tags.Progs;
using Valdaza.Kernel.Tags.Publications.Interface;
using Valdaza.Kernel.Tags.Render;
using Valdaza.Kernel.Tags.Style;
using Valdaza.Kernel.Tags.Style.Helpers;
using Valdaza.Kernel.Tags.Tab;
using Valdaza.Kernel.Tools.Collection;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Xunit;

namespace Backend.Tests
{
    // The page engine started as Backend.Global's Application_Start starts it (the tags, the masters named in the
    // settings, the end of the start), in this process, on a master of tag files the fixture writes.
    public sealed class TagsFixture : IDisposable
    {
        /// <summary>
        /// The master's key, used in the ValdazaMaster.demo setting, in InitSite and in
        /// GetResourceManager.
        /// </summary>
        public const string Master = "demo";
        public readonly string Dir;
        public readonly ValdazaServer Server;

        public TagsFixture()
        {
            Dir = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N"));
            // The master's files live under Dir/demo, matching the folder named first in the
            // setting; Dir is passed to RegisterMasters.
            Directory.CreateDirectory(Path.Combine(Dir, "demo", "_valdaza_demo", "Resources"));
            File.WriteAllText(Path.Combine(Dir, "demo", "_valdaza_demo", "Resources", "main.valdaza"), MainFile);
            // Files under site1/Upload hold the site's own version of the master's resources.
            Directory.CreateDirectory(Path.Combine(Dir, "demo", "site1", "Upload", "_valdaza_demo", "Resources"));
            File.WriteAllText(Path.Combine(Dir, "demo", "site1", "Upload", "_valdaza_demo", "Resources", "main.valdaza"), SiteFile);
            // The included file starts at "v1"; CompileState_ChangedTagFileReloadedAndRecompiled
            // rewrites it to "v2".
            File.WriteAllText(Path.Combine(Dir, "demo", "_valdaza_demo", "Resources", "news.valdaza"), News("v1"));
            Server = ValdazaServer.Server;
            AllTagsPackage.Init();
            // The setting holds three parts: the master folder, its main file and the base URL.
            var settings = new NameValueCollection { { "ValdazaMaster." + Master, "demo;main.valdaza;http://127.0.0.1/demo/" } };
            Global.RegisterMasters(Server, settings, Dir);
            // Closes the start once the tags and masters are registered, as Application_Start
            // does.
            Server.EndInit();
        }

        /// <summary>
        /// Covers one resource of each tag family. The menu's admin option and the tab t2 have
        /// conditions that are false, so the trees leave them out. Program calc starts total at 3
        /// per session: twice returns x * 2, and bump adds step to total.
        /// </summary>
        public const string MainFile = @"<resources xmlns:valdaza-dictionary='valdaza-dictionary' xmlns:valdaza-prog='valdaza-prog' xmlns:valdaza-menu='valdaza-menu' xmlns:valdaza-tab='valdaza-tab' xmlns:valdaza-render='valdaza-render' xmlns:valdaza-style='valdaza-style' xmlns:valdaza-publication='valdaza-publication'>
  <style name='site'>
    <valdaza-style:styleElement name='.title' color='#ff0000' font-style='italic' font-weight='bold'/>
    <valdaza-style:styleElement name='.title:hover' color='#00ff00'/>
    <valdaza-style:styleElement name='h1' font-size='2em'/>
  </style>
  <publication name='news'>
    <valdaza-publication:group name='front'>
      <valdaza-publication:paper name='paper1'>
        <valdaza-publication:heading name='head1'><valdaza-publication:frame name='intro'/></valdaza-publication:heading>
        <valdaza-publication:heading name='head2'><valdaza-publication:frame name='sport'/><valdaza-publication:frame name='meteo'/></valdaza-publication:heading>
      </valdaza-publication:paper>
    </valdaza-publication:group>
  </publication>
  <include file='news.valdaza'/>
  <menu name='main'>
    <valdaza-menu:option name='home' prompt='Accueil'/>
    <valdaza-menu:option name='admin' prompt='Admin' condition='=false'/>
    <valdaza-menu:option name='help' prompt='Aide'>
      <valdaza-menu:option name='faq' prompt='FAQ'/>
    </valdaza-menu:option>
  </menu>
  <page name='home' title='Accueil' styleresource='site'>
    <valdaza-tab:col name='tabs'>
      <valdaza-tab:page name='t1' label='Un'/>
      <valdaza-tab:page name='t2' label='Deux' condition='=false'/>
      <valdaza-tab:page name='t3' label='Trois'/>
    </valdaza-tab:col>
  </page>
  <dictionary name='dict' language='fr'>
    <valdaza-dictionary:entry name='key' value='Valeur globale'/>
    <valdaza-dictionary:entry name='other' value='Valeur globale'/>
  </dictionary>
  <datasource name='towns'>
    <data>
      <town name='Lyon'/><town name='Nantes'/><town name='Paris'/><town name='Rennes'/><town name='Tours'/>
    </data>
  </datasource>
  <prog name='calc' scope='Session'>
    <valdaza-prog:property name='total' type='integer' scope='Session' value='=3'/>
    <valdaza-prog:method name='twice' returnType='integer'>
      <valdaza-prog:param name='x' type='integer'/>
      <valdaza-prog:eval expression='=return x * 2'/>
    </valdaza-prog:method>
    <valdaza-prog:method name='bump'>
      <valdaza-prog:param name='step' type='integer'/>
      <valdaza-prog:assign target='=total' value='=total + step'/>
    </valdaza-prog:method>
  </prog>
</resources>";

        /// <summary>
        /// Redefines only dict.key, so dict.other must still come from the master.
        /// </summary>
        public const string SiteFile = @"<resources xmlns:valdaza-dictionary='valdaza-dictionary'>
  <dictionary name='dict' language='fr'>
    <valdaza-dictionary:entry name='key' value='Valeur du site'/>
  </dictionary>
</resources>";

        public static string News(string message)
        {
            // The message is put into the attribute without escaping, so it must not contain a
            // quote; the tests pass only "v1" and "v2".
            return "<resources xmlns:valdaza-dictionary='valdaza-dictionary'><dictionary name='flash'><valdaza-dictionary:entry name='msg' value='" + message + "'/></dictionary></resources>";
        }

        public void Dispose()
        {
            // Only the folder is removed; an IOException is ignored so cleanup cannot fail the
            // run.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class TagsTests : IClassFixture<TagsFixture>
    {
        private readonly TagsFixture _tags;

        public TagsTests(TagsFixture tags) { _tags = tags; }

        private ValdazaSession _session()
        {
            // Opens site1 of the master and creates a session under a new GUID id. Each call
            // therefore starts a separate session with its own Session-scoped program values.
            ValdazaSite site = _tags.Server.InitSite(TagsFixture.Master, "site1");
            return _tags.Server.GetSession(Guid.NewGuid().ToString("N"), site);
        }

        private object _eval(ValdazaSession session, string text)
        {
            // Compiles in the session's compile context, so names such as dict and calc resolve
            // against this site's resources.
            UbiExpression exp = session.CompileContext.Compile(text);
            // The evaluation context is built from the session's and disposed once the value is
            // read.
            using (SbfContext context = SbfContext.FromExpressionContext(session.EvalContext))
            {
                return exp.GetValue(context, null);
            }
        }

        [Fact]
        public void Dictionary_EntryReadInAnExpression_MasterDictionaryAsFallback()
        {
            ValdazaSession session = _session();
            // The site file wins for key; other exists only in the master, which answers as the
            // fallback.
            Assert.Equal("Valeur du site", _eval(session, "dict.key"));
            Assert.Equal("Valeur globale", _eval(session, "dict.other"));
        }

        [Fact]
        public void Prog_PropertyMethodAndStatementsCompiledAndEvaluated_UnknownMethodIsACompileError()
        {
            ValdazaSession session = _session();
            Assert.Equal(3, _eval(session, "calc.total"));
            // The method's expression computes 4 * 2 = 8.
            Assert.Equal(8, _eval(session, "calc.twice(4)"));
            _eval(session, "calc.bump(5)");
            // bump(5) assigned total = 3 + 5 = 8 in this session.
            Assert.Equal(8, _eval(session, "calc.total"));
            // A new session starts again from the declared value 3, so the earlier change stayed
            // in its own session.
            Assert.Equal(3, _eval(_session(), "calc.total"));
            // The property as a form bound to the prog reads and sets it.
            var total = (IProperty)((ValdazaProg)_tags.Server.GetResourceManager(TagsFixture.Master).GetResource("prog", "calc", "site1", false)).Script.ResolveName("total");
            using (SbfContext context = SbfContext.FromExpressionContext(session.EvalContext))
            {
                total.SetValue(context, null, 11, false);
                Assert.Equal(11, total.GetValue(context));
            }
            // A value set through the property is what expressions in the same session read
            // afterwards.
            Assert.Equal(11, _eval(session, "calc.total"));

            // The exact exception type is not fixed, so any exception is accepted as long as its
            // text names the unknown method.
            var error = Assert.ThrowsAny<Exception>(() => session.CompileContext.Compile("calc.nope(1)"));
            Assert.Contains("nope", error.ToString());
        }

        private static string _names(System.Collections.IEnumerator items)
        {
            var names = new System.Collections.Generic.List<string>();
            // Reads the name attribute of each XML element the iterator yields and joins them with
            // commas.
            while (items.MoveNext())
                names.Add(((System.Xml.XmlElement)items.Current).GetAttribute("name"));
            return string.Join(",", names);
        }

        [Fact]
        public void XmlDatasource_ReadPageByPage_AndWholeUntilItsEnd()
        {
            var towns = (ValdazaXmlDatasource)_tags.Server.GetResourceManager(TagsFixture.Master).GetResource("datasource", "towns", "site1", false);
            Assert.Equal(5, towns.Count);
            // Five towns in pages of two: page 0 and page 1 hold two each, and page 2 holds only
            // the last town.
            Assert.Equal("Lyon,Nantes", _names(towns.GetPageIterator(0, 2, 1)));
            Assert.Equal("Paris,Rennes", _names(towns.GetPageIterator(1, 2, 1)));
            Assert.Equal("Tours", _names(towns.GetPageIterator(2, 2, 1)));
            // a fresh page's count: the items it has left to read
            Assert.Equal(2, ((ValdazaXmlDatasourceIterator)towns.GetPageIterator(1, 2, 1)).Count);
            // The plain enumerator ignores paging and yields all five towns in document order.
            Assert.Equal("Lyon,Nantes,Paris,Rennes,Tours", _names(towns.GetEnumerator()));
        }

        [Fact]
        public void ListState_PageAndSortTakenFromTheRequestOfItsWidgetOnly()
        {
            ValdazaSession session = _session();
            // The list's context opened in the session, as the link of its pager opens it, reads the request.
            var listContext = (ValdazaSubSessionStateListModContext)session.GetOpenContext(typeof(ValdazaSubSessionStateListModContext), true);
            // The context is opened for the list instance towns_1. The request's argument names
            // carry the widget name towns, without the _1 suffix.
            listContext.Source = "towns_1";
            var request = new ValdazaFakeHttpConnector("page", "site1");
            request.Args["__valdaza_numpage_towns"] = new[] { "3" };
            request.Args["__valdaza_sortcolumn_towns"] = new[] { "2" };
            listContext.InitRequestProcessing(session, request);

            var state = new ValdazaListState("towns_1");
            // The first Init after the request reports an update and builds the key 2#-2 from the
            // requested page and sort column.
            Assert.Equal(StateManager.STATE_UPDATE, state.Init(session, "towns_1"));
            Assert.Equal("2#-2", state.Key);
            Assert.True(state.HasChange());
            state.Init(session, "towns_1");
            // A second Init on the same request flips the sign after the #, from -2 to +2.
            Assert.Equal("2#+2", state.Key);

            var other = new ValdazaListState("cities_1");
            // A list whose widget has no arguments in the request gets no state and stays at page
            // -1.
            Assert.Equal(StateManager.STATE_NONE, other.Init(session, "cities_1"));
            Assert.Equal(-1, other.CurrentPage);
        }

        // The context a page renders in, here only what the menu, tab and style builders read of it: the session, its
        // evaluation context and the request.
        private sealed class PageContext : RenderingContext
        {
            /// <summary>
            /// Built on the running server's render engine. It registers itself as the session's
            /// rendering context, so expressions evaluated during the build see this page's session
            /// and request.
            /// </summary>
            public PageContext(ValdazaSession session) : base(ValdazaServer.Server.RenderEngine)
            {
                Session = session;
                Site = session.Site;
                ValdazaConnector = new ValdazaFakeHttpConnector("page", session.Site.SiteName);
                session.EvalContext.RenderingContext = this;
            }

            /// <summary>
            /// Rendering an error or hiding an element is not expected in these tests, so reaching
            /// either method throws.
            /// </summary>
            public override void RenderError(Position position, string target, string text, string action, ValdazaErrorModeEnum errorMode, bool showError, bool showLink) { throw new NotSupportedException(); }

            public override void HideElement(System.Xml.XmlElement element, bool noSpaceReserve, bool isForm) { throw new NotSupportedException(); }
        }

        private static string _tree(Node node)
        {
            // Produces "id(label child…)" recursively. The root has an empty id and label, so
            // every tree starts with "( ".
            string text = node.Id + "(" + node.Label;
            foreach (Node child in node.Children)
                text += " " + _tree(child);
            return text + ")";
        }

        [Fact]
        public void MenuAndTabs_BuiltIntoATree_AnEntryWhoseConditionIsFalseLeftOut()
        {
            ValdazaSession session = _session();
            var ctx = new PageContext(session);
            var rm = _tags.Server.GetResourceManager(TagsFixture.Master);

            Tree menu = MenuTreeBuilder.InitTree(ctx, (ValdazaMenu)rm.GetResource("menu", "main", "site1", false), null);
            // Admin is missing because its condition evaluates to false, and faq is nested under
            // help.
            Assert.Equal("( home(Accueil) help(Aide faq(FAQ)))", _tree(menu.RootNode));
            Assert.IsType<MenuNodeInfo>(menu.RootNode.Children[1].Children[0].ExtInfo);

            var page = (valdaza_page)rm.GetResource("page", "home", "site1", false);
            // The tab collection is the home page's first child; t2 is dropped by its false
            // condition.
            var tabs = (ValdazaTabPageCol)page.Children[0];
            Assert.Equal("( t1(Un) t3(Trois))", _tree(MenuTreeBuilder.InitTree(ctx, tabs, null).RootNode));
        }

        [Fact]
        public void Publication_GroupPaperHeadingAndFrameReachedByName()
        {
            ValdazaSession session = _session();
            var news = _tags.Server.GetResourceManager(TagsFixture.Master).GetResource("publication", "news", "site1", false);
            var group = (IGroup)news.GetChild("front");
            Assert.Equal(1, group.PaperCount);
            // The paper is reached through the group's default paper name, since front has only
            // paper1.
            IPaper paper = group.GetPaper(group.DefaultPaper);
            Assert.Equal(2, paper.HeadingCount);
            IHeading heading = paper.GetHeading("head2");
            Assert.Equal(2, heading.FrameCount);
            Assert.Equal("meteo", heading.GetFrame("meteo").GetName(session.EvalContext));
            // Reaches intro through the current heading, head1, and its first frame by index.
            Assert.Equal("intro", paper.GetHeading(paper.CurrentHeading).GetFrame(0).GetName(session.EvalContext));
        }

        [Fact]
        public void Style_RulesOfThePageCollectedBySelectorAndPseudoClass()
        {
            ValdazaSession session = _session();
            var ctx = new PageContext(session);
            var page = (valdaza_page)_tags.Server.GetResourceManager(TagsFixture.Master).GetResource("page", "home", "site1", false);
            var styles = new ValdazaStyleContext(ctx);
            // Loads the style resource the home page names, site, into the style context.
            styles.AddStyleResource((ValdazaStyle)page.GetStyleResource(ctx));

            // The class title matches the .title rule. Its standard description holds the plain
            // declarations, and hover holds those of .title:hover.
            ValdazaStyleContext.StyleTab title = styles.GetStyleFor("title", "t1", "label");
            ValdazaStyleElement standard = title.GetStyleDesc("standard").StyleElement;
            Assert.Equal("#ff0000", standard.Color);
            Assert.Equal(ValdazaFontStyleEnum.ITALIC, standard.FontStyle);
            Assert.Equal(ValdazaFontWeightEnum.BOLD, standard.FontWeight);
            Assert.Equal("#00ff00", title.GetStyleDesc("hover").StyleElement.Color);
            Assert.Equal("2em", styles.GetStyleFor("none", "t1", "h1").GetStyleDesc("standard").StyleElement.FontSize);
            // A label with no matching class has no rule at all, so the lookup returns null.
            Assert.Null(styles.GetStyleFor("none", "t1", "label"));
        }

        [Fact]
        public void ConverterV1toV2_OldTagFileAttributesRenamedReplacedOrDropped()
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(@"<resources>
  <dictionary name='old' sgxstudiotype='grid'><entry name='k' Value='v' convertMode='1'/></dictionary>
  <style name='s'><styleElement name='.t' style='textcolor: red; valign: top' font-underline='true' cellspacing='2'/></style>
  <layout name='l'><layoutCell valign='center' align='any' bordercolor='#000'/></layout>
</resources>");
            var converter = new ValdazaConverterV1toV2();
            // Every element is converted in document order, with the document element and nested
            // elements included.
            foreach (System.Xml.XmlElement element in doc.SelectNodes("//*"))
                converter.Convert(element);

            // sgxstudiotype becomes designTimeDictionaryType, Value becomes value, and convertMode
            // is dropped.
            Assert.Equal("<dictionary name=\"old\" designTimeDictionaryType=\"grid\"><entry name=\"k\" value=\"v\" /></dictionary>", doc.DocumentElement.ChildNodes[0].OuterXml);
            var style = (System.Xml.XmlElement)doc.SelectSingleNode("//styleElement");
            // The inline style is split into separate attributes (textcolor becomes color, valign
            // becomes vAlign), and then style, cellspacing and textcolor are all gone.
            Assert.Equal("red", style.GetAttribute("color"));
            Assert.Equal("top", style.GetAttribute("vAlign"));
            Assert.Equal("underline", style.GetAttribute("font-underline"));
            Assert.False(style.HasAttribute("style") || style.HasAttribute("cellspacing") || style.HasAttribute("textcolor"));
            // center becomes middle and any becomes left; bordercolor is dropped.
            Assert.Equal("<layoutCell valign=\"middle\" align=\"left\" />", doc.SelectSingleNode("//layoutCell").OuterXml);
        }

        [Fact]
        public void CompileState_ChangedTagFileReloadedAndRecompiled()
        {
            ValdazaSession session = _session();
            Assert.Equal("v1", _eval(session, "flash.msg"));

            string path = Path.Combine(_tags.Dir, "demo", "_valdaza_demo", "Resources", "news.valdaza");
            // Changes the included file on disk while the compiled master still holds v1.
            File.WriteAllText(path, TagsFixture.News("v2"));
            var rm = _tags.Server.GetResourceManager(TagsFixture.Master);
            // What the file system watcher hands on when the file changes.
            rm.FileManager.OnFileSystemChange(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(path), "news.valdaza"));
            // Checks the site's compile state so the changed file is reloaded and recompiled.
            rm.CheckState(session.Site, session.Site.SiteName, session, TagsFixture.Master, session.CompileContext, true, null, null);

            // A new session now reads the recompiled value.
            Assert.Equal("v2", _eval(_session(), "flash.msg"));
        }
    }
}
