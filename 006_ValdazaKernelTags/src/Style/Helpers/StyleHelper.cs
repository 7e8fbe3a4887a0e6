/*
 * Builds a design-time preview page for a style and renders pages to HTML. BuildStylePreviewPage
 * groups the style's rules by base class name and marks a group as a table style when a rule sets
 * one of the caption, footer or row colour attributes. It then emits two sections per page: sample
 * labels for plain rules first, then table-shaped lists. BuiltHtmlPage renders a page through a
 * new session set to an html device. The attribute table is static and filled by the first
 * instance, while the table-class cache lives per instance, so one helper keeps earlier table
 * classifications across builds.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Http;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Render;

namespace Valdaza.Kernel.Tags.Style.Helpers
{
    public class StyleHelper
    {
        /// <summary>
        /// Shared by all instances: its keys are the eight table-related attribute names, and only
        /// whether a key is present is ever tested.
        /// </summary>
        private static UbiHashtable _tabStyle;
        /// <summary>
        /// Per-instance cache of class names already found to be table styles; once a name is here,
        /// every later test for it returns true, whatever the attribute.
        /// </summary>
        private readonly UbiHashtable _tabClassStyle;
        /// <summary>
        /// Shared source of the random numbers used in label ids and link targets.
        /// </summary>
        static readonly Random _rand = new Random();
        private readonly IUbiLocalProvider _localProvider;

        /// <summary>
        /// Replaced by each BuiltHtmlPage call with the session that rendered the page, so callers
        /// can read it afterwards; null before the first call.
        /// </summary>
        public ValdazaSession Session { get; private set; }

        public StyleHelper(IUbiLocalProvider localProvider)
        {
            // The table is filled only while it is still null, so later instances reuse the one
            // built by the first.
            if (_tabStyle == null)
            {
                _tabStyle = new UbiHashtable();

                _tabStyle[GenericStrings.ATTR_CAPTION_BGCOLOR] = "captionbgcolor";
                _tabStyle[GenericStrings.ATTR_CAPTION_COLOR] = "captioncolor";
                _tabStyle[GenericStrings.ATTR_FOOTER_BGCOLOR] = "footerbgcolor";
                _tabStyle[GenericStrings.ATTR_FOOTER_COLOR] = "footercolor";
                _tabStyle[GenericStrings.ATTR_ALTERNATEROW_BGCOLOR] = "alternaterowbgcolor";
                _tabStyle[GenericStrings.ATTR_ALTERNATEROW_COLOR] = "alternaterowcolor";
                _tabStyle[GenericStrings.ATTR_STANDARDROW_BGCOLOR] = "standardrowbgcolor";
                _tabStyle[GenericStrings.ATTR_STANDARDROW_COLOR] = "standardrowcolor";
            }

            _tabClassStyle = new UbiHashtable();
            _localProvider = localProvider;
        }

        /// <summary>
        /// Each rule's name loses a leading # or . and everything from its first colon. For
        /// example, ".grid:link" gives the name "grid:link" and the key "grid", and sets hasLink on
        /// the "grid" entry. The first rule seen for a key fixes that entry's element, isTable and
        /// className, and className keeps the # or . prefix.
        /// </summary>
        public valdaza_page BuildStylePreviewPage(ValdazaStyle style, ProgCompileContext progCompileContext)
        {
            UbiHashtable stylesTable = new UbiHashtable();
            valdaza_page page = new valdaza_page(null);
            page.ThemeName = style.ThemeName;
            page.ThemeColor = style.ThemeColor;
            page.CssStyle = "background-color:e0e0e0;";
            page.Title = "stylePreview";
            page.StyleResource = style.GetNameOrId(ProgEvalContext.Ctx);
            page.Name = "stylePreview";

            foreach (ValdazaStyleElement styleElement in style.Children)
            {
                string name = styleElement.GetNameOrId(ProgEvalContext.Ctx);
                string className = name;
                // The length check guards name[0] against an empty name.
                if (name.Length > 0 && (name[0] == '#' || name[0] == '.'))
                    name = name.Substring(1);
                string subClassName = name;
                int pos = name.IndexOf(":");
                if (pos >= 0)
                    subClassName = subClassName.Substring(0, pos);
                // Rules that share a base name fold into one entry, so their pseudo-class variants
                // only add flags and never add new sections.
                StyleElementInfo info = (StyleElementInfo)stylesTable[subClassName];
                if (info == null)
                {
                    info = new StyleElementInfo();
                    info.element = styleElement;
                    info.isTable = _testTableStyle(subClassName, styleElement);
                    info.className = className;
                    info.subClassName = subClassName;
                    stylesTable[subClassName] = info;
                }
                // The test runs on the whole stripped name, so ":link" anywhere after the base
                // counts.
                if (name.IndexOf(":link") >= 0)
                    info.hasLink = true;
                if (name.IndexOf(":visited") >= 0)
                    info.hasVisited = true;
            }

            // Non-table rules come first, then a line break, then table rules; both passes read
            // the same table, followed by a fixed run of 100 breaks.
            _buildStylePreviewSubPage(page, stylesTable, false);
            valdaza_br br = new valdaza_br(null);
            page.AddChildElement(br);
            _buildStylePreviewSubPage(page, stylesTable, true);
            for (int i = 0; i < 100; i++)
                page.AddChildElement(new valdaza_br(null));

            // With no compile context, the page is returned uncompiled.
            if (progCompileContext != null)
                page.Compile(progCompileContext, true);
            return page;
        }

        /// <summary>
        /// Section order is whatever order Values yields. A block is added only when its heading
        /// was created, so rules whose localized title comes back empty get no section.
        /// </summary>
        private void _buildStylePreviewSubPage(valdaza_page page, UbiHashtable styleElementInfo, bool isTablePart)
        {
            foreach (StyleElementInfo element in styleElementInfo.Values)
                if (element.isTable == isTablePart)
                    if (_builtHeading(page, element.subClassName, element.className))
                    {
                        valdaza_list block = null;
                        if (!isTablePart)
                            block = _builtAlternateLabelPreview(element);
                        else
                            block = _builtAlternateListPreview(element);
                        page.AddChildElement(block);
                    }
        }

        /// <summary>
        /// Stops at the first attribute that qualifies. A class already in the cache returns true
        /// on the first attribute, but a rule with no attributes never reaches the cache and yields
        /// false.
        /// </summary>
        private bool _testTableStyle(string subClassName, ValdazaStyleElement styleElement)
        {
            bool isTable = false;
            for (int i = 0; i < styleElement.NbAttributes && !isTable; i++)
            {
                string name = styleElement.GetAttributeName(i);
                object val = styleElement.GetAttributeValue(i);
                if (_testTableStyle(subClassName, name, val))
                    isTable = true;
            }
            return isTable;
        }

        /// <summary>
        /// True when the class is already cached, or when the attribute is a table attribute with a
        /// non-null value, which also caches the class. A table attribute with a null value does
        /// not count.
        /// </summary>
        private bool _testTableStyle(string className, string attName, object attVal)
        {
            if (_tabClassStyle[className] != null)
                return true;
            if (_tabStyle[attName] != null && attVal != null)
            {
                _tabClassStyle[className] = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the localized title "ValdazaStyle" + orgName; returns false without adding anything
        /// when it comes back null or empty, letting callers skip that rule.
        /// </summary>
        private bool _builtHeading(valdaza_page page, string className, string orgName)
        {
            // The key uses orgName, which keeps any leading # or ., while the prompt shows the
            // stripped className. For example, ".grid" looks up "ValdazaStyle.grid" and shows the
            // title followed by " (grid)".
            string title = "ValdazaStyle" + orgName;
            // Without a local provider, the raw key becomes the title, so the heading is always
            // added.
            if (_localProvider != null)
                title = _localProvider.GetLocalizedString(title, true);
            if (string.IsNullOrEmpty(title))
                return false;
            page.AddChildElement(new valdaza_br(null));
            page.AddChildElement(new valdaza_br(null));
            page.AddChildElement(new valdaza_br(null));
            valdaza_label lbl = new valdaza_label(null);
            lbl.Prompt = title + " (" + className + ")";
            lbl.Name = orgName;
            lbl.CssStyle = "width:100%;height:22;border: 1px outset; font: bold 14px; background-color:#ECE9D8;color: #AC9C54;padding-left: 10;font-family: Times New Roman";
            page.AddChildElement(lbl);
            page.AddChildElement(new valdaza_br(null));
            page.AddChildElement(new valdaza_br(null));
            return true;
        }

        /// <summary>
        /// Builds one list of three items. The first always holds sample text between two images.
        /// The second and third stay empty unless the rule has :link or :visited variants, in which
        /// case they hold the same sample as a link. Cells carry the rule's base class name.
        /// </summary>
        private static valdaza_list _builtAlternateLabelPreview(StyleElementInfo elementInfo)
        {
            valdaza_list block = new valdaza_list(null);
            block.CssStyle = "position:relative;left:100;";
            block.CellPadding = "10";

            //build elements
            Valdaza.Kernel.Tags.List.ValdazaList list = new Valdaza.Kernel.Tags.List.ValdazaList(null);
            block.SetResource(list);
            Valdaza.Kernel.Tags.List.ValdazaItem item = new Valdaza.Kernel.Tags.List.ValdazaItem(list);
            list.AddChildElement(item);
            ValdazaElement element = _addCell(item, elementInfo.subClassName);
            _addPuce(element, "pucestyledroite");
            _addLabel(element, StyleHelperStrings.PREVIEW_SAMPLE_TEXT, null);
            _addPuce(element, "pucestylegauche");

            item = new Valdaza.Kernel.Tags.List.ValdazaItem(list);
            list.AddChildElement(item);
            if (elementInfo.hasLink)
            {
                element = _addCell(item, elementInfo.subClassName);
                _addPuce(element, "pucestyledroite");
                // The link row's target carries a random number, while the visited row uses the
                // fixed target void(0).
                _addLabel(element, StyleHelperStrings.PREVIEW_SAMPLE_TEXT, "javascript:void(" + _rand.Next() + ");");
                _addPuce(element, "pucestylegauche");
            }

            item = new Valdaza.Kernel.Tags.List.ValdazaItem(list);
            list.AddChildElement(item);
            if (elementInfo.hasVisited)
            {
                element = _addCell(item, elementInfo.subClassName);
                _addPuce(element, "pucestyledroite");
                _addLabel(element, StyleHelperStrings.PREVIEW_SAMPLE_TEXT, "javascript:void(0);");
                _addPuce(element, "pucestylegauche");
            }

            return block;
        }

        /// <summary>
        /// Builds four rows (heading, standard, alternate, footer), each with a plain cell, a link
        /// cell and a visited cell. The block, the list and every row get the base class name. Rows
        /// are created with a null parent and attached through AddChildElement.
        /// </summary>
        private static valdaza_list _builtAlternateListPreview(StyleElementInfo elementInfo)
        {
            valdaza_list block = new valdaza_list(null);
            block.Class = elementInfo.subClassName;
            block.ForceHeader = "true";
            block.CssStyle = "position:relative;left:50;";

            //build elements
            Valdaza.Kernel.Tags.List.ValdazaList list = new Valdaza.Kernel.Tags.List.ValdazaList(null);
            list.Class = elementInfo.subClassName;
            block.SetResource(list);

            Valdaza.Kernel.Tags.List.ValdazaItem row = null;
            row = new Valdaza.Kernel.Tags.List.ValdazaItem(null);
            row.Class = elementInfo.subClassName;
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_HEADING, null);
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_HEADING
                                + ":" + StyleHelperStrings.PREVIEW_LINK, "javascript:void(" + _rand.Next() + ");");
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_HEADING
                                + ":" + StyleHelperStrings.PREVIEW_VISITED, "javascript:void(0);");
            list.AddChildElement(row);

            row = new Valdaza.Kernel.Tags.List.ValdazaItem(null);
            row.Class = elementInfo.subClassName;
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_STANDARD, null);
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_STANDARD + ":" + StyleHelperStrings.PREVIEW_LINK,
                     "javascript:void(" + _rand.Next() + ");");
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_STANDARD + ":" + StyleHelperStrings.PREVIEW_VISITED,
                     "javascript:void(0);");
            list.AddChildElement(row);

            row = new Valdaza.Kernel.Tags.List.ValdazaItem(null);
            row.Class = elementInfo.subClassName;
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_ALTERNATE, null);
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_ALTERNATE + ":" + StyleHelperStrings.PREVIEW_LINK,
                     "javascript:void(" + _rand.Next() + ");");
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_ALTERNATE + ":" + StyleHelperStrings.PREVIEW_VISITED,
                     "javascript:void(0);");
            list.AddChildElement(row);

            row = new Valdaza.Kernel.Tags.List.ValdazaItem(null);
            row.Class = elementInfo.subClassName;
            _addCell(row, null, StyleHelperStrings.PREVIEW_CELL_FOOTER, null);
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_FOOTER + ":" + StyleHelperStrings.PREVIEW_LINK,
                     "javascript:void(" + _rand.Next() + ");");
            _addCell(row,
                     null,
                     StyleHelperStrings.PREVIEW_CELL_FOOTER + ":" + StyleHelperStrings.PREVIEW_VISITED,
                     "javascript:void(0);");
            list.AddChildElement(row);

            return block;
        }

        private static void _addPuce(ValdazaElement parent, string imageName)
        {
            valdaza_image image = new valdaza_image(parent);
            parent.AddChildElement(image);
            image.Image = imageName;
            image.MissMode = "none";
        }

        private static ValdazaElement _addCell(Valdaza.Kernel.Tags.List.ValdazaItem row, string cssClass)
        {
            return _addCell(row, cssClass, null, null);
        }

        /// <summary>
        /// With a prompt or destination, the cell itself is returned, and both properties are set
        /// even if one is null. Otherwise an eval child becomes the cell's resource and is
        /// returned, so callers add their images and labels under it.
        /// </summary>
        private static ValdazaElement _addCell(Valdaza.Kernel.Tags.List.ValdazaItem row, string cssClass, string prompt, string destination)
        {
            Valdaza.Kernel.Tags.List.ValdazaCell cell = new Valdaza.Kernel.Tags.List.ValdazaCell(row);
            row.AddChildElement(cell);
            if (cssClass != null)
                cell.Class = cssClass;
            if (prompt != null || destination != null)
            {
                cell.Prompt = prompt;
                cell.Destination = destination;
                return cell;
            }
            valdaza_eval eval = new valdaza_eval(cell);
            eval.Parent = cell;
            cell.SetResource(eval);
            return eval;
        }

        private static void _addLabel(ValdazaElement parent, string prompt, string destination)
        {
            // The hover handlers refer to the label by this id, so the id and the handler strings
            // must stay in step.
            string id = "X" + _rand.Next();
            valdaza_label label = new valdaza_label(parent);
            parent.AddChildElement(label);
            label.Prompt = prompt;
            label.Id = id;
            label.Class = "dummy";
            if (destination != null)
                label.Destination = destination;
            label.OnMouseOver = id + ".style.backgroundColor = '#c0c0c0'";
            label.OnMouseOut = id + ".style.backgroundColor = ''";
        }

        /// <summary>
        /// Steps run in order: session init, capability load, device forced to html, theme and key
        /// set, request processing bound to the connector, then rendering. The result is the text
        /// of the last rendering context's canvas.
        /// </summary>
        public string BuiltHtmlPage(valdaza_page page, ValdazaConnector cnx, ValdazaSite site, string themeName, string themeColor, bool assignCurrentRes)
        {
            // Capabilities are loaded from this fixed user-agent string, then Device is overridden
            // to html.
            string clientUA = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.0)";
            Session = new ValdazaSession(site);
            Session.InitSession(site);
            DeviceCaps deviceCaps = Session.DeviceCapabilities;
            deviceCaps.LoadCapabilities(clientUA);
            deviceCaps.Device = "html";
            Session.ThemeName = themeName;
            Session.ThemeColor = themeColor;
            Session.Key = "DesignTimeThemePreviewSession";
            Session.AjaxSupport = false;
            Session.InitRequestProcessing(cnx);
            // When asked, the session's current page name is set to the page's name before
            // rendering.
            if (assignCurrentRes)
                Session.CurrentPageName = page.Name;
            Session.RenderPage(page);

            return Session.LastRenderingContext.Canvas.ToString();
        }

        /// <summary>
        /// Holds one record per base name: element and className come from the first matching rule,
        /// and the link and visited flags come from all of them.
        /// </summary>
        private class StyleElementInfo
        {
            public ValdazaStyleElement element;
            public string className;
            public string subClassName;
            public bool isTable;
            public bool hasLink;
            public bool hasVisited;
        }

    }
}
