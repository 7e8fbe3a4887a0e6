/*
 * Writes a master of tag files into a temporary folder and starts the web application on it, with
 * the configuration's appSettings extended to name that master. The tests then drive the site over
 * HTTP and check the HTML the pages render. They cover labels, form inputs bound to the session
 * program, validation messages, action results, the page-wide error and moving between pages. The
 * fixture is shared by every test of the class and is torn down once. Each test gets its own
 * cookie container, so its requests share one session and separate tests do not.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Backend.Tests
{
    // The web application (Backend/) started by the IIS stand-in from a copy whose web.config names a master of
    // tag files the fixture writes (ValdazaMaster.shop, the site's master Valdaza.MasterKey): its pages rendered by
    // the html device, as the start registers it.
    public sealed class HtmlPagesFixture : IDisposable
    {
        /// <summary>
        /// The running web application; every request path the tests send is appended to its Root.
        /// </summary>
        public readonly WebHost.Server Server;
        private readonly string _dir;

        public HtmlPagesFixture()
        {
            // One folder per fixture instance: the "N" format gives 32 hex digits with no hyphens,
            // so concurrent runs do not collide.
            _dir = Path.Combine(Path.GetTempPath(), "htmlpages-" + Guid.NewGuid().ToString("N"));
            // WriteShop returns dir/master, the folder that becomes the first part of the
            // ValdazaMaster.shop setting.
            string master = WriteShop(_dir, MainFile);
            // The opening "<appSettings>" tag is replaced by a string that starts with the same
            // tag, so the added keys come first and the file's own settings still follow inside
            // the element. 58153 is the archives port given to this copy.
            Server = WebAppFixture.Start(_dir, config => config.Replace("<appSettings>", ShopSettings(master, 58153)));
        }

        // The master "shop" under dir/master: its tag file, and the mapping of the client scripts, served from the html
        // package's assembly.
        public static string WriteShop(string dir, string mainFile)
        {
            string master = Path.Combine(dir, "master");
            // Creates _valdaza_shop/Resources and every folder above it in one call; the two files
            // below are written into this layout.
            Directory.CreateDirectory(Path.Combine(master, "_valdaza_shop", "Resources"));
            File.WriteAllText(Path.Combine(master, "_valdaza_shop", "Resources", "main.valdaza"), mainFile);
            // Only "$scripts" is substituted, with the Scripts folder of the repository's kernel
            // aspx project; "$root" in the mapping is written as it stands.
            File.WriteAllText(Path.Combine(master, "_valdaza_shop", "masterMapping.xml"), MasterMapping.Replace("$scripts", Path.Combine(WebAppFixture.Repo, "026_ValdazaKernelAspx", "src", "Scripts")));
            return master;
        }

        // The settings naming the master "shop" to the start, then the others given, with an archives agent port of its
        // own: the other started copies run in this process too.
        public static string ShopSettings(string master, int remotingPort, string others = "")
        {
            // The master setting holds three semicolon-separated parts: the master folder, its
            // main file, and the URL prefix /sgxdemo/ that appears later in form actions and
            // script sources. Any extra keys passed in others land between Valdaza.MasterKey and
            // the port, so they must be complete add elements.
            return "<appSettings>\n    <add key=\"ValdazaMaster.shop\" value=\"" + master + ";main.valdaza;/sgxdemo/\" />"
                + "\n    <add key=\"Valdaza.MasterKey\" value=\"shop\" />" + others
                + "\n    <add key=\"Archives.RemotingPort\" value=\"" + remotingPort + "\" />";
        }

        /// <summary>
        /// Three directory mappings, all in EmbeddedResource mode, resolved relative to refPath
        /// once WriteShop has filled it in.
        /// </summary>
        public const string MasterMapping = @"<ValdazaMasterMapping refPath='$scripts'>
  <ValdazaDirectoryMappings>
    <ValdazaDirectoryMapping name='Valdaza' localPath='$root/Valdaza' mappingPath='Valdaza' mappingMode='EmbeddedResource'/>
    <ValdazaDirectoryMapping name='Utils' localPath='$root/Utils' mappingPath='Utils' mappingMode='EmbeddedResource'/>
    <ValdazaDirectoryMapping name='Menu' localPath='$root/Menu' mappingPath='Menu' mappingMode='EmbeddedResource'/>
  </ValdazaDirectoryMappings>
</ValdazaMasterMapping>";

        /// <summary>
        /// The order program keeps customer, quantity (default 1) and total (default 0) per
        /// session, and save sets total to quantity * 2, so posting 21 yields 42. The index page
        /// has three buttons: one runs save, one moves to done, and one calls cancel, which the
        /// program does not declare, so that action fails. The done page's search sets
        /// auto-complete to the formula quantity == 3.
        /// </summary>
        public const string MainFile = @"<resources xmlns:valdaza-prog='valdaza-prog' xmlns:valdaza-render='valdaza-render'>
  <prog name='order' scope='Session'>
    <valdaza-prog:property name='customer' type='string' scope='Session'/>
    <valdaza-prog:property name='quantity' type='integer' scope='Session' value='=1'/>
    <valdaza-prog:property name='total' type='integer' scope='Session' value='=0'/>
    <valdaza-prog:method name='save'>
      <valdaza-prog:assign target='=total' value='=quantity * 2'/>
    </valdaza-prog:method>
  </prog>
  <page name='index' title='Commande'>
    <valdaza-render:label prompt='Votre commande'/>
    <valdaza-render:form name='f' binding='=order'>
      <valdaza-render:label prompt='Client'/>
      <valdaza-render:edit name='customer'/>
      <valdaza-render:validate type='Mandatory' source='customer' prompt='Le client est obligatoire'/>
      <valdaza-render:label prompt='Quantité'/>
      <valdaza-render:number name='quantity'/>
      <valdaza-render:button name='ok' prompt='Enregistrer' action='order.save()'/>
      <valdaza-render:button name='next' prompt='Suite' action=""session.GoPage('done')""/>
      <valdaza-render:button name='bad' prompt='Annuler' action='order.cancel()'/>
    </valdaza-render:form>
    <valdaza-render:label name='total' prompt='=""Total : "" + order.total'/>
    <valdaza-render:include resource='footer'/>
  </page>
  <page name='done' title='Fin'>
    <valdaza-render:label prompt='=""Commande de "" + order.customer'/>
    <valdaza-render:print/>
    <valdaza-render:form name='g'>
      <valdaza-render:search name='town' AutoComplete='=order.quantity == 3'/>
    </valdaza-render:form>
  </page>
  <page name='footer'>
    <valdaza-render:label prompt='Pied de page'/>
  </page>
</resources>";

        public void Dispose()
        {
            // The server is stopped before the folder is deleted, so its files are no longer in
            // use when they are removed.
            Server.Dispose();
            // An IOException during cleanup is swallowed, so a file that cannot be removed does
            // not fail the run.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }

    public class HtmlPagesTests : IClassFixture<HtmlPagesFixture>
    {
        private readonly HtmlPagesFixture _web;
        private readonly CookieContainer _cookies = new CookieContainer();

        public HtmlPagesTests(HtmlPagesFixture web) { _web = web; }

        /// <summary>
        /// Sends a GET when form is null, otherwise a URL-encoded POST. It checks that the
        /// response's content type starts with the expected one and returns the body. GetResponse
        /// throws on an error status, so a failing page fails the test.
        /// </summary>
        private string _send(string path, NameValueCollection form, string contentType = "text/html")
        {
            var request = (HttpWebRequest)WebRequest.Create(_web.Server.Root + path);
            // All requests of one test share this container, which carries the session cookie from
            // one page to the next.
            request.CookieContainer = _cookies;
            request.UserAgent = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0";
            if (form != null)
            {
                var body = new StringBuilder();
                foreach (string key in form)
                    body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(form[key]));
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // A prefix match, because the header may carry a charset suffix after the media
                // type.
                Assert.StartsWith(contentType, response.ContentType);
                return reader.ReadToEnd();
            }
        }

        // The key of the action context a button of the page names.
        private static string _buttonKey(string page, string prompt)
        {
            // Captures the value attribute of the button whose text is the prompt. The prompt is
            // spliced into the pattern unchanged, so it is read as regular-expression text. The
            // failure message is the whole page, so a failing test shows what was rendered.
            Match button = Regex.Match(page, "<button[^>]*value=\"([^\"]+)\"[^>]*>" + prompt + "</button>");
            Assert.True(button.Success, page);
            return button.Groups[1].Value;
        }

        /// <summary>
        /// Always posts to the site's page, with the two field values and the context key taken
        /// from the previous page's button. That page must come from the same session as this
        /// test's cookies.
        /// </summary>
        private string _post(string page, string button, string customer, string quantity)
        {
            return _send("site1/defaultsgx.asp", new NameValueCollection
            {
                { "customer", customer }, { "quantity", quantity }, { "__valdaza_contextKey", _buttonKey(page, button) }
            });
        }

        [Fact]
        public void Page_IsHtmlWithItsLabelsAndTheInputsOfItsForm_AndTheIncludedPage()
        {
            string page = _send("site1/defaultsgx.asp", null);
            Assert.StartsWith("<!DOCTYPE html>", page);
            Assert.Contains("<title>Commande</title>", page);
            Assert.Contains("<span>Votre commande</span>", page);
            // The form posts back to the same page under the /sgxdemo/ prefix taken from the
            // master setting.
            Assert.Contains("<form name=\"f\" method=\"POST\" action=\"/sgxdemo/site1/defaultsgx.asp\">", page);
            Assert.Matches("<input type=\"text\" name=\"customer\" */?>", page);
            Assert.Matches("<input type=\"text\" value=\"1\" style=\"text-align:right\" name=\"quantity\" */?>", page);
            Assert.Matches("<button type=\"submit\" name=\"__valdaza_contextKey\" value=\"[^\"]+\">Enregistrer</button>", page);
            Assert.Contains("<span>Total : 0</span>", page);
            // the included page, in its place
            Assert.Matches("</form><span>Total : 0</span><div><span>Pied de page</span></div>", page);
            // its client scripts, served by the file handler from the html package's assembly
            Match common = Regex.Match(page, "<script src=\"/sgxdemo/(ValdazaFileHandler.axd\\?path=Valdaza.Kernel.Aspx.Valdaza.Common.js)&amp;(mode=ressource)\">");
            Assert.True(common.Success, page);
            Assert.Contains("function browser_displayMessage(", _send(common.Groups[1].Value + "&" + common.Groups[2].Value, null, "application/javascript"));
        }

        [Fact]
        public void PostingTheForm_RunsTheButtonsAction_WhoseResultTheNextPageShows()
        {
            // The save action runs with the posted quantity: 21 * 2 = 42.
            string page = _post(_send("site1/defaultsgx.asp", null), "Enregistrer", "Dupont", "21");
            Assert.Contains("<span>Total : 42</span>", page);
        }

        [Fact]
        public void BoundForm_ShowsItsObjectsValues_OnTheFirstRender_AndAfterASuccessfulPost()
        {
            string page = _send("site1/defaultsgx.asp", null);
            Assert.Matches("<input type=\"text\" value=\"1\" style=\"text-align:right\" name=\"quantity\" */?>", page);
            page = _post(page, "Enregistrer", "Dupont", "21");
            // After the post, the form shows the values now held by the bound program rather than
            // empty fields.
            Assert.Matches("<input type=\"text\" value=\"Dupont\" name=\"customer\" */?>", page);
            Assert.Matches("<input type=\"text\" value=\"21\" style=\"text-align:right\" name=\"quantity\" */?>", page);
        }

        [Fact]
        public void EmptyMandatoryFieldAndNonNumber_ComeBackWithTheirMessages_AndTheActionDoesNotRun()
        {
            // An empty customer fails the Mandatory rule and "1.5" is not an integer. Because
            // validation fails, save does not run and the total stays 0.
            string page = _post(_send("site1/defaultsgx.asp", null), "Enregistrer", "", "1.5");
            Assert.Contains("<span id=\"customerError\" class=\"error\">Le client est obligatoire</span>", page);
            Assert.Contains("<span id=\"quantityError\" class=\"error\">The value must be a number</span>", page);
            Assert.Contains("<span>Total : 0</span>", page);

            // Posted from the returned page, so the button key comes from the page carrying the
            // errors. The customer error goes away, and "abc" draws a different message from
            // "1.5".
            page = _post(page, "Enregistrer", "Durand", "abc");
            Assert.DoesNotContain("customerError", page);
            Assert.Contains("<span id=\"quantityError\" class=\"error\">Invalid value: abc</span>", page);
        }

        [Fact]
        public void AnActionThatFails_ComesBackInThePagesGlobalError()
        {
            string page = _post(_send("site1/defaultsgx.asp", null), "Annuler", "Martin", "3");
            // The global error span comes first in the body, and its text mentions the method that
            // could not run.
            Assert.Matches("<body><span id=\"valdaza_GlobalError\" class=\"error\">[^<]*cancel", page);
            // A plain GET in the same session no longer shows the error, so it applies only to the
            // response of the failed post.
            Assert.DoesNotContain("valdaza_GlobalError", _send("site1/defaultsgx.asp", null));
        }

        [Fact]
        public void GoPage_InTheAction_MovesToThePageItNames()
        {
            // The bound form stores the posted values before GoPage runs. The done page therefore
            // shows Martin, and quantity 3 makes the auto-complete formula true, which renders
            // autocomplete="on".
            string page = _post(_send("site1/defaultsgx.asp", null), "Suite", "Martin", "3");
            Assert.Contains("<title>Fin</title>", page);
            Assert.Contains("<span>Commande de Martin</span>", page);
            // the print icon by default; a search whose auto-complete is a formula, evaluated
            Assert.Contains("<img src=\"icon_print\" alt=\"Print\" />", page);
            Assert.Contains("<input type=\"text\" autocomplete=\"on\" name=\"town\"", page);
        }
    }
}
