/*
 * Collects the JavaScript for a page in insertion-ordered maps and builders, then writes it out in
 * one fixed order when RenderScripts runs. The maps hold global variables, global functions,
 * global events, per-browser-engine functions, external script files, raw row scripts, and
 * free-form global and init code. The public Register and Add methods fill these maps. Most of
 * them keep the first entry registered under a name and ignore later ones; event code is the
 * exception and accumulates. RegisterScript registers the standard library files for the current
 * context, and the form helpers build onsubmit, presubmit and validate function bodies as strings
 * and register them as global functions. RenderScripts passes every piece through the virtual
 * hooks RenderScript, RenderIncludeScript, RenderGlobalCode and RenderRowScript, which are empty
 * here, so a subclass decides how the content reaches the output.
 */
using System;
using System.Text;
using System.Xml;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Tools.StringHelpers;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Http;

namespace Valdaza.Kernel.Core.Script
{
    /// <summary>
    /// ScriptManager class.
    /// </summary>
    public class ScriptManager
    {
        /// <summary>
        /// Global variables keyed by name. Each value is written verbatim as the right-hand side of
        /// a var statement, so it must already be a JavaScript expression, such as a quoted string.
        /// </summary>
        private readonly UbiOrderedMap.Builder _globalVars;
        /// <summary>
        /// Global events keyed by "eventFor#eventId" when added through the register methods.
        /// RegisterEvent keys by ScriptEvent.Name instead.
        /// </summary>
        private readonly UbiOrderedMap.Builder _globalEvents;
        /// <summary>
        /// Global functions keyed by name, holding both inline functions (Source null) and
        /// functions that come from an external file (Source set).
        /// </summary>
        private readonly UbiOrderedMap.Builder _globalFunctions;
        /// <summary>
        /// Script devices keyed by device name. Render loops walk them in registration order.
        /// </summary>
        private readonly UbiOrderedMap.Builder _devices;
        /// <summary>
        /// External script files keyed by a logical name. The FileEntry values are rendered as
        /// includes before any function includes.
        /// </summary>
        private readonly UbiOrderedMap.Builder _externalSource;
        /// <summary>
        /// Raw script strings keyed by name and rendered last, after events. Null or empty entries
        /// are skipped at render time.
        /// </summary>
        private readonly UbiOrderedMap.Builder _externalRowSource;

        /// <summary>
        /// Created lazily by AddGlobalCode. While it is still null, RenderScripts skips the
        /// global-code step entirely.
        /// </summary>
        private StringBuilder _globalCode;
        /// <summary>
        /// Created lazily by AddInitCode and appended at the very end of the browser-object script,
        /// after every _browser assignment.
        /// </summary>
        private StringBuilder _initCode;

        /// <summary>
        /// URL paths of files already included. No shown member clears it, so a second
        /// RenderScripts call on the same instance does not repeat includes that were already
        /// written.
        /// </summary>
        private readonly UbiHashtable _alreadyInclude;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptManager()
        {
            // Every map below is created over this single domain object, whose key and value
            // domains are both UbiString.DefaultDomain.
            UbiMap.Domain dom = UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true);
            _externalSource = new UbiOrderedMap.Builder(dom);
            _externalRowSource = new UbiOrderedMap.Builder(dom);
            _globalVars = new UbiOrderedMap.Builder(dom);
            _globalFunctions = new UbiOrderedMap.Builder(dom);
            _globalEvents = new UbiOrderedMap.Builder(dom);
            _devices = new UbiOrderedMap.Builder(dom);

            // Register devices!
            RegisterDevice(RenderStrings.IE_BROWSER, RenderStrings.IE_PREFIX, RenderStrings.DETECT_IE);
            // The three devices are registered at construction, so device-function registrations
            // can find them by name. RegisterDevice ignores a name it already holds, which means
            // this order is the order the render loops visit devices.
            RegisterDevice(RenderStrings.NAVIGATOR_BROWSER, RenderStrings.NAVIGATOR_PREFIX, RenderStrings.DETECT_NAV);
            // RegisterExternalDeviceFunction and RegisterDeviceFunction return silently for a
            // device name that is not in _devices, so device functions only attach to names
            // registered here or later through RegisterDevice.
            RegisterDevice(RenderStrings.MOZILLA_BROWSER, RenderStrings.MOZILLA_PREFIX, RenderStrings.DETECT_MOZ);

            // The duplicate-include table is created last. RegisterDevice does not use it.
            _alreadyInclude = new UbiHashtable();
        }
        /// <summary>
        /// IRender script.
        /// </summary>
        public void RenderScripts(RenderingContext ctx)
        {
            StringBuilder buff = new StringBuilder(10000);

            // Without JavaScript support nothing is rendered except the reduced spider output.
            // Includes, variables, functions, events and row scripts are all skipped.
            if (!ctx.HasJSSupport())
            {
                // Spiders get the compatibility file, when it exists, plus the simplified browser
                // object with SimplifyMode forced to true.
                if (ctx.DeviceCapabilities.IsSpider)
                {
                    FileEntry compatibilityFile = ctx.TryGetFileEntry("ECommerce/compatibility.js");
                    if (compatibilityFile != null)
                    {
                        // The include is bracketed by one push and one pop of the ignore index.
                        // The two calls must stay paired around every rendering step placed
                        // between them.
                        ctx.PushIgnoreIndex();
                        _renderIncludeFunction(ctx, compatibilityFile);
                        ctx.PopIgnoreIndex();
                    }

                    // This first calls _renderBrowserHeaderObject, which writes nothing unless
                    // IsAsync is None. In an async context the buffer then holds only the
                    // DefaultUrl, SimplifyMode and _isAjaxMode lines.
                    _renderSimplifyBrowserObject(ctx, buff);

                    RenderScript(ctx, "globalScript", buff.ToString(), null, null);
                }
                // The spider branch and the non-spider branch both end here, before the
                // ignore-index push below, so no pop is needed on this path.
                return;
            }

            // One ignore-index scope wraps the whole JavaScript path. It is popped at the end of
            // this method, after the row scripts.
            ctx.PushIgnoreIndex();

            // In HtmlAsync mode each emitted chunk is wrapped in its own javaScript element,
            // followed by one blank space. Every PushElement is matched by a PopElement after the
            // chunk, so the element stack stays balanced.
            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                // Create the parent element: javaScript
                XmlElement e = ctx.CreateNewElement("javaScript");
                ctx.PushElement(e);
                ctx.CreateNewBlankSpace(1);
            }

