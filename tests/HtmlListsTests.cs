/*
 * Starts the web application on a hosted server against a resource master written by the fixture,
 * then drives it over HTTP as a browser would. Tests send GET and form POST requests through one
 * cookie container, find links in the returned HTML by their text and follow them. xUnit creates a
 * new test class instance for each test, so each test starts its own session. The fixture's server
 * and directory are shared by all tests and removed at the end. Each test checks the markup of one
 * kind of control: paged and sorted lists, a combobox posting its choice, menus, tabs and trees, a
 * dynamic PNG, a zone layout with style rules, and a popup returning a result.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Backend.Tests
{
    // The web application started by the IIS stand-in from a copy whose web.config names a master the fixture
    // writes: its lists, menus, trees, tabs, images, popups and layouts rendered by the html device.
    public sealed class HtmlListsFixture : IDisposable
    {
        /// <summary>
        /// Server gives Root, the base address that every request path is appended to.
        /// </summary>
        public readonly WebHost.Server Server;
        public readonly string Dir;

        public HtmlListsFixture()
        {
            // A directory with a unique name for each fixture keeps runs apart; Dispose deletes
            // it.
            Dir = Path.Combine(Path.GetTempPath(), "htmllists-" + Guid.NewGuid().ToString("N"));
            // WriteShop writes MainFile under Dir and gives the master folder, under which the
            // image background is placed and which the settings name.
            string master = HtmlPagesFixture.WriteShop(Dir, MainFile);
            // the background of the dynamic images
            Directory.CreateDirectory(Path.Combine(master, "_valdaza_shop", "Images"));
            // A new 80 by 24 ARGB bitmap is fully transparent, which the dynimage test relies on:
            // it checks a width of 80 and finds the text as the non-transparent pixels.
            using (var background = new System.Drawing.Bitmap(80, 24))
                background.Save(Path.Combine(master, "_valdaza_shop", "Images", "btn.png"), System.Drawing.Imaging.ImageFormat.Png);
            // The config's opening appSettings tag is replaced by the output of ShopSettings,
            // which is given the master folder and 58154 as they stand.
            Server = WebAppFixture.Start(Dir, config => config.Replace("<appSettings>", HtmlPagesFixture.ShopSettings(master, 58154)));
        }

        /// <summary>
        /// Five towns are shown two to a page by one list and with nbItemsByPage zero by another.
        /// There are also two menus, two tab strips (the second with a default tab), a tree, a
        /// dynamic image, a zone layout with a style, a popup pair and a combobox form. Doubled
        /// quotes are the verbatim string's escape for one quote inside expressions.
        /// </summary>
        public const string MainFile = @"<resources xmlns:valdaza-list='valdaza-list' xmlns:valdaza-tab='valdaza-tab' xmlns:valdaza-layout='valdaza-layout' xmlns:valdaza-style='valdaza-style' xmlns:valdaza-menu='valdaza-menu' xmlns:valdaza-prog='valdaza-prog' xmlns:valdaza-render='valdaza-render'>
  <prog name='order' scope='Session'>
    <valdaza-prog:property name='town' type='string' scope='Session'/>
  </prog>
  <datasource name='towns'>
    <data>
      <town name='Nantes'/><town name='Lyon'/><town name='Tours'/><town name='Paris'/><town name='Rennes'/>
    </data>
  </datasource>
  <list name='townColumns'>
    <valdaza-list:column name='town' heading='Ville' value='=this.GetAttribute(""name"")' sort='name'/>
  </list>
  <page name='index' title='Listes'>
    <valdaza-render:list name='towns' resource='townColumns' datasource='towns' datasourcetype='=System.Xml.XmlElement'/>
    <valdaza-render:navigator name='pager' targetElement='towns' nbItemsByPage='2'/>
  </page>
  <page name='allTowns' title='Toutes'>
    <valdaza-render:list name='all' resource='townColumns' datasource='towns' datasourcetype='=System.Xml.XmlElement'/>
    <valdaza-render:navigator name='allPager' targetElement='all' nbItemsByPage='0'/>
  </page>
  <menu name='main'>
    <valdaza-menu:option name='home' prompt='Accueil'/>
    <valdaza-menu:option name='help' prompt='Aide'>
      <valdaza-menu:option name='faq' prompt='FAQ'/>
    </valdaza-menu:option>
  </menu>
  <page name='tabOne'>
    <valdaza-render:label prompt='Page un'/>
  </page>
  <page name='tabTwo'>
    <valdaza-render:label prompt='Page deux'/>
  </page>
  <page name='tabThree'>
    <valdaza-render:label prompt='Page trois'/>
  </page>
  <page name='menus' title='Menus'>
    <valdaza-render:menuext name='left' type='leftmenu' resource='main'/>
    <valdaza-render:menuext name='nav' type='tabstrip'>
      <valdaza-tab:col name='navPages'>
        <valdaza-tab:page name='t1' label='Un' subPage='tabOne'/>
        <valdaza-tab:page name='t2' label='Deux' subPage='tabTwo'/>
      </valdaza-tab:col>
    </valdaza-render:menuext>
    <valdaza-render:include resource='=session.GetSubSection(""nav"")'/>
    <valdaza-render:menuext name='desk' type='tabstrip'>
      <valdaza-tab:col name='deskPages'>
        <valdaza-tab:page name='e1' label='Catalogue' subPage='tabOne'/>
        <valdaza-tab:page name='e2' label='Emprunts' subPage='tabTwo' isDefault='true'/>
        <valdaza-tab:page name='e3' label='Retours' subPage='tabThree'/>
      </valdaza-tab:col>
    </valdaza-render:menuext>
    <valdaza-render:include resource='=session.GetSubSection(""desk"")'/>
    <valdaza-render:treeview name='tree' resource='main'/>
  </page>
  <page name='images' title='Images'>
    <valdaza-render:dynimage name='hello' image-key='btn' prompt='Bonjour' noSubState='true'/>
  </page>
  <layout name='twoZones' type='zonelayout'>
    <valdaza-layout:elementDelimiter tagRef='a' tagType='id' zoneName='west'/>
    <valdaza-layout:elementDelimiter tagRef='b' tagType='id' zoneName='east'/>
    <valdaza-layout:assocZonePosition zoneName='west' x='0' y='0' w='100'/>
    <valdaza-layout:assocZonePosition zoneName='east' x='100' y='0' w='100'/>
  </layout>
  <style name='site'>
    <valdaza-style:styleElement name='.title' color='#ff0000' font-style='italic'/>
    <valdaza-style:styleElement name='.title:hover' color='#00ff00'/>
  </style>
  <page name='zones' title='Zones' styleresource='site'>
    <valdaza-render:panel name='box' layout='twoZones'>
      <valdaza-render:label name='a' prompt='A'/>
      <valdaza-render:label name='b' prompt='B'/>
    </valdaza-render:panel>
  </page>
  <page name='pop' title='Appelant'>
    <valdaza-render:includepopup name='pick' resource='picker' parameters='town:""Lyon""' title='Choisir'/>
    <valdaza-render:label prompt='=""Choisie : "" + popup.popupResult'/>
  </page>
  <page name='picker' title='Choix de ville'>
    <valdaza-render:label prompt='=""Ville : "" + popup.town'/>
  </page>
  <page name='combo' title='Choix'>
    <valdaza-render:form name='f' binding='=order'>
      <valdaza-render:combobox name='town' resource='townColumns' datasource='towns' datasourcetype='=System.Xml.XmlElement' defaultValue='--' selected='=order.town'/>
      <valdaza-render:button name='ok' prompt='OK' action=""session.GoPage('combo')""/>
    </valdaza-render:form>
    <valdaza-render:label prompt='=""Ville : "" + order.town'/>
  </page>
</resources>";

        public void Dispose()
        {
            Server.Dispose();
            // An IOException while deleting is ignored, leaving the directory behind, so Dispose
            // does not throw for it.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class HtmlListsTests : IClassFixture<HtmlListsFixture>
    {
        private readonly HtmlListsFixture _web;
        /// <summary>
        /// One container per test instance carries the session cookie across that test's requests.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        public HtmlListsTests(HtmlListsFixture web) { _web = web; }

        /// <summary>
        /// The path is relative to Root. With a form, the body is sent as UTF-8 URL-encoded POST
        /// data, otherwise a GET is made. A non-success status makes GetResponse throw
        /// WebException, so a failing page fails the test. Otherwise the whole body is returned as
        /// text.
        /// </summary>
        private string _get(string path, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(_web.Server.Root + path);
            request.CookieContainer = _cookies;
            if (form != null)
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        // The address of the link whose text is given, as the browser follows it.
        private static string _link(string page, string text)
        {
            // The text is HTML-encoded before being escaped because the page carries it encoded,
            // so ">" is matched as "&gt;". The captured part after "/sgxdemo/" is decoded, turning
            // "&amp;" into "&", so _get can append it to Root.
            Match link = Regex.Match(page, "<a href=\"/sgxdemo/([^\"]+)\"[^>]*>" + Regex.Escape(WebUtility.HtmlEncode(text)) + "</a>");
            // When no link matches, the whole page becomes the failure message.
            Assert.True(link.Success, page);
            return WebUtility.HtmlDecode(link.Groups[1].Value);
        }

        // The texts of the page's table cells are the ones expected.
        private static void _cells(string page, string expected)
        {
            // Only cells holding plain text match; their texts are joined by commas in page order,
            // so cells Nantes and Lyon give "Nantes,Lyon".
            Assert.True(expected == string.Join(",", Regex.Matches(page, "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value)), page);
        }

        [Fact]
        public void List_ShowsItsFirstRows_TheNavigatorsNextPageTheNextOnes_AndAHeaderClickSorts()
        {
            string page = _get("site1/defaultsgx.asp");
            _cells(page, "Nantes,Lyon");
            page = _get(_link(page, "2"));
            _cells(page, "Tours,Paris");
            page = _get(_link(page, "1"));
            // Sorting by name, ascending over all five towns: Lyon, Nantes, Paris, Rennes, Tours,
            // shown from the first pair.
            page = _get(_link(page, "Ville"));
            _cells(page, "Lyon,Nantes");
            // A second click on the same header reverses the order to Tours, Rennes, Paris,
            // Nantes, Lyon, still two to a page, and ">" then moves to the next pair.
            page = _get(_link(page, "Ville"));
            _cells(page, "Tours,Rennes");
            page = _get(_link(page, ">"));
            _cells(page, "Paris,Nantes");

            // a navigator of no rows a page leaves the session's page size
            _cells(_goPage("allTowns"), "Nantes,Lyon,Tours,Paris,Rennes");
        }
    
        /// <summary>
        /// The pattern is a regular expression, so "[^&gt;]*" in the expected markup skips a link's
        /// attributes.
        /// </summary>
        private static void _has(string page, string pattern)
        {
            Assert.True(Regex.IsMatch(page, pattern), page);
        }

        // The page the action of the address goes to.
        private string _goPage(string name)
        {
            // The action is URL-escaped into the query string; the name goes between single quotes
            // unescaped, so it must not contain one.
            return _get("site1/defaultsgx.asp?__valdaza_action=" + Uri.EscapeDataString("session.GoPage('" + name + "')"));
        }

        [Fact]
        public void Combobox_ListsItsDatasource_AndItsSelectionPostsBack()
        {
            string page = _goPage("combo");
            // The defaultValue "--" gives a first option with an empty value, ahead of the
            // datasource rows in their order.
            Assert.Contains("<select name=\"town\"><option value=\"\">--</option><option value=\"Nantes\">Nantes</option><option value=\"Lyon\">Lyon</option>", page);
            // The OK button's value is read so it can be posted as __valdaza_contextKey along with
            // the chosen town.
            Match button = Regex.Match(page, "<button[^>]*value=\"([^\"]+)\"[^>]*>OK</button>");
            Assert.True(button.Success, page);
            page = _get("site1/defaultsgx.asp", "town=Paris&__valdaza_contextKey=" + button.Groups[1].Value);
            // The posted town is bound to order.town, so Paris comes back selected and the label
            // shows it.
            Assert.Contains("<option value=\"Paris\" selected=\"selected\">Paris</option>", page);
            Assert.Contains("<span>Ville : Paris</span>", page);
        }
    
        [Fact]
        public void LeftMenuOpensAnOption_TabStripSwitchesPage_TreeviewShowsItsNodes()
        {
            string page = _goPage("menus");
            // The tree shows every level nested, while the left menu shows only the top options
            // until one is opened.
            _has(page, "<ul class=\"treeview\"><li><a [^>]*>Accueil</a></li><li><a [^>]*>Aide</a><ul><li><a [^>]*>FAQ</a></li></ul></li></ul>");
            _has(page, "<ul class=\"leftmenu\"><li><a [^>]*>Accueil</a></li><li><a [^>]*>Aide</a></li></ul>");
            // before any click, the first tab and its page
            _has(page, "<ul class=\"tabstrip\"><li class=\"selected\"><a [^>]*>Un</a></li><li><a [^>]*>Deux</a></li></ul><div><span>Page un</span></div>");
            // or the one marked isDefault, and its page
            _has(page, "<ul class=\"tabstrip\"><li><a [^>]*>Catalogue</a></li><li class=\"selected\"><a [^>]*>Emprunts</a></li><li><a [^>]*>Retours</a></li></ul><div><span>Page deux</span></div>");

            // Following Aide's link opens its FAQ sub-option in the left menu.
            page = _get(_link(page, "Aide"));
            _has(page, "<ul class=\"leftmenu\"><li><a [^>]*>Accueil</a></li><li><a [^>]*>Aide</a><ul><li><a [^>]*>FAQ</a></li></ul></li></ul>");
            // one option open at a time: opening another closes it
            page = _get(_link(page, "Accueil"));
            _has(page, "<ul class=\"leftmenu\"><li><a [^>]*>Accueil</a></li><li><a [^>]*>Aide</a></li></ul>");

            // a tab shows its page
            page = _get(_link(page, "Deux"));
            _has(page, "<ul class=\"tabstrip\"><li><a [^>]*>Un</a></li><li class=\"selected\"><a [^>]*>Deux</a></li></ul><div><span>Page deux</span></div>");
            page = _get(_link(page, "Retours"));
            _has(page, "<ul class=\"tabstrip\"><li><a [^>]*>Catalogue</a></li><li><a [^>]*>Emprunts</a></li><li class=\"selected\"><a [^>]*>Retours</a></li></ul><div><span>Page trois</span></div>");
        }
    
        [Fact]
        public void Dynimage_IsAPngOfItsText_CachedOnDiskAndReused()
        {
            string page = _goPage("images");
            // Group 1 is the image address after "/sgxdemo/", and group 2 is its path parameter,
            // still URL-escaped.
            Match img = Regex.Match(page, "<img src=\"/sgxdemo/(ValdazaFileHandler.axd\\?path=([^&]+)&amp;mode=mapped)\"[^>]* alt=\"Bonjour\"");
            Assert.True(img.Success, page);
            // The unescaped path parameter is the file on disk whose last write time is compared
            // after the second visit.
            string file = Uri.UnescapeDataString(img.Groups[2].Value);
            DateTime written = File.GetLastWriteTimeUtc(file);
            // The src is HTML-decoded because "&amp;" stands for "&" inside the attribute.
            var request = (HttpWebRequest)WebRequest.Create(_web.Server.Root + WebUtility.HtmlDecode(img.Groups[1].Value));
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var png = new System.Drawing.Bitmap(response.GetResponseStream()))
            {
                Assert.Equal("image/png", response.ContentType);
                Assert.Equal(80, png.Width);
                // the text is drawn on the transparent background
                Assert.Contains(Enumerable.Range(0, png.Width), x => Enumerable.Range(0, png.Height).Any(y => png.GetPixel(x, y).A != 0));
            }
            // Waiting over a second lets a rewrite show as a later write time, so the unchanged
            // time and the same src prove the file was reused.
            System.Threading.Thread.Sleep(1100);
            Assert.Contains(img.Groups[1].Value, _goPage("images"));
            Assert.Equal(written, File.GetLastWriteTimeUtc(file));
        }
    
        [Fact]
        public void LayoutPutsTwoElementsInTheirZones_AndThePagesStyleRulesAreInItsCss()
        {
            string page = _goPage("zones");
            // Each zone's x, y and w become left, top and width in pixels, and each label lands in
            // the zone whose delimiter names its id.
            Assert.Contains("<div style=\"position:relative;\"><div class=\"west\" style=\"position:absolute;left:0px;top:0px;width:100px;\"><span>A</span></div>"
                + "<div class=\"east\" style=\"position:absolute;left:100px;top:0px;width:100px;\"><span>B</span></div></div>", page);
            // Each styleElement's attributes become declarations of one CSS rule, in the order
            // they are written.
            Assert.Contains(".title {color:#ff0000;font-style:italic;}", page);
            Assert.Contains(".title:hover {color:#00ff00;}", page);
        }
    
        [Fact]
        public void Popup_OpensItsPageWithItsParameters_AndItsResultReachesTheOpener()
        {
            string page = _goPage("pop");
            // The link opens a popup window named after the control instead of following the
            // address; group 1 is the popup's address.
            Match open = Regex.Match(page, "<a href=\"/sgxdemo/([^\"]+)\" target=\"pick\" onclick=\"openPopup\\(this.href, 'pick', '[^']*'\\); return false;\">Choisir</a>");
            Assert.True(open.Success, page);
            string popup = WebUtility.HtmlDecode(open.Groups[1].Value);
            page = _get(popup);
            Assert.Contains("<title>Choix de ville</title>", page);
            // Lyon comes from the parameters town:"Lyon", read in the popup page as popup.town.
            Assert.Contains("<span>Ville : Lyon</span>", page);
            // what popupReturn('Paris') asks in the opener
            page = _get(popup.Replace("__valdaza_popup=1", "__valdaza_popupResult=Paris"));
            // The result request renders the opener again, and its label reads the result through
            // popup.popupResult.
            Assert.Contains("<title>Appelant</title>", page);
            Assert.Contains("<span>Choisie : Paris</span>", page);
        }
    }
}
