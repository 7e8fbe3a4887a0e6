/*
 * Renders list-like tags. HtmlList implements ListHelper's renderer callbacks, so ListHelper
 * decides their order: list start, headers, rows of cells or the default row, footers, list end.
 * Each Start callback pushes its own element on the context stack, and the matching End callback
 * pops it. Sortable headings and navigator links come from GetStateUrl, which names the list and
 * its datasource key and carries one argument, such as a column index or a page number. The
 * combobox writes a select from a datasource or from items, then registers its name with the form
 * once the select is closed.
 */
using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.List;
using Valdaza.Kernel.Tags.List.Helpers;
using Valdaza.Kernel.Tags.Render;
using Valdaza.Kernel.Tags.Render.Helpers;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// list: a table written by ListHelper through this renderer: the headers of its columns (a
    /// sortable column's heading sorts the list), the rows of the current page of its datasource
    /// (or of its items), its footers; the page, page size and sort come from the list's state.
    /// </summary>
    public class HtmlList : HtmlElement, ListHelper.ListRenderer
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var list = (valdaza_listBase)elm;
            ListHelper.ListData data = ListHelper.InitListData(ctx, list, false);
            ListHelper.RenderList(this, ctx, list, false, data);
            // The whole list, including the elements nested in its cells through RenderCell, is
            // written here, so BLOCK_RENDERED is returned instead of Ok.
            return ValdazaRenderResult.BLOCK_RENDERED;
        }

        /// <summary>
        /// The address that opens the list's state context with one more argument
        /// (__valdaza_numpage_, __valdaza_sortcolumn_...), read by ValdazaListState on the next
        /// request.
        /// </summary>
        public static string GetStateUrl(RenderingContext ctx, valdaza_listBase list, UbiDatasource dataSource, string arg, int value)
        {
            string key = list.GetNameOrId(ctx.EvalContext);
            string secondaryKey = valdaza_listBase.GetSecondaryKey(ctx.EvalContext, dataSource);
            var stateCtx = new ValdazaSubSessionStateListModContext();
            // The source is the list's name, extended by the datasource's secondary key when there
            // is one: "orders" with key "c7" gives "orders_c7".
            stateCtx.Source = string.IsNullOrEmpty(secondaryKey) ? key : key + "_" + secondaryKey;
            // The parameter name is arg followed by SourceBase. For example, page 3 appends
            // "&__valdaza_numpage_" + SourceBase + "=3" to the default path.
            return ctx.GetDefaultPath(list, stateCtx, true, false, false, false) + "&" + arg + stateCtx.SourceBase + "=" + value;
        }

        public void RenderListStart(RenderingContext ctx, ListHelper.ListData data)
        {
            valdaza_listBase list = data.list;
            XmlElement table = Open(ctx, list, "table");
            SetAttribute(table, "border", list.GetBorder());
            SetAttribute(table, "cellspacing", list.GetCellSpacing());
            SetAttribute(table, "cellpadding", list.GetCellPadding());
            if (list.GetBorderColor() != null)
            {
                // The border colour is appended to any style already on the table instead of
                // replacing it.
                table.SetAttribute("style", table.GetAttribute("style") + "border-color:" + list.GetBorderColor() + ";");
            }
        }

        public void RenderListEnd(RenderingContext ctx, ListHelper.ListData data)
        {
            Close(ctx);
        }

        /// <summary>
        /// The row shown when there is no data: the default value over all the columns.
        /// </summary>
        public void RenderDefaultRow(RenderingContext ctx, ListHelper.ListData data)
        {
            ctx.PushElement(ctx.CreateNewElement("tr"));
            XmlElement td = AddText(ctx, "td", data.list.GetDefaultValue(ctx.EvalContext));
            // A single cell spans all columns; colspan is written only when there are two or more.
            int columns = ListHelper.CountColumn(ctx, data);
            if (columns > 1)
            {
                td.SetAttribute("colspan", columns.ToString());
            }
            // Builds the style from the colours that are set: colour only, background only, both,
            // or an empty string.
            string style = "";
            if (data.list.GetDefaultValueColor() != null) style += "color:" + data.list.GetDefaultValueColor() + ";";
            if (data.list.GetDefaultValueBgColor() != null) style += "background-color:" + data.list.GetDefaultValueBgColor() + ";";
            SetAttribute(td, "style", style);
            ctx.PopElement();
        }

        public void RenderRowStart(RenderingContext ctx, ListHelper.RowData rowData, ListHelper.ListData data)
        {
            XmlElement tr = ctx.CreateNewElement("tr");
            // Header rows take the heading class and alternate rows the alternate class; other
            // rows get no class.
            SetAttribute(tr, "class", rowData.isHeader ? data.list.GetHeadingClass() : rowData.isAlternate ? data.list.GetAlternateRowClass() : null);
            SetAttribute(tr, "style", data.list.GetLineHeight() == null ? null : "height:" + data.list.GetLineHeight());
            ctx.PushElement(tr);
        }

        public void RenderRowEnd(RenderingContext ctx, ListHelper.RowData rowData, ListHelper.ListData data)
        {
            ctx.PopElement();
        }

        /// <summary>
        /// A cell: its value, else the element its column, item or cell nests.
        /// </summary>
        public void RenderCell(RenderingContext ctx, ListHelper.RowData rowData, ListHelper.CellData cellData, ListHelper.ListData data)
        {
            // Header rows get th cells, and data rows get td cells.
            XmlElement td = ctx.CreateNewElement(rowData.isHeader ? "th" : "td");
            // colspan and rowspan come only from an explicit cell, not from the column.
            if (cellData.cell != null)
            {
                SetAttribute(td, "colspan", cellData.cell.GetColSpan());
                SetAttribute(td, "rowspan", cellData.cell.GetRowSpan());
            }
            if ((cellData.column != null && cellData.column.GetNoWrap()) || (cellData.cell != null && cellData.cell.GetNoWrap(ctx.EvalContext)))
            {
                td.SetAttribute("nowrap", "nowrap");
            }
            // A value takes precedence over a nested element. It is formatted by its domain's
            // EditFormat when it has a domain, else by ToString.
            if (cellData.value != null)
            {
                td.InnerText = cellData.valueDomain != null ? cellData.valueDomain.EditFormat(cellData.value) : cellData.value.ToString();
            }
            else if (cellData.nextedElement != null)
            {
                // The td is pushed so the nested element renders inside it, then popped to return
                // to the row.
                ctx.PushElement(td);
                ctx.RenderEngine.RenderElement(ctx, cellData.nextedElement, false, null, null, false);
                ctx.PopElement();
            }
        }

        public void RenderHeadersStart(RenderingContext ctx, ListHelper.ListData data)
        {
            XmlElement tr = ctx.CreateNewElement("tr");
            SetAttribute(tr, "class", data.list.GetHeadingClass());
            ctx.PushElement(tr);
        }

        /// <summary>
        /// The heading of a column; on a sortable column, a link sorting the list on it (again:
        /// the other way).
        /// </summary>
        public void RenderHeadersCell(RenderingContext ctx, ListHelper.CellData cellData, ListHelper.ListData data)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            ValdazaColumn column = cellData.column;
            XmlElement th = ctx.CreateNewElement("th");
            SetAttribute(th, "colspan", column.GetHeadingColspan(evalCtx));
            if (column.GetNoWrapHeader())
            {
                th.SetAttribute("nowrap", "nowrap");
            }
            string heading = column.GetHeading(evalCtx);
            // A heading is a link only on a sort column with a datasource. The link sends the
            // column's index, and the sort direction is left to the list state. A non-sortable
            // column with an empty heading gives an empty th.
            if (column.GetSort() != null && data.DataSource != null)
            {
                ctx.PushElement(th);
                XmlElement a = AddText(ctx, "a", heading);
                a.SetAttribute("href", GetStateUrl(ctx, data.list, data.DataSource, "__valdaza_sortcolumn_", cellData.columnIndex));
                ctx.PopElement();
            }
            else if (!string.IsNullOrEmpty(heading))
            {
                th.InnerText = heading;
            }
        }

        public void RenderHeadersEnd(RenderingContext ctx, ListHelper.ListData data)
        {
            ctx.PopElement();
        }

        public void RenderFootersStart(RenderingContext ctx, ListHelper.ListData data)
        {
            XmlElement tr = ctx.CreateNewElement("tr");
            SetAttribute(tr, "class", data.list.GetFooterClass());
            ctx.PushElement(tr);
        }

        public void RenderFootersCell(RenderingContext ctx, ListHelper.CellData cellData, ListHelper.ListData data)
        {
            // One footer cell per column, holding the column's footer text.
            AddText(ctx, "td", cellData.column.GetFooter(ctx.EvalContext));
        }

        public void RenderFootersEnd(RenderingContext ctx, ListHelper.ListData data)
        {
            ctx.PopElement();
        }
    }

    /// <summary>
    /// grid: a list.
    /// </summary>
    public class HtmlGrid : HtmlList
    {
    }

    /// <summary>
    /// navigator: the pager of the list it targets: previous, the numbers of the pages around the
    /// current one (maxPageSelector of them), next; each a link to that page of the list.
    /// </summary>
    public class HtmlNavigator : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var navigator = (valdaza_navigator)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            // A target that is not a list, or a list whose datasource is not a UbiDatasource,
            // renders nothing.
            var list = navigator.GetSubElement(ctx) as valdaza_listBase;
            UbiDatasource dataSource = list == null ? null : list.GetDataSource(ctx) as UbiDatasource;
            if (dataSource == null)
            {
                return ValdazaRenderResult.Ok;
            }
            // The state is looked up by list name and datasource key. Without a stored state, the
            // navigator starts at page 0 with its own page size when positive, else the session's.
            var state = (ValdazaListState)ctx.Session.StateManager.GetWidgetState(ctx, list.GetNameOrId(evalCtx), valdaza_listBase.GetSecondaryKey(evalCtx, dataSource));
            if (state == null)
            {
                state = new ValdazaListState(list.GetNameOrId(evalCtx));
                state.CurrentPage = 0;
                state.NbItemsByPage = navigator.GetNbItemsByPage(evalCtx) > 0 ? navigator.GetNbItemsByPage(evalCtx) : ctx.Session.NbItemsByPage;
            }
            // A positive maxPage on the navigator lowers the page count, but never raises it.
            int maxPage = ListHelper.GetMaxPageNumber(ctx, list, state, dataSource);
            if (navigator.GetMaxPage(evalCtx) > 0 && navigator.GetMaxPage(evalCtx) < maxPage)
            {
                maxPage = navigator.GetMaxPage(evalCtx);
            }
            int current = state.CurrentPage;
            int selector = navigator.GetMaxPageSelector(evalCtx);
            // Centres a window of selector pages on the current one, clamped to both ends. With
            // current 5, selector 4 and maxPage 10: first = max(0, min(3, 6)) = 3 and last = 7, so
            // pages 4 to 7 are shown. With current 0, first is 0 and last is 4.
            int first = System.Math.Max(0, System.Math.Min(current - selector / 2, maxPage - selector));
            int last = System.Math.Min(maxPage, first + selector);

            Open(ctx, elm, "div");
            // "<" is a link only after the first page. On page 0 its target of -1 is never used,
            // because it is written as a span.
            _addPage(ctx, list, dataSource, current - 1, current > 0, "<");
            for (int page = first; page < last; page++)
            {
                // The current page is written as a plain span, and every other page as a link.
                _addPage(ctx, list, dataSource, page, page != current, (page + 1).ToString());
            }
            // ">" is a link only when a next page exists, that is when current + 1 < maxPage.
            _addPage(ctx, list, dataSource, current + 1, current + 1 < maxPage, ">");
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }

        private static void _addPage(RenderingContext ctx, valdaza_listBase list, UbiDatasource dataSource, int page, bool link, string text)
        {
            XmlElement element = AddText(ctx, link ? "a" : "span", text);
            if (link)
            {
                // The link carries page + 1, so index 2 sends numpage 3.
                element.SetAttribute("href", HtmlList.GetStateUrl(ctx, list, dataSource, "__valdaza_numpage_", page + 1));
            }
        }
    }

    /// <summary>
    /// combobox: a select named after the tag, posted with its form: an option per row of its
    /// datasource (value of the first column of its list resource, prompt of the second, else the
    /// first) or per item of its list; the option of the form's value (or of selected) is selected;
    /// defaultValue is a first option with no value.
    /// </summary>
    public class HtmlCombobox : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var combo = (valdaza_combobox)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            // Initialised before the binding is read below.
            combo.InitFormInputContext(ctx);
            string name = combo.GetNameOrId(evalCtx);
            XmlElement select = Open(ctx, elm, "select");
            select.SetAttribute("name", name);
            SetAttribute(select, "size", combo.GetSize());
            SetAttribute(select, "onchange", combo.GetOnChange());
            if (combo.GetReadOnly(evalCtx))
            {
                select.SetAttribute("disabled", "disabled");
            }
            object value = combo.GetBindingValue(ctx);
            // The selected key comes from the bound value through GetBindingKey, falling back to
            // the selected attribute when nothing is bound.
            string selected = value != null ? combo.GetBindingKey(value) : combo.GetSelected(evalCtx);
            if (combo.GetDefaultValue(evalCtx) != null)
            {
                // The default option has an empty value and is selected only when the selected key
                // is "".
                _addOption(ctx, "", combo.GetDefaultValue(evalCtx), selected);
            }
            var list = combo.GetResource(ctx) as ValdazaList;
            var dataSource = combo.GetDataSource(ctx) as UbiDatasource;
            if (dataSource != null && list != null && list.ChildrenCount > 0)
            {
                var keyColumn = (ValdazaColumn)list.GetChild(0);
                // Column 0 gives the key and column 1 the prompt. A list with a single column uses
                // it for both.
                var promptColumn = (ValdazaColumn)list.GetChild(list.ChildrenCount > 1 ? 1 : 0);
                int count = dataSource.Count;
                // One page spanning every row. The first MoveNext positions the iterator on row 0,
                // and the loop advances it after each option.
                System.Collections.IEnumerator rows = dataSource.GetPageIterator(0, count, count);
                rows.MoveNext();
                for (int i = 0; i < count; i++, rows.MoveNext())
                {
                    // The row type and value are pushed so that the column expressions evaluate
                    // against this row. The finally block pops both even if evaluation throws,
                    // keeping the stacks balanced.
                    ctx.CompileContext.PushThisType(dataSource.ElementDomain);
                    evalCtx.PushThis(rows.Current);
                    try
                    {
                        _addOption(ctx, combo.GetBindingKey(keyColumn.GetValueObject(evalCtx)), _text(promptColumn.GetValueObject(evalCtx)), selected);
                    }
                    finally
                    {
                        evalCtx.PopThis();
                        ctx.CompileContext.PopThisType();
                    }
                }
            }
            else if (list != null)
            {
                for (int i = 0; i < list.ChildrenCount; i++)
                {
                    ValdazaItem item = list[i];
                    // Items whose condition fails are skipped.
                    if (item != null && item.GetConditionResult(ctx))
                    {
                        object prompt = item.GetPromptValue(evalCtx);
                        // A missing value falls back to the prompt, and a missing prompt falls
                        // back to the value for the text.
                        object key = item.GetValueObject(evalCtx) ?? prompt;
                        _addOption(ctx, combo.GetBindingKey(key), _text(prompt ?? key), selected);
                    }
                }
            }
            Close(ctx);
            // Registered after Close, so the posted select value is bound back through
            // BindingExpression as a string.
            ctx.SubmitFormElement(name, combo.BindingExpression, UbiValidateElement.FieldTypeEnum.String);
            return ValdazaRenderResult.Ok;
        }

        private static string _text(object value)
        {
            return value == null ? null : value.ToString();
        }

        private static void _addOption(RenderingContext ctx, string key, string text, string selected)
        {
            XmlElement option = AddText(ctx, "option", text);
            // A null key is written as an empty value.
            option.SetAttribute("value", key ?? "");
            // The comparison is exact and case-sensitive: selected "2" matches key "2" but not
            // "02".
            if (selected != null && selected.Equals(key))
            {
                option.SetAttribute("selected", "selected");
            }
        }
    }
}