            // The header object is written only when IsAsync is None. In the async modes buff
            // stays empty, but RenderScript is still called with that empty string.
            _renderBrowserHeaderObject(ctx, buff);
            RenderScript(ctx, "globalScript", buff.ToString(), null, null);

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                ctx.PopElement();
            }

            //External common functions
            _renderIncludes(ctx);

            // Includes the files backing external global functions, then those backing device
            // functions for the matching engine or engines.
            _renderIncludesFunctions(ctx);

            // A fresh buffer, so the header object rendered above is not written a second time in
            // the main script.
            buff = new StringBuilder(10000);

            // Variables, inline function bodies and the _browser assignments all go into one
            // script, in that order.
            _renderVars(ctx, buff);

            _renderFunctions(ctx, buff);

            // Maps device and global functions onto _browser, sets the browser properties, then
            // appends any init code.
            _renderBrowserObject(ctx, buff);

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                // Create the parent element: javaScript
                XmlElement e = ctx.CreateNewElement("javaScript");
                ctx.PushElement(e);
                ctx.CreateNewBlankSpace(1);
            }

            // The main script is emitted under the same name, "globalScript", that the header
            // script used.
            RenderScript(ctx, "globalScript", buff.ToString(), null, null);

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                ctx.PopElement();
            }

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                // Create the parent element: javaScript
                XmlElement e = ctx.CreateNewElement("javaScript");
                ctx.PushElement(e);
                ctx.CreateNewBlankSpace(1);
            }

            // Global code has its own javaScript wrapper in HtmlAsync mode. The wrapper is still
            // created when there is no global code, in which case it stays empty.
            if (_globalCode != null)
                RenderGlobalCode(ctx, _globalCode.ToString());

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                ctx.PopElement();
            }

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                // Create the parent element: javaScript
                XmlElement e = ctx.CreateNewElement("javaScript");
                ctx.PushElement(e);
                ctx.CreateNewBlankSpace(1);
            }

            // Only events without a Source are written here. Each event goes out through
            // RenderScript.
            _renderEvents(ctx);

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                ctx.PopElement();
            }

            // Row scripts are rendered outside any javaScript wrapper, but still inside the
            // ignore-index scope.
            _renderRowScript(ctx);

            ctx.PopIgnoreIndex();
        }

        /// <summary>
        /// Renders the includes.
        /// </summary>
        /// <param name="ctx">The context.</param>
        private void _renderIncludes(RenderingContext ctx)
        {
            // Walks external scripts in registration order. Null entries are ignored and repeated
            // URL paths are skipped inside _renderIncludeFunction.
            for (int count = 0; count < _externalSource.Count; ++count)
            {
                // Values in _externalSource are always FileEntry objects, because
                // RegisterExternalScript is the only method that adds to this map.
                FileEntry source = (FileEntry)_externalSource[count];
                // Shares the duplicate table with the function includes, so a file registered both
                // as an external script and as a function source is included only once.
                _renderIncludeFunction(ctx, source);
            }
        }

        /// <summary>
        /// Renders the row script.
        /// </summary>
        /// <param name="ctx">The context.</param>
        private void _renderRowScript(RenderingContext ctx)
        {
            // Enumerates the map's values as strings, in insertion order.
            foreach (string rowContent in _externalRowSource)
            {
                // A registered name whose content is null or empty produces no output.
                if (!string.IsNullOrEmpty(rowContent))
                {
                    RenderRowScript(ctx, rowContent);
                }
            }
        }

        /// <summary>
        /// Renders the includes functions.
        /// </summary>
        /// <param name="ctx">The context.</param>
        private void _renderIncludesFunctions(RenderingContext ctx)
        {
            // The detected capabilities decide which devices' function files are included.
            DeviceCaps devicecap = ctx.DeviceCapabilities;

            // Global functions with a null Source fall through the null check in
            // _renderIncludeFunction, so only file-backed functions produce includes.
            for (int count = 0; count < _globalFunctions.Count; ++count)
            {
                ScriptFunction function = (ScriptFunction)_globalFunctions[count];
                // Many functions share one file. For example, the fifteen Dom.js registrations in
                // RegisterScript yield a single include, because the URL path is recorded after
                // the first one.
                _renderIncludeFunction(ctx, function.Source);
            }

            // Device files are included for every device when detection runs on the client, and
            // otherwise only for the device whose name equals ShortEngine.
            for (int m = 0; m < _devices.Count; ++m)
            {
                ScriptDevice device = (ScriptDevice)_devices[m];
                string deviceName = device.DeviceName;

                // With ClientSideDetection false and ShortEngine equal to the Mozilla device name,
                // only that device's function files are included.
                if (devicecap.ClientSideDetection || deviceName == devicecap.ShortEngine)
                {
                    UbiOrderedMap.Builder functions = device.Functions;
                    for (int i2 = 0; i2 < functions.Count; ++i2)
                    {
                        ScriptFunction function = (ScriptFunction)functions[i2];
                        // Functions with a null Source pass through here harmlessly, because
                        // _renderIncludeFunction returns on null.
                        _renderIncludeFunction(ctx, function.Source);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the functions.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void _renderFunctions(RenderingContext ctx, StringBuilder scriptBuffer)
        {
            // Only inline functions are written as bodies. File-backed functions are already
            // supplied by the includes.
            for (int count = 0; count < _globalFunctions.Count; ++count)
            {
                ScriptFunction function = (ScriptFunction)_globalFunctions[count];
                if (function.Source == null)
                {
                    // The two-argument overload names the function by FullName, not by its bare
                    // Name.
                    RenderFunction(ctx, scriptBuffer, function);
                }
            }

            // Unlike the include pass, this loop writes every device's inline functions without
            // checking the detected engine.
            for (int m = 0; m < _devices.Count; ++m)
            {
                ScriptDevice device = (ScriptDevice)_devices[m];
                UbiOrderedMap.Builder functions = device.Functions;
                for (int i = 0; i < functions.Count; ++i)
                {
                    ScriptFunction function = (ScriptFunction)functions[i];
                    if (function.Source == null)
                    {
                        RenderFunction(ctx, scriptBuffer, function);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the events.
        /// </summary>
        /// <param name="ctx">The context.</param>
        private void _renderEvents(RenderingContext ctx)
        {
            // Only inline events (Source null) are rendered. Events registered through
            // RegisterExternalGlobalEvents carry a Source and are skipped here.
            for (int count = 0; count < _globalEvents.Count; ++count)
            {
                ScriptEvent evt = (ScriptEvent)_globalEvents[count];
                // An event added by AddGlobalEventCode or RegisterGlobalEvent always has a null
                // Source, so it is rendered.
                if (evt.Source == null)
                {
                    RenderEvent(ctx, evt);
                }
            }
        }

        /// <summary>
        /// Renders the vars.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void _renderVars(RenderingContext ctx, StringBuilder scriptBuffer)
        {
            for (int count = 0; count < _globalVars.Count; ++count)
            {
                // Keys and values are read at the same index, which keeps each name paired with
                // its value in insertion order.
                string varName = (string)_globalVars.Keys[count];
                string value = (string)_globalVars[count];
                // The value is appended verbatim, so a string literal must arrive already quoted.
                RenderVariable(ctx, scriptBuffer, varName, value);
            }
        }

        /// <summary>
        /// Renders the include function.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <param name="source">The source.</param>
        private void _renderIncludeFunction(RenderingContext ctx, FileEntry source)
        {
            // A missing file entry, for example a failed TryGetFileEntry upstream, is ignored
            // silently.
            if (source == null)
                return;

            // Duplication protection
            if (_alreadyInclude[source.GetUrlPath(ctx)] != null)
                return;

            // The path is recorded before rendering, so even if the hook writes nothing, the same
            // path is never rendered again by this instance.
            _alreadyInclude[source.GetUrlPath(ctx)] = UbiBoolean.True;

            // Each include gets its own javaScript element in HtmlAsync mode, and the element is
            // popped right after the include.
            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                // Create the parent element: javaScript
                XmlElement e = ctx.CreateNewElement("javaScript");
                ctx.PushElement(e);
                ctx.CreateNewBlankSpace(1);
            }

            // The include hook receives an empty name. Only the FileEntry identifies the script.
            RenderIncludeScript(ctx, "", source);

            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
            {
                ctx.PopElement();
            }
        }

        /// <summary>
        /// Renders the browser header object.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void _renderBrowserHeaderObject(RenderingContext ctx, StringBuilder scriptBuffer)
        {
            // In any async mode this writes nothing, so the browser variable declared below is
            // emitted only for full, non-async page renders.
            if (ctx.IsAsync != RenderingContext.AsyncMode.None)
                return;

            // Declares the browser variable using the NEW_BROWSER expression. All later
            // "_browser." lines assign properties on this object.
            RenderVariable(ctx, scriptBuffer, RenderStrings.BROWSERVAR, RenderStrings.NEW_BROWSER);

            // Design mode is a server-side state baked into the script as a literal true or false.
            if (ctx.IsDesignMode())
                RenderCode(ctx, scriptBuffer, "_browser.IsDesignMode" + "\t\t" + "= true;" + RenderStrings.CRLF);
            else
                RenderCode(ctx, scriptBuffer, "_browser.IsDesignMode" + "\t\t" + "= false;" + RenderStrings.CRLF);

            // The function header and end are written with nothing between them, which produces an
            // empty function named by RenderStrings.BROWSER with no parameters.
            RenderFunctionHeader(ctx, scriptBuffer, RenderStrings.BROWSER, "");
            RenderFunctionEnd(ctx, scriptBuffer);
        }

        /// <summary>
        /// Script.
        /// </summary>
        /// <param name="ctx">Render context.</param>
        /// <param name="scriptBuffer">buffer to change.</param>
        public void _renderSimplifyBrowserObject(RenderingContext ctx, StringBuilder scriptBuffer)
        {
            // Reuses the header object. In async contexts this adds nothing, and only the three
            // property lines below are written.
            _renderBrowserHeaderObject(ctx, scriptBuffer);

            String defaultUrl = "";
            // Defaults to false, so any connector other than ValdazaHttpConnector builds the full
            // default URL.
            bool domainRedirect = false;
            // DomainRedirect is read only from an `ValdazaHttpConnector`. Any other connector leaves
            // it false, so the full default URL is built.
            if (ctx.ValdazaConnector is ValdazaHttpConnector)
            {
                domainRedirect = ((ValdazaHttpConnector)ctx.ValdazaConnector).DomainRedirect;
            }
            if (!domainRedirect)
            {
                // Takes the path registered as "main" and makes sure it ends in a slash. A path
                // "/app" and site "shop" give "/app/shop", and "/app/" gives the same result. When
                // DomainRedirect is true the URL stays empty and is written as ''.
                defaultUrl = ctx.FileManager.GetRegisterUrlPath("main");
                if (!defaultUrl.EndsWith("/"))
                {
                    defaultUrl += "/";
                }
                defaultUrl += ctx.Site.SiteName;
            }


            // The tab characters only align the generated script. DefaultUrl is placed between
            // single quotes.
            RenderCode(ctx, scriptBuffer, "_browser." + "DefaultUrl" + "\t\t" + "= '" + defaultUrl + "';" + RenderStrings.CRLF);
            // The simplified object always reports SimplifyMode true and Ajax mode false, whatever
            // the session state.
            RenderCode(ctx, scriptBuffer, "_browser." + "SimplifyMode" + "\t" + "= true;" + RenderStrings.CRLF);
            RenderCode(ctx, scriptBuffer, "_browser." + "_isAjaxMode" + "\t" + "= false;" + RenderStrings.CRLF);
        }
        /// <summary>
        /// Render the browser object.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void _renderBrowserObject(RenderingContext ctx, StringBuilder scriptBuffer)
        {
            // Device capabilities choose between detection at run time in the browser and a
            // server-side match on the engine name.
            DeviceCaps devicecap = ctx.DeviceCapabilities;

            for (int m = 0; m < _devices.Count; ++m)
            {
                ScriptDevice device = (ScriptDevice)_devices[m];

                string deviceDetection = device.DeviceDetection;
                string functionPrefix = device.FunctionPrefix;
                string deviceName = device.DeviceName;

                // A device contributes assignments only when detection happens on the client or
                // its name equals ShortEngine. The same rule is used for device includes.
                if (devicecap.ClientSideDetection || deviceName == devicecap.ShortEngine)
                {
                    // With client-side detection, each device's assignments sit inside an if on
                    // its detection expression, so the browser picks the matching set at run time.
                    // Without it, the single matched device's assignments are written
                    // unconditionally.
                    if (devicecap.ClientSideDetection)
                        RenderCode(ctx, scriptBuffer, "if (" + deviceDetection + ")" + " {" + RenderStrings.CRLF);

                    UbiOrderedMap.Builder functions = device.Functions;
                    for (int i = 0; i < functions.Count; ++i)
                    {
                        string name = ((ScriptFunction)functions[i]).Name;
                        // Joins "_browser.", the name, the OP_EQUAL token, the device prefix plus
                        // the name, and the semicolon token. For a prefix "P_" and the function
                        // getElement, the right-hand side is P_getElement.
                        RenderCode(ctx, scriptBuffer, "_browser." + name + " " + RenderStrings.OP_EQUAL + " " + functionPrefix + name + RenderStrings.SEMICOLON + RenderStrings.CRLF);
                    }

                    if (devicecap.ClientSideDetection)
                        RenderCode(ctx, scriptBuffer, "}" + RenderStrings.CRLF);
                }
            }

            // Every global function, inline or file-backed, is exposed as a _browser property.
            // This is how generated code such as "_browser.submitSource" or
            // "_browser.<form>_form_onvalidate" reaches it.
            for (int count = 0; count < _globalFunctions.Count; ++count)
            {
                string name = ((ScriptFunction)_globalFunctions[count]).Name;
                // The right-hand side is RenderStrings.BROWSER, an underscore, and the function
                // name.
                RenderCode(ctx, scriptBuffer, "_browser." + name + " " + RenderStrings.OP_EQUAL + " " + RenderStrings.BROWSER + "_" + name + RenderStrings.SEMICOLON + RenderStrings.CRLF);
            }


            // Same default-URL rule as the simplified object: it stays empty when the HTTP
            // connector reports DomainRedirect, and otherwise it is main path, slash, site name.
            String defaultUrl = "";
            bool domainRedirect = false;
            if (ctx.ValdazaConnector is ValdazaHttpConnector)
            {
                domainRedirect = ((ValdazaHttpConnector)ctx.ValdazaConnector).DomainRedirect;
            }
            if (!domainRedirect)
            {
                defaultUrl = ctx.FileManager.GetRegisterUrlPath("main");
                if (!defaultUrl.EndsWith("/"))
                {
                    defaultUrl += "/";
                }
                defaultUrl += ctx.Site.SiteName;
            }

            RenderCode(ctx, scriptBuffer, "_browser." + "DefaultUrl" + "\t\t" + "= '" + defaultUrl + "';" + RenderStrings.CRLF);
            // The session state's text is lowercased, which turns a boolean's True or False into a
            // JavaScript literal.
            RenderCode(ctx, scriptBuffer, "_browser." + "SimplifyMode" + "\t" + "= " + ((ctx.Session.SimplifyUrlState)).ToString().ToLower() + ";" + RenderStrings.CRLF);
            // These three properties start out null in the generated script.
            RenderCode(ctx, scriptBuffer, "_browser." + "_text" + "\t\t" + "= null;" + RenderStrings.CRLF);
            RenderCode(ctx, scriptBuffer, "_browser." + "_days" + "\t\t" + "= null;" + RenderStrings.CRLF);
            RenderCode(ctx, scriptBuffer, "_browser._leapDays" + " " + "= null;" + RenderStrings.CRLF);
            // JsQuote wraps the localized validation error text as a JavaScript string literal.
            RenderCode(ctx, scriptBuffer, "_browser._validError" + " " + "= " + UbiString.JsQuote(RenderLocalizedStringsBase.ERROR_VALID, false) + ";" + RenderStrings.CRLF);
            // Both separators come from UbiCoreStringsPublic and are written between single
            // quotes.
            RenderCode(ctx, scriptBuffer, "_browser." + "DEC_SEP" + " " + "= '" + UbiCoreStringsPublic.DecimalSeparator + "';" + RenderStrings.CRLF);
            RenderCode(ctx, scriptBuffer, "_browser." + "THO_SEP" + " " + "= '" + UbiCoreStringsPublic.ThousandsSeparator + "';" + RenderStrings.CRLF);
            // Language and country are joined with an underscore. For example, "en" and "US" give
            // "en_US".
            RenderCode(ctx, scriptBuffer, "_browser." + "CurrentServerLang" + " " + "= '" + ctx.Session.Language + "_" + ctx.Session.LanguageCountry + "';" + RenderStrings.CRLF);

            // Ajax mode needs both the HtmlAsync render mode and the context's AjaxSupport. Any
            // other combination writes false.
            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync && ctx.AjaxSupport)
            {
                RenderCode(ctx, scriptBuffer, "_browser." + "_isAjaxMode" + "\t\t" + "= true;" + RenderStrings.CRLF);
            }
            else
            {
                RenderCode(ctx, scriptBuffer, "_browser." + "_isAjaxMode" + "\t\t" + "= false;" + RenderStrings.CRLF);
            }

            // Init code comes last, so it can use every _browser property assigned above.
            if (_initCode != null)
                scriptBuffer.Append(_initCode);
        }
        /// <summary>
        /// IRender include script.
        /// </summary>
        protected virtual void RenderIncludeScript(RenderingContext ctx, string name, FileEntry source)
        {
        }
        /// <summary>
        /// IRender global code.
        /// </summary>
        protected virtual void RenderGlobalCode(RenderingContext ctx, string code)
        {
        }

        /// <summary>
        /// IRender script.
        /// </summary>
        protected virtual void RenderScript(RenderingContext ctx, string name, string content, string forEvent, string evt)
        {
        }

        /// <summary>
        /// IRender script.
        /// </summary>
        protected virtual void RenderRowScript(RenderingContext ctx, string rowContent)
        {
        }

        /// <summary>
        /// IRender variable.
        /// </summary>
        protected virtual void RenderVariable(RenderingContext ctx, StringBuilder buff, string varName, string value)
        {
            // Writes "VAR name OP_EQUAL value SEMICOLON" with single spaces between the parts,
            // then CRLF. The context argument is not used.
            buff.Append(RenderStrings.VAR);
            buff.Append(" ");
            buff.Append(varName);
            buff.Append(" ");
            buff.Append(RenderStrings.OP_EQUAL);
            buff.Append(" ");
            buff.Append(value);
            buff.Append(" ");
            buff.Append(RenderStrings.SEMICOLON);
            buff.Append(RenderStrings.CRLF);
        }

        /// <summary>
        /// IRender function header.
        /// </summary>
        protected void RenderFunctionHeader(RenderingContext ctx, StringBuilder buff, string functionName, string param)
        {
            // Writes the FUNCTION keyword, the name and the opening bracket. The parameter list
            // that follows may be null, which leaves the brackets empty.
            buff.Append(RenderStrings.FUNCTION);
            buff.Append(" ");
            buff.Append(functionName);
            buff.Append(RenderStrings.OPEN_BRACKET);

            // An empty string and null both give an empty parameter list.
            if (param != null)
                buff.Append(param);

            buff.Append(RenderStrings.CLOSED_BRACKET);
            buff.Append(RenderStrings.CRLF);
            // The opening brace goes on its own line after the signature. RenderFunctionEnd writes
            // the matching closing brace.
            buff.Append(RenderStrings.OPEN_BRACE);
            buff.Append(RenderStrings.CRLF);
        }
        /// <summary>
        /// IRender code.
        /// </summary>
        protected void RenderCode(RenderingContext ctx, StringBuilder buff, string code)
        {
            // Appends the code verbatim, adding no separator or newline, so callers include their
            // own CRLF.
            buff.Append(code);
        }

        /// <summary>
        /// IRender function end.
        /// </summary>
        protected void RenderFunctionEnd(RenderingContext ctx, StringBuilder buff)
        {
            // The closing brace is followed by CRLF twice, which leaves a blank line between
            // consecutive functions.
            buff.Append(RenderStrings.CLOSED_BRACE);
            buff.Append(RenderStrings.CRLF);
            buff.Append(RenderStrings.CRLF);
        }

        /// <summary>
        /// IRender function.
        /// </summary>
        protected void RenderFunction(RenderingContext ctx, StringBuilder buff, ScriptFunction function)
        {
            // Defaults to naming the function by FullName.
            RenderFunction(ctx, buff, function, false);
        }
        /// <summary>
        /// IRender function.
        /// </summary>
        protected void RenderFunction(RenderingContext ctx, StringBuilder buff, ScriptFunction function, bool ignoreBrowserObject)
        {
            // Parameters are passed through unchanged. Null is allowed and gives empty brackets.
            string functionName = null;
            string param = function.Parameters;

            // With ignoreBrowserObject true the bare Name is used, and otherwise FullName.
            if (ignoreBrowserObject)
            {
                functionName = function.Name;
            }
            else
            {
                functionName = function.FullName;
            }

            RenderFunctionHeader(ctx, buff, functionName, param);
            // StringBuilder.Append ignores a null string, so a function with no contents renders
            // as an empty body.
            RenderCode(ctx, buff, function.Contents);
            RenderFunctionEnd(ctx, buff);
        }

        /// <summary>
        /// IRender event.
        /// </summary>
        protected void RenderEvent(RenderingContext ctx, ScriptEvent evt)
        {
            // Reads the target object, event id, body and name that drive the generated handler.
            string eventFor = evt.For;
            string eventId = evt.Event;
            string evtContent = evt.Contents;
            string evtName = evt.Name;
            // Each event gets its own buffer, because each event is rendered as a separate script.
            StringBuilder evtBuff = new StringBuilder(10000);

            // The event name may contain "#", which cannot appear in a JavaScript identifier. For
            // example, "form1#onsubmit" becomes the function name "form1_onsubmit".
            String evtFuncName = evtName.Replace('#', '_');

            // Every generated handler takes a single parameter named event.
            RenderFunctionHeader(ctx, evtBuff, evtFuncName, "event");
            RenderCode(ctx, evtBuff, evtContent);
            RenderFunctionEnd(ctx, evtBuff);

            // On Mozilla engines the handler is attached with addEvent inside the same script, and
            // no separate binding script is emitted.
            if (ctx.DeviceCapabilities.IsMozillaEngine)
            {
                // A leading "on" is removed with UbiString.SubString from index 2. For example,
                // "onclick" becomes "click". An id without that prefix is used as is.
                if (eventId.StartsWith("on"))
                    eventId = UbiString.SubString(eventId, 2);

                evtBuff.Append("addEvent(\"");
                evtBuff.Append(eventId);
                evtBuff.Append("\", ");
                // eventFor is inserted without quotes, so it is treated as a JavaScript expression
                // naming the target.
                evtBuff.Append(eventFor);
                evtBuff.Append(", " + evtFuncName + ");");

                RenderScript(ctx, evtName, evtBuff.ToString(), null, null);
            }
            else
            {
                // Other engines get two scripts: the handler function, and a binding script that
                // passes eventFor and eventId to the hook. The binding script's body is "return
                // <function>(event);".
                RenderScript(ctx, evtName, evtBuff.ToString(), null, null);
                RenderScript(ctx, evtName, "return " + evtFuncName + "(event);", eventFor, eventId);
            }
        }

        /// <summary>
        /// Register the script
        /// </summary>
        /// <param name="ctx">The context.</param>
        public virtual void RegisterScript(RenderingContext ctx)
        {
            // Without JavaScript support nothing is registered, which matches RenderScripts
            // writing nothing in that case.
            if (!ctx.HasJSSupport())
            {
                return;
            }

            // Common.js is looked up before the async check, but in any async mode the method
            // returns without using it.
            FileEntry source = ctx.TryGetFileEntry("Valdaza/Common.js");
            // Only full, non-async renders register the library files and the Ajax-dependent
            // scripts below.
            if (ctx.IsAsync != RenderingContext.AsyncMode.None)
            {
                return;
            }

            // Common
            if (source != null)
            {
                // Each name is kept only if no global function with that name already exists. An
                // inline function registered earlier under the same name stays inline.
                RegisterExternalGlobalFunction("displayMessage", source);
                RegisterExternalGlobalFunction("preGetLanguageText", source);
                RegisterExternalGlobalFunction("getLanguageText", source);                
            }
            
            //Form
            source = ctx.TryGetFileEntry("Valdaza/Form.js");
            if (source != null)
            {
                // These Form.js functions become global functions and are exposed on _browser. The
                // generated submit and validate code depends on them.
                RegisterExternalGlobalFunction("submitSource", source);
                RegisterExternalGlobalFunction("precheck", source);
                RegisterExternalGlobalFunction("checkNumericInput", source);
                RegisterExternalGlobalFunction("get_FieldValue", source);
                RegisterExternalGlobalFunction("set_FieldValue", source);
                RegisterExternalGlobalFunction("validate", source);
                RegisterExternalGlobalFunction("getDateFormat", source);
                RegisterExternalGlobalFunction("isValidDate", source);
                RegisterExternalGlobalFunction("parseDate", source);
            }

            //Dom :: Internet Explorer
            source = ctx.TryGetFileEntry("Valdaza/Dom.js");
            if (source != null)
            {
                // These are registered for the device named "IE". At render time they are used
                // only when that device matches ShortEngine or detection runs on the client.
                RegisterExternalDeviceFunction("resetElement", source, "IE");
                RegisterExternalDeviceFunction("showInlineError", source, "IE");
                RegisterExternalDeviceFunction("showMessageError", source, "IE");
                RegisterExternalDeviceFunction("getElement", source, "IE");
                RegisterExternalDeviceFunction("focusElement", source, "IE");
                RegisterExternalDeviceFunction("getElements", source, "IE");
                RegisterExternalDeviceFunction("getFormElement", source, "IE");
                RegisterExternalDeviceFunction("getLanguage", source, "IE");
                RegisterExternalDeviceFunction("showElement", source, "IE");
                RegisterExternalDeviceFunction("onSetActiveCheck", source, "IE");
                RegisterExternalDeviceFunction("resetForms", source, "IE");
                RegisterExternalDeviceFunction("setAbsElementPos", source, "IE");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "IE");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "IE");
                RegisterExternalDeviceFunction("valdazaCheck", source, "IE");
            }
            
            //Dom :: Mozilla
            source = ctx.TryGetFileEntry("Valdaza/Dom_Mozilla.js");
            if (source != null)
            {
                RegisterExternalDeviceFunction("resetElement", source, "MOZ");
                RegisterExternalDeviceFunction("showInlineError", source, "MOZ");
                RegisterExternalDeviceFunction("showMessageError", source, "MOZ");
                RegisterExternalDeviceFunction("getElement", source, "MOZ");
                RegisterExternalDeviceFunction("focusElement", source, "MOZ");
                RegisterExternalDeviceFunction("getElements", source, "MOZ");
                RegisterExternalDeviceFunction("getFormElement", source, "MOZ");
                RegisterExternalDeviceFunction("getLanguage", source, "MOZ");
                RegisterExternalDeviceFunction("showElement", source, "MOZ");
                RegisterExternalDeviceFunction("onSetActiveCheck", source, "MOZ");
                RegisterExternalDeviceFunction("resetForms", source, "MOZ");
                RegisterExternalDeviceFunction("setAbsElementPos", source, "MOZ");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "MOZ");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "MOZ");
                RegisterExternalDeviceFunction("valdazaCheck", source, "MOZ");
            }

            // Dom :: Netscape
            source = ctx.TryGetFileEntry("Valdaza/Dom_NS.js");
            if (source != null)
            {
                RegisterExternalDeviceFunction("resetElement", source, "NAV");
                RegisterExternalDeviceFunction("showInlineError", source, "NAV");
                RegisterExternalDeviceFunction("showMessageError", source, "NAV");
                RegisterExternalDeviceFunction("getElement", source, "NAV");
                RegisterExternalDeviceFunction("focusElement", source, "NAV");
                RegisterExternalDeviceFunction("getElements", source, "NAV");
                RegisterExternalDeviceFunction("getFormElement", source, "NAV");
                RegisterExternalDeviceFunction("getLanguage", source, "NAV");
                RegisterExternalDeviceFunction("showElement", source, "NAV");
                RegisterExternalDeviceFunction("onSetActiveCheck", source, "NAV");
                RegisterExternalDeviceFunction("resetForms", source, "NAV");
                RegisterExternalDeviceFunction("setAbsElementPos", source, "NAV");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "NAV");
                RegisterExternalDeviceFunction("setElementWidthHeight", source, "NAV");
                RegisterExternalDeviceFunction("valdazaCheck", source, "NAV");
            }

            // These plain external scripts are rendered as includes ahead of the function
            // includes.
            source = ctx.TryGetFileEntry("ECommerce/compatibility.js");
            if (source != null)
            {
                RegisterExternalScript("ECommerceCompatibility", source);
            }

            source = ctx.TryGetFileEntry("Utils/popup.js");
            if (source != null)
            {
                RegisterExternalScript("Utils", source);
            }

            source = ctx.TryGetFileEntry("Utils/multiviewcomponent.js");
            if (source != null)
            {
                RegisterExternalScript("MultiviewComponent", source);
            }

            // The calendar, menu and tree view scripts depend on the session's AjaxSupport, not on
            // the context's.
            if (ctx.Session.AjaxSupport)
            {
                AddCalendarScript(ctx);
                AddMenuScript(ctx);
                AddTreeViewScript(ctx);
            }
        }
        /// <summary>
        /// Adds the calendar script.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public void AddCalendarScript(RenderingContext ctx)
        {
            // In HtmlAsync mode the calendar is skipped when the context already marks it as
            // inserted. In other modes it is always registered.
            if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync && ctx.GetScriptInserted("calendar"))
                return;

            // GetFileEntry is used here rather than TryGetFileEntry. A null result still passes
            // through to the marker below.
            FileEntry source = ctx.GetFileEntry("Utils/calendar.js");
            if (source != null)
            {
                RegisterExternalScript("calendar", source);
            }

            // The context is marked even when the file was missing, so later HtmlAsync calls still
            // skip the calendar.
            ctx.SetScriptInserted("calendar");
        }
        /// <summary>
        /// Adds the menu script.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public void AddMenuScript(RenderingContext ctx)
        {
            // Unlike the calendar check, this skips in any async mode once the menu has been
            // marked as inserted.
            if (ctx.IsAsync != RenderingContext.AsyncMode.None && ctx.GetScriptInserted("menu"))
                return;

            FileEntry source = ctx.GetFileEntry("Menu/menu.js");
            if (source != null)
            {
                RegisterExternalScript("menu", source);
            }

            // Marks the menu whether or not the file was found.
            ctx.SetScriptInserted("menu");
        }

        /// <summary>
        /// Adds the TreeView script.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public void AddTreeViewScript(RenderingContext ctx)
        {
            // Same rule as the menu: the tree view is skipped in any async mode once it has been
            // marked.
            if (ctx.IsAsync != RenderingContext.AsyncMode.None && ctx.GetScriptInserted("treeview"))
                return;

            FileEntry source = ctx.GetFileEntry("Menu/treeview.js");
            if (source != null)
            {
                RegisterExternalScript("treeview", source);
            }

            // Marks the tree view whether or not the file was found.
            ctx.SetScriptInserted("treeview");
        }

        #region Device
        /// <summary>
        /// Register the device.
        /// </summary>
        public void RegisterDevice(string deviceName, string devicePrefix, string deviceDetect)
        {
            // First registration wins. A second call with an existing name changes neither its
            // prefix nor its detection expression.
            if (_devices.Lookup(deviceName) == null)
            {
                // The device keeps a reference to this manager and is created with its last flag
                // set to false.
                ScriptDevice device = new ScriptDevice(this, deviceName, devicePrefix, deviceDetect, false);
                _devices.Add(deviceName, device);
            }
        }
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        public ScriptDevice GetDevice(string deviceName)
        {
            // Returns null for an unknown name. The device registration methods rely on that null
            // to do nothing.
            return (ScriptDevice)_devices.Lookup(deviceName);
        }
        #endregion

        #region External Script
        /// <summary>
        /// Registers the external script.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">File entry of the source file</param>
        public void RegisterExternalScript(string name, FileEntry source)
        {
            // First registration wins, so a later call under the same name does not replace the
            // file.
            if (_externalSource.Lookup(name) == null)
            {
                _externalSource.Add(name, source);
            }
        }
        #endregion
        #region External Row Script
        /// <summary>
        /// Registers the external further.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="rowSource">The source.</param>
        public void RegisterRowTopScript(string name, string rowSource)
        {
            // First registration wins for row scripts too, and the content is kept exactly as
            // given.
            if (_externalRowSource.Lookup(name) == null)
            {
                _externalRowSource.Add(name, rowSource);
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Gets the function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ScriptFunction GetFunction(string name)
        {
            // Searches only global functions. Device functions are looked up through
            // ScriptDevice.GetFunction.
            return (ScriptFunction)_globalFunctions.Lookup(name);
        }
        #endregion

        #region Event
        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <param name="eventFor">The event for.</param>
        /// <param name="eventId">The event id.</param>
        /// <returns></returns>
        public ScriptEvent GetEvent(string eventFor, string eventId)
        {
            // Builds the same "eventFor#eventId" key that RegisterExternalGlobalEvents and
            // RegisterGlobalEvent use. For example, "btn" and "onclick" give "btn#onclick".
            return (ScriptEvent)_globalEvents.Lookup(eventFor + "#" + eventId);
        }
        #endregion
        #region External Global Function
        /// <summary>
        /// Registers the external global function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">File entry of the source file</param>
        public void RegisterExternalGlobalFunction(string name, FileEntry source)
        {
            // If the name already exists, for example as an inline function, the existing entry is
            // kept and its Source is left unchanged.
            ScriptFunction function = GetFunction(name);
            if (function == null)
            {
                function = new ScriptFunction(name);
                // A non-null Source means the function is included from a file rather than written
                // out as a body.
                function.Source = source;
                _globalFunctions.Add(name, function);
            }
        }
        #endregion
        #region External Global Event
        /// <summary>
        /// Registers the external global events.
        /// </summary>
        /// <param name="eventFor">The event for.</param>
        /// <param name="eventId">The event id.</param>
        /// <param name="source">The source.</param>
        public void RegisterExternalGlobalEvents(string eventFor, string eventId, FileEntry source)
        {
            // First registration wins. An existing event, inline or external, is left unchanged.
            ScriptEvent evt = GetEvent(eventFor, eventId);
            if (evt == null)
            {
                evt = new ScriptEvent(eventFor, eventId);
                // Events with a Source are skipped by _renderEvents.
                evt.Source = source;
                _globalEvents.Add(eventFor + "#" + eventId, evt);
            }
        }
        #endregion
        #region Register Function
        /// <summary>
        /// Registers the function.
        /// </summary>
        /// <param name="function">The function.</param>
        public void RegisterFunction(ScriptFunction function)
        {
            if (function != null)
            {
                // Unlike the other function registrations, this adds without checking the name
                // first. What happens with a duplicate name is decided by
                // UbiOrderedMap.Builder.Add.
                _globalFunctions.Add(function.Name, function);
            }
        }
        #endregion
        #region Register Event
        /// <summary>
        /// Registers the event.
        /// </summary>
        /// <param name="evt">The evt.</param>
        public void RegisterEvent(ScriptEvent evt)
        {
            if (evt != null)
            {
                // Keyed by evt.Name. GetEvent finds the event only when that name has the form
                // "eventFor#eventId".
                _globalEvents.Add(evt.Name, evt);
            }
        }
        #endregion

        #region External Device Function
        /// <summary>
        /// Registers the external device function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">File entry of the source file</param>        
        /// <param name="deviceName">The device name.</param>
        public void RegisterExternalDeviceFunction(string name, FileEntry source, string deviceName)
        {
            // An unregistered device name makes the call return without effect.
            ScriptDevice device = GetDevice(deviceName);
            if (device == null)
            {
                return;
            }

            // The source is set on whatever AddFunction returns for this name.
            ScriptFunction function = device.AddFunction(name);
            function.Source = source;
        }
        #endregion

        #region Register Global Function
        /// <summary>
        /// Registers the global function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="code">The code.</param>
        public void RegisterGlobalFunction(string name, string code)
        {
            // Registers with no parameter list, so the function renders with empty brackets.
            RegisterGlobalFunction(name, null, code);
        }

        /// <summary>
        /// Registers the global variable.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void RegisterGlobalVariable(string name, string value)
        {
            // Adds without a name check. The value is written verbatim as a JavaScript expression
            // when variables are rendered.
            _globalVars.Add(name, value);
        }

        /// <summary>
        /// Registers the global function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="code">The code.</param>
        public void RegisterGlobalFunction(string name, string parameters, string code)
        {
            // First registration wins, and a later call with the same name discards its code. For
            // example, calling AddSubmitFunction twice for one form keeps only the first body.
            ScriptFunction function = GetFunction(name);
            if (function == null)
            {
                function = new ScriptFunction(name);
                // Parameters and code are applied only when the function is created here.
                if (parameters != null)
                {
                    function.Parameters = parameters;
                }
                if (code != null)
                {
                    function.AppendContents(code);
                }
                _globalFunctions.Add(name, function);
            }
        }
        #endregion
        #region Register Global Events
        /// <summary>
        /// Adds the global event code.
        /// </summary>
        /// <param name="eventFor">The event for.</param>
        /// <param name="eventId">The event id.</param>
        /// <param name="code">The code.</param>
        public void AddGlobalEventCode(string eventFor, string eventId, string code)
        {
            // Code for an existing event is appended to its body, so several callers can
            // contribute to one handler.
            ScriptEvent evt = GetEvent(eventFor, eventId);
            if (evt != null)
            {
                evt.AppendContents(code);
            }
            else
            {
                // A missing event is created with no parameters and this code as its first
                // contents.
                RegisterGlobalEvent(eventFor, eventId, null, code);
            }
        }
        /// <summary>
        /// Registers the global event.
        /// </summary>
        /// <param name="eventFor">The event for.</param>
        /// <param name="eventId">The event id.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="code">The code.</param>
        public void RegisterGlobalEvent(string eventFor, string eventId, string parameters, string code)
        {
            // Looks up by "eventFor#eventId", so the event created below is stored under the same
            // key.
            ScriptEvent evt = GetEvent(eventFor, eventId);
            if (evt == null)
            {
                evt = new ScriptEvent(eventFor, eventId);
                // Parameters are applied only when the event is first created.
                if (parameters != null)
                {
                    evt.Parameters = parameters;
                }
                _globalEvents.Add(evt.Name, evt);
            }

            // Unlike global functions, code is appended to existing events too. Two calls with
            // "a();" and "b();" leave a body of "a();b();".
            if (code != null)
            {
                evt.AppendContents(code);
            }
        }
        #endregion
        #region Register Device Functions
        /// <summary>
        /// Registers the device function.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="code">The code.</param>
        /// <param name="deviceName">The device name.</param>
        public void RegisterDeviceFunction(string name, string parameters, string code, string deviceName)
        {
            // An unknown device name makes the call return without effect.
            ScriptDevice device = GetDevice(deviceName);
            if (device == null)
            {
                return;
            }

            // First registration wins within a device, so later parameters and code for the same
            // name are ignored.
            ScriptFunction function = device.GetFunction(name);
            if (function == null)
            {
                function = device.AddFunction(name);
                if (parameters != null)
                {
                    function.Parameters = parameters;
                }
                if (code != null)
                {
                    function.AppendContents(code);
                }
            }
        }
        #endregion

        #region Script Code
        /// <summary>
        /// Adds the global code.
        /// </summary>
        /// <param name="code">The code.</param>
        public void AddGlobalCode(string code)
        {
            // Created on first use. Code from successive calls is concatenated with no separator.
            if (_globalCode == null)
                _globalCode = new StringBuilder();

            _globalCode.Append(code);
        }
        /// <summary>
        /// Adds the init code.
        /// </summary>
        /// <param name="code">The code.</param>
        public void AddInitCode(string code)
        {
            // Same lazy pattern as global code. The text is appended after every _browser
            // assignment in the main script.
            if (_initCode == null)
                _initCode = new StringBuilder();

            _initCode.Append(code);
        }

        #endregion

        #region Functions
        /// <summary>
        /// Name for "onsubmit" local script function name.
        /// </summary>
        public static readonly string ONSUBMIT = "_form_onsubmit";
        /// <summary>
        /// Name for "presubmit" local script function name.
        /// </summary>
        public static readonly string PRESUBMIT = "_form_presubmit";

        /// <summary>
        /// Emits one precheck call with four arguments. The first three pass through JsQuote and
        /// the last is a bare true or false literal that also closes the parenthesis.
        /// </summary>
        private void _addPrecheck(StringBuilder builder, string name, string formName, string stype, bool isUpper)
        {
            builder.Append("_browser.precheck(");
            _addFunctionParameter(builder, UbiString.JsQuote(name, false));
            // Passing false explicitly behaves the same as the two-argument overload: the argument
            // is followed by a comma and a space.
            _addFunctionParameter(builder, UbiString.JsQuote(formName, false), false);
            _addFunctionParameter(builder, UbiString.JsQuote(stype, false));
            _addFunctionParameter(builder, isUpper ? "true" : "false", true);
            // The call is ended with a semicolon. The caller adds the line break.
            builder.Append(";");
        }
        /// <summary>
        /// Add the javascript "onsubmit" function.
        /// </summary>
        /// <param name="htmlAction">Html ??? action</param>
        /// <param name="formName">Forms name</param>
        /// <param name="pageName">page name</param>
        /// <param name="submitElements">Submit elements</param>
        /// <param name="validateConstraints">Validate constraints</param>
        public void AddSubmitFunction(RenderingContext ctx, string htmlAction, string formName, string pageName, UbiOrderedMap.Builder submitElements, UbiHashtable bindingTranslation, UbiValidateConstraints validateConstraints, ValdazaValidateModeEnum? validateMode)
        {
            // Builds the body of "<formName>_form_onsubmit", which takes seven parameters named
            // contextKey, action_source, action_mode, action_script, isAsync, isAjax and
            // needSecurityContext.
            StringBuilder builder = new StringBuilder(500);

            // When the form element is not found, the generated handler returns true before doing
            // anything else.
            builder.Append("if (_browser.getElement('" + formName + "')==null)" + RenderStrings.CRLF);
            builder.Append("   return true;" + RenderStrings.CRLF);

            // Records which control triggered the submit, through the Form.js function exposed on
            // _browser.
            builder.Append("_browser.submitSource(action_source, '" + formName + "');");

            //Security context
            if (ctx.Form == null || !ctx.Form.GetNoValdazaField())
            {
                builder.Append("document.");
                builder.Append(formName);
                // Writes the handler's contextKey argument into the form's hidden
                // __valdaza_contextKey field.
                builder.Append(".__valdaza_contextKey.value = contextKey;");
                builder.Append(RenderStrings.CRLF);

                builder.Append("document.");
                builder.Append(formName);
                builder.Append(".__valdaza_script.value = action_script;");
                builder.Append(RenderStrings.CRLF);

                // Validation code is generated only when at least one constraint exists. The
                // validate function is registered as a global function, so it reaches the page as
                // a _browser property.
                if (validateConstraints != null && validateConstraints.ValidationCount > 0)
                {
                    String validateMethodName = formName + "_form_onvalidate";
                    // The validate function's name is "<formName>_form_onvalidate". It must match
                    // the name called below.
                    AddValidateFunction(ctx, validateMethodName, formName, submitElements, bindingTranslation, validateConstraints, validateMode);

                    // Validation runs only for the action modes default, skipsequencecheck and
                    // validate, compared case-insensitively in the generated script.
                    builder.Append("if (action_mode.toLowerCase() == 'default' ||\t");
                    builder.Append(RenderStrings.CRLF);
                    builder.Append("    action_mode.toLowerCase() == 'skipsequencecheck' ||\t");
                    builder.Append(RenderStrings.CRLF);
                    builder.Append("    action_mode.toLowerCase() == 'validate')\t");
                    builder.Append(RenderStrings.CRLF);

                    // Navigator engines get no call to the validate function.
                    if (!ctx.DeviceCapabilities.IsNavigatorEngine)
                    {
                        builder.Append("if (!_browser.");
                        builder.Append(validateMethodName);
                        builder.Append("())\t\t");
                        builder.Append(RenderStrings.CRLF);
                        builder.Append("   return false;\t\t\t\t\t\t\t\t\t\t\t\t");
                    }
                    builder.Append(RenderStrings.CRLF);
                    builder.Append(RenderStrings.CRLF);
                }
            }

            // For async or Ajax submits, the form's named fields are concatenated into postVar as
            // name=value pairs, each followed by "&". Fields a=1 and b=2 give "a=1&b=2&".
            builder.Append("if (isAsync || isAjax)" + RenderStrings.CRLF);
            builder.Append("{" + RenderStrings.CRLF);
            builder.Append("    postVar='';" + RenderStrings.CRLF);
            builder.Append("    " + RenderStrings.CRLF);
            // Uses the form's "all" collection when it exists, and falls back to "elements" when
            // it is null.
            builder.Append("    col = document." + formName + ".all;" + RenderStrings.CRLF);
            builder.Append("    if (col==null) col = document." + formName + ".elements;" + RenderStrings.CRLF);
            builder.Append("    " + RenderStrings.CRLF);
            builder.Append("    for (i=0;i<col.length;i++)" + RenderStrings.CRLF);
            builder.Append("    {" + RenderStrings.CRLF);
            builder.Append("          elm = col[i];" + RenderStrings.CRLF);
            // Fields with an empty type or an undefined name are left out of postVar.
            builder.Append("          if (elm.type!='' && elm.name!=undefined)" + RenderStrings.CRLF);
            builder.Append("          {" + RenderStrings.CRLF);
            builder.Append("              postVar = postVar + elm.name + '=' + elm.value + '&';" + RenderStrings.CRLF);
            builder.Append("          }" + RenderStrings.CRLF);
            builder.Append("    }" + RenderStrings.CRLF);
            builder.Append("" + RenderStrings.CRLF);
            builder.Append("    if (isAsync)" + RenderStrings.CRLF);
            builder.Append("    {" + RenderStrings.CRLF);
            // htmlAction is placed between single quotes as the target of the async or Ajax
            // request.
            builder.Append("     goAsyncAction('" + htmlAction + "', postVar);" + RenderStrings.CRLF);
            builder.Append("    }" + RenderStrings.CRLF);
            builder.Append("    else if (isAjax)" + RenderStrings.CRLF);
            builder.Append("    {" + RenderStrings.CRLF);
            builder.Append("         goAjaxAction('" + htmlAction + "', postVar);" + RenderStrings.CRLF);
            builder.Append("    }" + RenderStrings.CRLF);

            builder.Append("}" + RenderStrings.CRLF);
            builder.Append("else" + RenderStrings.CRLF);
            builder.Append("{" + RenderStrings.CRLF);

            //Run source
            builder.Append("     if (needSecurityContext)" + RenderStrings.CRLF);
            builder.Append("     {" + RenderStrings.CRLF);

            builder.Append("        securityToken = _browser.getElement(\"_xmlToken\");" + RenderStrings.CRLF);

            builder.Append("document.");
            builder.Append(formName);
            builder.Append(".__valdaza_contextSecurity.value = securityToken.value;");
            builder.Append(RenderStrings.CRLF);

            builder.Append("     }" + RenderStrings.CRLF);

            // The form's action is set and the form is submitted from script.
            builder.Append("     document." + formName + ".action = '" + htmlAction + "';" + RenderStrings.CRLF);
            builder.Append("     document." + formName + ".submit();" + RenderStrings.CRLF);

            builder.Append("}" + RenderStrings.CRLF);
            builder.Append("" + RenderStrings.CRLF);

            // The handler ends by returning false, which stops the browser's own submission after
            // the script has handled it.
            builder.Append("return false;" + RenderStrings.CRLF);

            // Registered under "<formName>" followed by ONSUBMIT. Because registration is
            // first-wins, a second call for the same form does not change the body.
            RegisterGlobalFunction(formName + ONSUBMIT, "contextKey, action_source, action_mode, action_script, isAsync, isAjax, needSecurityContext", builder.ToString());
        }

        /// <summary>
        /// Add the javascript "premsubmit" function.
        /// </summary>
        /// <param name="formName">Forms name</param>
        /// <param name="submitElements">Submits elements</param>
        public void AddPreSubmitFunction(RenderingContext ctx, string formName, UbiOrderedMap.Builder submitElements)
        {
            // Builds the body of "<formName>_form_presubmit", which takes no parameters.
            StringBuilder builder = new StringBuilder(500);
            int count = 0, submitElementsCount = 0;
            // When the form element is missing, the generated function returns immediately.
            builder.Append("if (_browser.getElement('" + formName + "')==null)" + RenderStrings.CRLF);
            builder.Append("   return;" + RenderStrings.CRLF);

            // A null element map is treated as empty, which leaves only the guard in the body.
            if (submitElements != null)
            {
                submitElementsCount = submitElements.Count;
            }

            for (; count < submitElementsCount; count++)
            {
                SubmitElement submitElement = (SubmitElement)submitElements[count];
                string name = submitElement.Name;
                UbiValidateElement.FieldTypeEnum type = submitElement.Type;
                string stype = type.ToString();
                bool isUpper = submitElement.IsUpper;

                // A precheck call is written only for upper-case fields, checkboxes and radio
                // inputs. Other field types are skipped.
                if (isUpper || type == UbiValidateElement.FieldTypeEnum.CheckBox || type == UbiValidateElement.FieldTypeEnum.InputRadio)
                {
                    _addPrecheck(builder, name, formName, stype, isUpper);
                    builder.Append(RenderStrings.CRLF);
                }
            }

            // Registered through the two-argument overload, so it has no parameter list. If the
            // name already exists, the body is discarded.
            RegisterGlobalFunction(formName + PRESUBMIT, builder.ToString());
        }

        /// <summary>
        /// Add the javascript "validate" function.
        /// </summary>
        /// <param name="validateMethodName">Forms name</param>
        /// <param name="submitElements">Submit elements</param>
        /// <param name="validateConstraints">Validate constraints </param>
        public void AddValidateFunction(RenderingContext ctx, string validateMethodName, string formName, UbiOrderedMap.Builder submitElements, UbiHashtable bindingTranslation, UbiValidateConstraints validateConstraints, ValdazaValidateModeEnum? validateMode)
        {
            // Builds the body of the validate function named by validateMethodName. It returns
            // true when every emitted check passes.
            StringBuilder builder = new StringBuilder(1000);
            int count = 0, validateCount = 0;
            // Tracks fields that have already been handled, so a field with several constraints
            // gets only one reset call.
            UbiHashtable resettedField = new UbiHashtable();

            // A null constraint set gives zero checks, so the function returns true.
            if (validateConstraints != null)
            {
                validateCount = validateConstraints.ValidationCount;
            }

            // The tabs only pad the generated lines. failed starts out false and is set only in
            // the inline and tooltip modes.
            builder.Append("var failed = false;\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t" + RenderStrings.CRLF);
            builder.Append("if (_browser.getElement('" + formName + "')==null)" + RenderStrings.CRLF);
            // When the form element is missing, the function returns failed, which is false at
            // that point.
            builder.Append("   return failed;" + RenderStrings.CRLF);

            // Mode None skips every check, and the function then always returns true. A null mode
            // still runs the checks.
            if (validateMode == null || validateMode != ValdazaValidateModeEnum.None)
            {
                // Reset error mode TEXT ##55203
                count = 0;

                for (; count < validateCount; count++)
                {
                    String name = validateConstraints.GetValidateElement(count).Name;
                    String tooltipErrorName = null;

                    // bindingTranslation maps a constraint name to the rendered field name. Names
                    // without an entry are used unchanged.
                    string tname = (string)(bindingTranslation[name]);
                    if (tname != null)
                        name = tname;

                    // Only the Inline mode and the three tooltip modes reset fields and show
                    // errors next to the field.
                    if (validateMode == ValdazaValidateModeEnum.Inline ||
                        validateMode == ValdazaValidateModeEnum.TooltipManu ||
                        validateMode == ValdazaValidateModeEnum.TooltipForce ||
                        validateMode == ValdazaValidateModeEnum.TooltipAuto )
                        tooltipErrorName = name;

                    // Every field is marked as handled, but the reset call is written only in the
                    // inline and tooltip modes.
                    if (resettedField[name] == null)
                    {
                        if (tooltipErrorName != null)
                        {
                            builder.Append("_browser.resetElement(");
                            _addFunctionParameter(builder, UbiString.JsQuote(name, false));
                            // The error element's id is the field name plus "Error". For example,
                            // "qty" gives "qtyError".
                            _addFunctionParameter(builder, UbiString.JsQuote(tooltipErrorName + "Error", false), true);
                            builder.Append(";\t\t\t\t\t");
                            builder.Append(RenderStrings.CRLF);
                        }

                        resettedField[name] = UbiBoolean.True;
                    }
                }

                // These lines add only whitespace between the reset block and the checks in the
                // generated script.
                builder.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                builder.Append(RenderStrings.CRLF);
                builder.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                builder.Append(RenderStrings.CRLF);

                count = 0;
                for (; count < validateCount; count++)
                {
                    UbiValidateElement ve = validateConstraints.GetValidateElement(count);
                    // The message is encoded once and used in both the validate call and the error
                    // display calls.
                    string message = StringEncoder.Encode(ve.Message);
                    string name = ve.Name;
                    UbiValidateElement.OperatorEnum operator1 = ve.Operator;
                    string tooltipFieldName = null;

                    // The same translation as in the reset loop, so checks and resets refer to the
                    // same rendered name.
                    string tname = (string)(bindingTranslation[name]);
                    if (tname != null)
                        name = tname;

                    if (validateMode == ValdazaValidateModeEnum.Inline ||
                           validateMode == ValdazaValidateModeEnum.TooltipManu ||
                           validateMode == ValdazaValidateModeEnum.TooltipForce ||
                           validateMode == ValdazaValidateModeEnum.TooltipAuto)
                        tooltipFieldName = name;


                    // A constraint that has no value and is neither a date nor a number produces
                    // no check.
                    if (ve.Value != null || ve.IsDate || ve.IsNumber)
                    {
                        // ignore the parameters with no values... because.
                        // the value is specified in the form....not in the
                        // screen definition.s

                        string typeFormat = "";
                        // Date takes precedence over the field type. Otherwise integer and decimal
                        // types get their own format, and any other type gets an empty string.
                        if (ve.IsDate)
                            typeFormat = "date";
                        else if (ve.Type == UbiValidateElement.FieldTypeEnum.Integer)
                            typeFormat = "integer";
                        else if (ve.Type == UbiValidateElement.FieldTypeEnum.Decimal)
                            typeFormat = "decimal";

                        // In the inline and tooltip modes the validate call gets a null message,
                        // because the error is shown through showInlineError instead.
                        String errorMesg = message;
                        if (tooltipFieldName != null)
                            errorMesg = null;


                        // The check is written only when the translated name is a submit element
                        // of the form. Other constraints are skipped.
                        SubmitElement submitElement = (SubmitElement)submitElements.Lookup(name);
                        if (submitElement != null)
                        {
                            // A mandatory checkbox gets no validate call. Any other constraint on
                            // a checkbox still gets one.
                            if (!(submitElement.Type == UbiValidateElement.FieldTypeEnum.CheckBox && ve.ValidationType == UbiValidateElement.ValidationTypeEnum.Mandatory))
                            {
                                // Writes eight arguments: field, form, type format, pattern,
                                // validation type, operator, value and message. The last argument
                                // closes the parenthesis.
                                builder.Append("if (!_browser.validate(");
                                _addFunctionParameter(builder, UbiString.JsQuote(name, false));
                                _addFunctionParameter(builder, UbiString.JsQuote(formName, false));
                                _addFunctionParameter(builder, UbiString.JsQuote(typeFormat, false));
                                _addFunctionParameter(builder, UbiString.JsQuote(ve.TypeFormat, false));
                                // The validation type and operator are passed as the text of their
                                // SqlValue.
                                _addFunctionParameter(builder, UbiString.JsQuote((string)ve.ValidationType.SqlValue, false));
                                _addFunctionParameter(builder, UbiString.JsQuote((string)operator1.SqlValue, false));
                                _addFunctionParameter(builder, UbiString.JsQuote(ve.Value, false));
                                _addFunctionParameter(builder, UbiString.JsQuote(errorMesg, false), true);

                                builder.Append(") {\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                builder.Append(RenderStrings.CRLF);

                                // In the inline and tooltip modes a failure sets the flag and
                                // checking continues, so every failing field shows its error.
                                if (validateMode == ValdazaValidateModeEnum.Inline ||
                                    validateMode == ValdazaValidateModeEnum.TooltipManu ||
                                    validateMode == ValdazaValidateModeEnum.TooltipForce ||
                                    validateMode == ValdazaValidateModeEnum.TooltipAuto)
                                {
                                    builder.Append("\tfailed = true; \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                    builder.Append(RenderStrings.CRLF);

                                    if (tooltipFieldName != null)
                                    {
                                        builder.Append("    _browser.showInlineError(");
                                        _addFunctionParameter(builder, UbiString.JsQuote(formName, false));
                                        _addFunctionParameter(builder, UbiString.JsQuote(name, false));
                                        _addFunctionParameter(builder, UbiString.JsQuote(tooltipFieldName, false));
                                        // The nullable mode's ToString gives the enum member name,
                                        // which the script receives as a quoted string.
                                        _addFunctionParameter(builder, UbiString.JsQuote(validateMode.ToString(), false));
                                        _addFunctionParameter(builder, UbiString.JsQuote(message, false), true);
                                        builder.Append(";\t\t\t\t");
                                        builder.Append(RenderStrings.CRLF);
                                    }
                                }
                                else if (validateMode == ValdazaValidateModeEnum.MessageBox)
                                {
                                    builder.Append("    _browser.showMessageError(");
                                    _addFunctionParameter(builder, UbiString.JsQuote(formName, false));
                                    _addFunctionParameter(builder, UbiString.JsQuote(name, false));
                                    _addFunctionParameter(builder, UbiString.JsQuote(tooltipFieldName + "Error", false));
                                    _addFunctionParameter(builder, UbiString.JsQuote(message, false), true);
                                    builder.Append(";\t\t\t\t");
                                    builder.Append(RenderStrings.CRLF);
                                    builder.Append("    return false;\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                    builder.Append(RenderStrings.CRLF);
                                }

                                // Closes the if block opened by the validate call. A whitespace
                                // line follows it.
                                builder.Append("} \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                builder.Append(RenderStrings.CRLF);
                                builder.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                builder.Append(RenderStrings.CRLF);
                            }
                        }
                    }
                }

            }

            // The function returns the negation of failed. It is false only when a check in the
            // inline or tooltip modes has set the flag.
            builder.Append("return !(failed);\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
            builder.Append(RenderStrings.CRLF);
            // Registered with an empty parameter list. Because registration is first-wins, an
            // existing function with this name keeps its original body.
            RegisterGlobalFunction(validateMethodName, "", builder.ToString());
        }
        /// <summary>
        /// Adds the function parameter.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="value">The value.</param>
        private void _addFunctionParameter(StringBuilder builder, string value)
        {
            // Parameters written by this overload are followed by a comma and a space, never by a
            // closing bracket.
            _addFunctionParameter(builder, value, false);
        }
        /// <summary>
        /// Adds the function parameter.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="value">The value.</param>
        /// <param name="atEnd">if set to <c>true</c> [at end].</param>
        private void _addFunctionParameter(StringBuilder builder, string value, bool atEnd)
        {
            // Callers write the opening "(" themselves and pass true for the last argument. Values
            // a, b and c with the last call marked give "a, b, c)".
            builder.Append(value);
            if (atEnd)
            {
                builder.Append(")");
            }
            else
            {
                builder.Append(", ");
            }
        }
        #endregion
    }
}
