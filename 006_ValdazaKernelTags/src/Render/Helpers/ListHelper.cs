/*
 * Renders a list element through a pluggable ListRenderer. InitListData builds a ListData that
 * holds the column container, a half-open row range, the data source and the paging state, and
 * UpdateState and GetMaxPageNumber fill in its sort and page fields. RenderList then drives the
 * renderer through list start, headers, rows via RenderRows and RenderRow, footers and list end.
 * Rows come from one of three modes: data-bound, where the current data source element is pushed
 * as "this"; int-bound, where the index is pushed; or static items taken from the list
 * description. Each phase runs between SaveContext and UndoSaveContext, and on failure calls
 * RestoreContext, keeps the first exception and goes on, so later phases still render before that
 * exception is rethrown wrapped in UbiException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;

using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.Style;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Tags.List;
using Valdaza.Kernel.Tags.List.Helpers;
using Valdaza.Kernel.Core.Compiler;

using Valdaza.Kernel.Core;


namespace Valdaza.Kernel.Tags.Render.Helpers
{
	public class ListHelper
	{
		/// <summary>
		/// Callbacks in the order RenderList makes them: RenderListStart, then optionally
		/// RenderHeadersStart, one RenderHeadersCell per shown column and RenderHeadersEnd, then
		/// per row RenderRowStart, RenderCell per shown cell and RenderRowEnd, then the footer
		/// trio, then RenderListEnd. RenderDefaultRow is called once, before any rows, when
		/// DataCount is zero and the list has a default value.
		/// </summary>
		public interface ListRenderer
		{
			void RenderListStart(RenderingContext ctx, ListData data);
			void RenderListEnd(RenderingContext ctx, ListData data);

			void RenderDefaultRow(RenderingContext ctx, ListData data);

			void RenderRowStart(RenderingContext ctx, RowData rowData, ListData data);
			void RenderRowEnd(RenderingContext ctx, RowData rowData, ListData data);
			void RenderCell(RenderingContext ctx, RowData rowData, CellData cellData, ListData data);

			void RenderHeadersStart(RenderingContext ctx, ListData data);
			void RenderHeadersCell(RenderingContext ctx, CellData cellData, ListData data);
			void RenderHeadersEnd(RenderingContext ctx, ListData data);

			void RenderFootersStart(RenderingContext ctx, ListData data);
			void RenderFootersCell(RenderingContext ctx, CellData cellData, ListData data);
			void RenderFootersEnd(RenderingContext ctx, ListData data);
		};

		/// <summary>
		/// Shared rendering state. InitListData fills most fields, and RenderList also sets
		/// isNexted, list and listDesc. FirstIndex is inclusive and LastIndex exclusive, and
		/// DataCount is their difference.
		/// </summary>
		public class ListData
		{
			public UbiDatasource DataSource;
			public System.Collections.IEnumerator DataSourceIterator;
			/// <summary>
			/// Maps a column name or id to a boxed boolean condition result, computed once in
			/// InitListData. Only data-bound rendering reads it, to hide columns; a missing key
			/// means the column is shown.
			/// </summary>
			public UbiHashtable ColumnsConditionsResult;

			public int FirstIndex;
			public int LastIndex;
			public int DataCount;

			/// <summary>
			/// Set from GetMaxPageNumber in data-bound mode with a data source; that method returns
			/// -1 when the list or state is null.
			/// </summary>
			public int MaxPageNumber;

			/// <summary>
			/// The column container: the list description in data-bound and int-bound modes, the
			/// first item in static mode when that item holds a column, otherwise null.
			/// </summary>
			public ValdazaRenderElement Columns;

			public ValdazaListState ListState;

			public object userData;
			public bool isIntBound;
			public bool isDataBound;
			public HostContainer parentContainer;

			/// <summary>
			/// InitListData overwrites this from GetForceHeader, and RenderHeaders sets it back to
			/// true. When true, RenderRows numbers rows starting at 1 instead of 0.
			/// </summary>
			public bool hasHeader = true;
			public bool isNexted;
			public valdaza_listBase list;
			public ValdazaList listDesc;
		};

		/// <summary>
		/// rowIndex counts every position in the range, hidden rows included, while classIndex
		/// counts only rows that were shown and drives header and alternate styling.
		/// </summary>
		public class RowData
		{
			public ValdazaItem item;
			public bool isHeader;
			public bool isAlternate;
			public Int64 rowIndex;
			public Int64 classIndex;
		};

		/// <summary>
		/// columnIndex is the position in the column container and keeps gaps left by hidden
		/// columns. nextedElement is set only when value is null.
		/// </summary>
		public class CellData
		{
			public ValdazaColumn column;
			public ValdazaCell cell;
			public int columnIndex;
			public ValdazaRenderElement nextedElement;
			public object value;
			public UbiDomain valueDomain;
		};

		/// <summary>
		/// Only static members exist, so construction is blocked.
		/// </summary>
		private ListHelper()
		{

		}

		/// <summary>
		/// With a column container, returns how many columns pass their condition. Without one,
		/// scans the static rows in range and returns the widest row, where a cell with a colspan
		/// counts for that many columns. Example: cells with colspans "", "2" and none give 1 + 2 +
		/// 1 = 4. An empty range returns -1.
		/// </summary>
		public static int CountColumn(RenderingContext ctx, ListHelper.ListData data)
		{

			if (data.Columns != null)
			{
				int cols = 0;

				for (int i = 0; i < data.Columns.ChildrenCount; i++)
				{
					if (((ValdazaColumn)(data.Columns.Children[i])).GetConditionResult(ctx))
					{
						cols++;
					}
				}

				return cols;
			}

			int j;
			ValdazaList list = (ValdazaList)data.list.GetResource(ctx);

			int firstIndex = data.FirstIndex;
			int lastIndex = data.LastIndex;
			long rowCount = 0;
			long nbRow = 0;

			int maxCols = -1;

			rowCount = 1;
			for (j = firstIndex; j < lastIndex; j++)
			{
				ValdazaItem item = null;

				if ((!data.isIntBound) && (!data.isDataBound))
				{
					item = list[j];
				}

				int nbC = 0;

				if (data.isDataBound)
				{
					nbC = data.Columns.ChildrenCount;
				}
				else if (data.isIntBound)
				{
					nbC = data.Columns.ChildrenCount;
				}
				else if (item != null)
				{
					nbC = item.ChildrenCount;
				}
				else
				{
					nbC = 0;
				}

				// A row without children still counts as one column, the same rule RenderRow
				// applies when it renders.
				if (nbC == 0)
				{
					nbC = 1;
				}

				int i;
				int offset = 0;
				int col = 0;

				ValdazaColumn column = null;

				for (i = 0, column = null, offset = 0; i < nbC; i++)
				{
					if (data.Columns != null)
					{
						column = (ValdazaColumn)(data.Columns.GetChild(offset));
					}

					if (data.isDataBound || data.isIntBound)
					{
						if (column != null)
						{
							col = col + 1;
						}
					}
					else if (item != null)
					{
						ValdazaCell itemCell = item.GetCell(i);
						string nameColSpan = (itemCell != null) ? itemCell.GetColSpan() : null;

						if (String.IsNullOrEmpty(nameColSpan))
						{
							col = col + 1;
						}
						else
						{
							// A non-empty colspan is parsed as an integer and added instead of 1.
							col += UbiInteger.Parse(nameColSpan);
						}
					}
				}


				if (col > maxCols)
				{
					maxCols = col;
				}

				rowCount++;
				nbRow++;
			}

			return maxCols;
		}

		public static void RenderList(ListHelper.ListRenderer renderer,
			RenderingContext ctx,
			valdaza_listBase list,
			bool isNexted,
			ListHelper.ListData data)
		{
			ProgEvalContext evalCtx = ctx.EvalContext;
			// The resolved description is stored so that RenderRows can index static items through
			// data.listDesc.
			ValdazaList listDesc = (ValdazaList)list.GetResource(ctx);

			data.isNexted = isNexted;
			data.list = list;
			data.listDesc = listDesc;

			Exception exception = null;

			try
			{
				// A successful phase calls UndoSaveContext, a failed one calls RestoreContext, so
				// each phase starts from the context as the previous one left it.
				ctx.SaveContext();

				renderer.RenderListStart(ctx, data);

				ctx.UndoSaveContext();
			}
			catch (Exception e)
			{
				ctx.RestoreContext();
				if (exception == null)
				{
					exception = e;
				}
			}

            // When the list ignores its children at design time, one ignore index is popped from
            // the context here, after the list start and before headers and rows.
            if (list.isIgnoreChildAtDesignTime()) {
                ctx.PopIgnoreIndex();
            }

			// Headers render only in data-bound or int-bound mode with columns, and only when
			// there are rows or the list forces a header.
			if (data.Columns != null)
			{
				if (data.isDataBound || data.isIntBound)
				{
					try
					{
						ctx.SaveContext();


						if (data.DataCount > 0 || list.IsForceHeader(evalCtx))
						{
							if (data.hasHeader)
							{
								RenderHeaders(renderer, ctx, data);
							}
						}


						ctx.UndoSaveContext();
					}
					catch (Exception e)
					{
						ctx.RestoreContext();
						if (exception == null)
						{
							exception = e;
						}
					}
				}
			}

			try
			{
				ctx.SaveContext();

				RenderRows(renderer, ctx, data);

				ctx.UndoSaveContext();
			}
			catch (Exception e)
			{
				ctx.RestoreContext();
				if (exception == null)
				{
					exception = e;
				}
			}

			// Footers need a data source or int binding, so a data-bound list whose data source
			// resolved to null gets headers but no footers.
			if (data.Columns != null)
			{
				if (data.DataSource != null || data.isIntBound)
				{
					try
					{
						ctx.SaveContext();


						if (data.DataCount > 0 || list.IsForceHeader(evalCtx))
						{
							RenderFooters(renderer, ctx, data);
						}

						ctx.UndoSaveContext();
					}
					catch (Exception e)
					{
						ctx.RestoreContext();
						if (exception == null)
						{
							exception = e;
						}
					}
				}
			}

			try
			{
				ctx.SaveContext();

				renderer.RenderListEnd(ctx, data);

				ctx.UndoSaveContext();
			}
			catch (Exception e)
			{
				ctx.RestoreContext();
				if (exception == null)
				{
					exception = e;
				}
			}

			// Only the first failure is reported; exceptions from later phases are dropped.
			if (exception != null)
			{
				throw new UbiException(exception, "error while rendering list");
			}
		}

		/// <summary>
		/// Walks the row range and renders each visible row. overAllRowCount starts at 0 only when
		/// a header is forced, so classIndex 0 reaches the first row and RenderRow can treat it as
		/// a header in static mode. Otherwise the first shown row gets classIndex 1.
		/// </summary>
		public static void RenderRows(ListHelper.ListRenderer renderer, RenderingContext ctx, ListData data)
		{
			int i = data.FirstIndex;
			int lastIndex = data.LastIndex;
			int overAllRowCount = 0;

			long rowCount = 0;
			long nbRow = 0;

			Exception exception = null;

			ProgEvalContext evalCtx = ctx.EvalContext;

			if (!data.list.IsForceHeader(evalCtx))
			{
				overAllRowCount++;
			}

			if ((data.DataCount == 0) && (data.list.GetDefaultValue(evalCtx) != null))
			{
				renderer.RenderDefaultRow(ctx, data);
			}

			rowCount = 1;
			for (; i < lastIndex; i++)
			{
				try
				{
					ctx.SaveContext();

					bool show = true;
					ValdazaItem item = null;
					object dataObject = null;

					// InitListData advanced the iterator once, so Current is already the first
					// element of the page. The element domain and value are pushed so that column
					// expressions evaluate against this row.
					if (data.isDataBound)
					{
						dataObject = data.DataSourceIterator.Current;
						ctx.CompileContext.PushThisType(data.DataSource.ElementDomain);
						ctx.EvalContext.PushThis(dataObject);
					}
					else if (data.isIntBound)
					{
						ctx.CompileContext.PushThisType(UbiInteger.Int32Domain);
						// In int-bound mode the loop index itself, boxed as Int32, becomes "this".
						ctx.EvalContext.PushThis(UbiInteger.Box(i));
					}
					else
					{
						// In static mode FirstIndex is 1 when item 0 holds the columns, so that
						// column row is never rendered as data.
						item = data.listDesc[i];
					}

					//show
					if (item != null)
					{
						// Only static items carry their own condition; bound rows are always shown
						// here.
						show = item.GetConditionResult(ctx);
					}

					if (show)
					{

						ListHelper.RowData rowData = new ListHelper.RowData();

						rowData.item = item;

						// Example: with hasHeader set, the third position (nbRow 2) gets rowIndex
						// 3, whether or not earlier rows were hidden.
						if (data.hasHeader)
						{
							rowData.rowIndex = nbRow + 1;
						}
						else
						{
							rowData.rowIndex = nbRow;
						}

						rowData.classIndex = overAllRowCount;

						RenderRow(renderer, ctx, rowData, data);

						// The count advances even if RenderRow returns early because of its
						// row-begin condition.
						overAllRowCount++;
					}

					if (data.isDataBound)
					{
						ctx.EvalContext.PopThis();
						ctx.CompileContext.PopThisType();

						if (data.DataSourceIterator != null)
						{
							// The iterator moves on only after the row has been rendered and its
							// "this" values popped, keeping Current aligned with index i.
							data.DataSourceIterator.MoveNext();
						}
					}
					else if (data.isIntBound)
					{
						ctx.EvalContext.PopThis();
						ctx.CompileContext.PopThisType();
					}

					ctx.UndoSaveContext();
				}
				catch (Exception e)
				{
					if (exception == null)
					{
						exception = e;
					}
					ctx.RestoreContext();
				}

				rowCount++;
				nbRow++;
			}

			if (exception != null)
			{
				throw new UbiException(exception, "error while rendering list");
			}
		}

		/// <summary>
		/// The row-begin object, when it is an expression that yields a boolean false, suppresses
		/// the whole row, including RenderRowStart and RenderRowEnd. Otherwise the row is flagged
		/// as header or alternate, and each cell's value or nested element is resolved and passed
		/// to RenderCell.
		/// </summary>
		public static void RenderRow(ListHelper.ListRenderer renderer,
			RenderingContext ctx,
			ListHelper.RowData rowData,
			ListHelper.ListData data)
		{
			int j = 0;
			int nbCols = 0;
			int col = 0;

			ValdazaColumn column = null;
			ValdazaCell cell = null;
			ValdazaRenderElement nextedElement = null;

			ProgEvalContext evalCtx = ctx.EvalContext;

			UbiDomain valueDomain = null;

			object conditionItem = data.list.RowBeginActionObject;
			bool show = true;

			if (conditionItem is UbiExpression)
			{
				object o = ValdazaElement.GetValue(conditionItem, evalCtx);
				if (o is bool)
				{
					show = (bool)o;
				}
			}

			if (!show)
			{
				return;
			}

			// A header row is only possible in static mode without a column container, with a
			// forced header, on the first shown row.
			if ((rowData.classIndex == 0) && (data.Columns == null) && (data.list.IsForceHeader(evalCtx)))
			{
				rowData.isHeader = true;
				rowData.isAlternate = false;
				renderer.RenderRowStart(ctx, rowData, data);
			}
			else
			{
				rowData.isHeader = false;

				// Even classIndex values are flagged alternate. Example: classIndex 1 is not
				// alternate and classIndex 2 is.
				if ((rowData.classIndex % 2) == 0)
				{
					rowData.isAlternate = true;
					renderer.RenderRowStart(ctx, rowData, data);
				}
				else
				{
					rowData.isAlternate = false;
					renderer.RenderRowStart(ctx, rowData, data);
				}
			}

			// Bound rows take their width from the columns, static rows from the item's children,
			// and the width is never less than 1.
			if (data.isDataBound)
			{
				nbCols = data.Columns.ChildrenCount;
			}
			else if (data.isIntBound)
			{
				nbCols = data.Columns.ChildrenCount;
			}
			else if (rowData.item != null)
			{
				nbCols = rowData.item.ChildrenCount;
			}
			else
			{
				nbCols = 0;
			}

			if (nbCols == 0)
			{
				nbCols = 1;
			}

			Exception exception = null;

			// j indexes the item's cells and col indexes the column container. Both advance once
			// per iteration, because the skip path increments col itself before continue bypasses
			// the increment at the loop's end.
			for (j = 0, column = null, cell = null, col = 0; j < nbCols; j++)
			{
				try
				{
					ctx.SaveContext();

					object value = null;
					nextedElement = null;

					if (data.Columns != null)
					{
						column = (ValdazaColumn)(data.Columns.GetChild(col));
					}

					bool showColumnInData = true;

					if (data.isDataBound)
					{
						// A column whose precomputed condition is false is skipped in data-bound
						// mode, and its context changes are rolled back with RestoreContext.
						object o = ((Hashtable)data.ColumnsConditionsResult)[column.GetNameOrId(evalCtx)];

						if (o != null)
						{
							if (!UbiBoolean.Unbox(o))
							{
								showColumnInData = false;
							}
						}
					}

					if (!showColumnInData)
					{
						col++;

						ctx.RestoreContext();
						continue;
					}

					// Value lookup order: bound rows use the column value. Static rows use the
					// cell value, then the cell prompt, or, when there is no cell, the item value
					// and then the item prompt. The domain follows whichever value was chosen.
					if (data.isDataBound || data.isIntBound)
					{
						if (column != null)
						{
							value = column.GetValueObject(evalCtx);
							valueDomain = column.GetValueDomain();
						}
					}
					else if (rowData.item != null)
					{
						cell = rowData.item.GetCell(j);

						if (cell == null)
						{
							value = rowData.item.GetValueObject(evalCtx);
							valueDomain = rowData.item.GetValueDomain();

							if (value == null)
							{
								value = rowData.item.GetPromptValue(evalCtx);
								valueDomain = rowData.item.GetPromptDomain();
							}
						}
						else
						{
							value = cell.GetValueObject(evalCtx);
							valueDomain = cell.GetValueDomain();

							if (value == null)
							{
								value = cell.GetPromptValue(evalCtx);
								valueDomain = cell.GetPromptDomain();
							}
						}
					}

					// With no value, the column, item or cell resource is passed on as a nested
					// element for the renderer to draw.
					if (value == null)
					{
						if (data.isDataBound || data.isIntBound)
						{
							nextedElement = (ValdazaRenderElement)column.GetResource(ctx);
						}
						else if (cell == null && rowData.item != null)
						{
							nextedElement = (ValdazaRenderElement)rowData.item.GetResource(ctx);
						}
						else if (cell != null)
						{
							nextedElement = (ValdazaRenderElement)cell.GetResource(ctx);
						}
					}

					bool showCell = true;

					// A cell's own condition can hide it, but col still advances, so later cells
					// keep their column positions.
					if (cell != null)
					{
						showCell = cell.GetConditionResult(ctx);
					}

					if (showCell)
					{
						CellData cellData = new CellData();
						cellData.column = column;
						cellData.cell = cell;
						cellData.columnIndex = col;
						cellData.value = value;
						cellData.valueDomain = valueDomain;
						cellData.nextedElement = nextedElement;

						renderer.RenderCell(ctx, rowData, cellData, data);
					}

					ctx.UndoSaveContext();
				}

				catch (Exception e)
				{
					ctx.RestoreContext();
					if (exception == null)
					{
						exception = e;
					}
				}

				col++;
			}

			// RenderRowEnd runs even after a failing cell, so the row markup stays balanced before
			// the first error is rethrown.
			renderer.RenderRowEnd(ctx, rowData, data);

			if (exception != null)
			{
				throw new UbiException(exception, "error while rendering list");
			}
		}

		/// <summary>
		/// Pushes the row's "this" type, either the element domain or Int32, so headings evaluate
		/// as they would in rows. It returns without calling the renderer when no column has a
		/// heading, and pops the type on both exits.
		/// </summary>
		public static void RenderHeaders(ListHelper.ListRenderer renderer, RenderingContext ctx, ListData data)
		{
			ProgEvalContext evalCtx = ctx.EvalContext;

			data.hasHeader = true;

			if (data.DataSource != null)
			{
				UbiDomain dataSourceDomain = data.DataSource.ElementDomain;
				ctx.CompileContext.PushThisType(dataSourceDomain);
			}
			else
			{
				ctx.CompileContext.PushThisType(UbiInteger.Int32Domain);
			}

			int i;
			int nbCols = 0;

			if (data.Columns != null)
			{
				nbCols = data.Columns.ChildrenCount;
			}

			bool hasHeading = false;

			for (i = 0; i < nbCols; i++)
			{
				if (((ValdazaColumn)(data.Columns.GetChild(i))).GetHeading(evalCtx) != null)
				{
					hasHeading = true;
				}
			}

			if (!hasHeading)
			{
				ctx.CompileContext.PopThisType();

				return;
			}

			renderer.RenderHeadersStart(ctx, data);

			for (i = 0; i < nbCols; i++)
			{
				ValdazaColumn column = (ValdazaColumn)(data.Columns.GetChild(i));

				bool showColumn = true;

				if (data.isDataBound)
				{
					object o = ((Hashtable)data.ColumnsConditionsResult)[column.GetNameOrId(evalCtx)];

					if (o != null && !UbiBoolean.Unbox(o))
					{
						showColumn = false;
					}
				}

				// columnIndex is the position in the container, so hidden columns leave gaps in
				// the indexes passed to the renderer.
				CellData cellData = new CellData();
				cellData.column = column;
				cellData.columnIndex = i;

				if (showColumn)
				{
					renderer.RenderHeadersCell(ctx, cellData, data);
				}
			}

			renderer.RenderHeadersEnd(ctx, data);

			ctx.CompileContext.PopThisType();
		}

		/// <summary>
		/// Mirrors RenderHeaders, using footer templates instead of headings; unlike RenderHeaders
		/// it leaves hasHeader unchanged.
		/// </summary>
		public static void RenderFooters(ListHelper.ListRenderer renderer, RenderingContext ctx, ListData data)
		{
			ProgEvalContext evalCtx = ctx.EvalContext;

			if (data.DataSource != null)
			{
				UbiDomain dataSourceDomain = data.DataSource.ElementDomain;
				ctx.CompileContext.PushThisType(dataSourceDomain);
			}
			else
			{
				ctx.CompileContext.PushThisType(UbiInteger.Int32Domain);
			}

			int i;
			int nbCols = 0;

			if (data.Columns != null)
			{
				nbCols = data.Columns.ChildrenCount;
			}

			bool hasFootTemplate = false;

			for (i = 0; i < nbCols; i++)
			{
				if (((ValdazaColumn)(data.Columns.GetChild(i))).GetFooter(evalCtx) != null)
				{
					hasFootTemplate = true;
				}
			}

			if (!hasFootTemplate)
			{
				ctx.CompileContext.PopThisType();

				return;
			}

			renderer.RenderFootersStart(ctx, data);

			for (i = 0; i < nbCols; i++)
			{
				ValdazaColumn column = (ValdazaColumn)(data.Columns.GetChild(i));

				bool showColumn = true;

				if (data.isDataBound)
				{
					object o = ((Hashtable)data.ColumnsConditionsResult)[column.GetNameOrId(evalCtx)];

					if (o != null && !UbiBoolean.Unbox(o))
					{
						showColumn = false;
					}
				}

				CellData cellData = new CellData();
				cellData.column = column;
				cellData.columnIndex = i;


				if (showColumn)
				{
					renderer.RenderFootersCell(ctx, cellData, data);
				}
			}

			renderer.RenderFootersEnd(ctx, data);

			ctx.CompileContext.PopThisType();
		}

		/// <summary>
		/// Chooses the binding mode, fills the column container and row range, sets up the paging
		/// state and the data source iterator when data-bound, and precomputes column conditions.
		/// With ignoreNavigator set, the whole filtered source is used instead of the current page.
		/// </summary>
		public static ListData InitListData(RenderingContext ctx, valdaza_listBase list, bool ignoreNavigator)
		{
			ListData data = new ListData();

			ValdazaList listDesc = (ValdazaList)list.GetResource(ctx);

			data.list = list;

			data.Columns = null;

			ProgEvalContext evalCtx = ctx.EvalContext;

			data.hasHeader = list.GetForceHeader(evalCtx);

			if (list.IsDatabound)
			{
				data.isDataBound = true;
			}

			if (list.IsIntBound)
			{
				data.isIntBound = true;
			}

			data.FirstIndex = 0;
			data.LastIndex = 0;
			data.DataSource = null;

			if (data.isDataBound)
			{
				data.Columns = listDesc;

				data.DataSource = (UbiDatasource)list.GetDataSource(ctx);

				if (data.DataSource != null)
				{
					data.ListState = UpdateState(ctx, list, list.Navigator, data, ignoreNavigator);
					data.MaxPageNumber = GetMaxPageNumber(ctx, list, data.ListState, data.DataSource);

					if (list.Navigator != null && !ignoreNavigator)
					{
						// Page length. Example: with 25 items and a page size of 10, page 2 gives
						// 25 / 10 = 2, which matches, so LastIndex is 25 % 10 = 5, and page 0 gets
						// 10. With 8 items, page 0 matches at once and gets 8 % 10 = 8.
						if (data.DataSource.Count / data.ListState.NbItemsByPage == data.ListState.CurrentPage)
						{
							data.LastIndex = data.DataSource.Count % data.ListState.NbItemsByPage;
						}
						else if (data.DataSource.Count <= data.ListState.NbItemsByPage)
						{
							data.LastIndex = data.DataSource.Count;
						}
						else
						{
							data.LastIndex = data.ListState.NbItemsByPage;
						}

						// The page iterator is advanced once so that Current is valid when
						// RenderRows first reads it.
						data.DataSourceIterator = data.DataSource.GetPageIterator(data.ListState.CurrentPage, data.ListState.NbItemsByPage, data.ListState.NbItemsByPage);
						data.DataSourceIterator.MoveNext();
					}
					else
					{
						data.FirstIndex = 0;

						// Without paging, the row count is the item count divided by the list's
						// column number. Example: 12 items and 3 give 4 rows, and a number of 0 or
						// less gives no rows.
						int number = list.GetNumberColunm();
						if (number > 0)
						{
							data.LastIndex = data.DataSource.Count / number;
						}
						else
						{
							data.LastIndex = 0;
						}

						data.DataSourceIterator = data.DataSource.GetPageIterator(data.FirstIndex, data.LastIndex, data.LastIndex);
						data.DataSourceIterator.MoveNext();
					}
				}
				else
				{
					// Without a data source only a temporary state carrying the page size is kept,
					// and the range stays empty, so DataCount is 0.
					data.ListState = new ValdazaListState("temp");

					int temp_NbItemsByPage = ctx.Session.NbItemsByPage;

					if (list.Navigator != null)
					{
						temp_NbItemsByPage = UbiInteger.Parse(list.Navigator.NbItemsByPage, ctx.Session.NbItemsByPage);
					}

					data.ListState.NbItemsByPage = temp_NbItemsByPage;
				}
			}
			else if (data.isIntBound)
			{
				data.Columns = listDesc;

				// Both bounds are parsed from list expressions, and LastIndex is exclusive because
				// RenderRows loops while i < LastIndex.
				data.FirstIndex = UbiInteger.Parse(list.GetFirstIndex(evalCtx));
				data.LastIndex = UbiInteger.Parse(list.GetLastIndex(evalCtx));
			}
			else
			{
				// In static mode, a first item that holds a column becomes the column container,
				// and rows start after it.
				ValdazaItem items = listDesc[0];

				if (items != null)
				{
					if (items.GetColumn(0) != null)
					{
						data.Columns = items;
						data.FirstIndex++;
					}
				}

				data.LastIndex = listDesc.ChildrenCount;
			}

			data.DataCount = (data.LastIndex - data.FirstIndex);

			data.ColumnsConditionsResult = new UbiHashtable();

			// Column conditions are evaluated once, with "this" set to null and the same "this"
			// type that rows use. The finally block pops the type under the same condition that
			// pushed it.
			if (data.Columns != null)
			{
				if ((data.isDataBound) && (data.DataSource != null))
				{
					UbiDomain dataSourceDomain = data.DataSource.ElementDomain;
					ctx.CompileContext.PushThisType(dataSourceDomain);
				}
				else if (data.isIntBound)
				{
					ctx.CompileContext.PushThisType(UbiInteger.Int32Domain);
				}

				evalCtx.PushThis(null);

				try
				{
					IEnumerator ie = data.Columns.GetChildrenEnumerator();
					while (ie.MoveNext())
					{
						ValdazaColumn col = ((ValdazaColumn)ie.Current);

						bool conditionResult = col.GetConditionResult(ctx);
						((Hashtable)data.ColumnsConditionsResult)[col.GetNameOrId(evalCtx)] = UbiBoolean.Box(conditionResult);
					}
				}
				finally
				{
					ctx.EvalContext.PopThis();

					if ((data.isDataBound) && (data.DataSource != null) || data.isIntBound)
					{
						ctx.CompileContext.PopThisType();
					}
				}
			}

			return data;
		}


		/// <summary>
		/// Looks up the paging and sort state stored for this list name and data source key,
		/// creating and storing it on first load. It then sorts the data source by the current sort
		/// column and places the popup page. When the context asks for a reset, the page and sort
		/// are reset. Returns null without a data source.
		/// </summary>
		public static ValdazaListState UpdateState(RenderingContext ctx, valdaza_listBase list, valdaza_navigator navigator, ListData data, bool ignoreNavigator)
		{
			if (data.DataSource == null)
			{
				return null;
			}

			ProgEvalContext evalCtx = ctx.EvalContext;

			string datasourceKey = valdaza_listBase.GetSecondaryKey(evalCtx, data.DataSource);
			string listKey = list.GetNameOrId(evalCtx);

			ValdazaListState state = (ValdazaListState)ctx.Session.StateManager.GetWidgetState(ctx, listKey, datasourceKey);
			bool isFirstLoad = false;

			int nbItemsByPage = ctx.Session.NbItemsByPage;

			// Page size starts at the session default, and a navigator argument overrides it by
			// parsing its NbItemsByPage with the session default as fallback.
			if (navigator != null)
			{
				nbItemsByPage = UbiInteger.Parse(navigator.NbItemsByPage, ctx.Session.NbItemsByPage);
			}


			if (state == null)
			{
				state = new ValdazaListState(listKey);

				//CurrentPage
				state.CurrentPage = 0;


				//NbItemsPerPage

				if (!ignoreNavigator)
				{
					valdaza_navigator listNavigator = list.Navigator;

					if (listNavigator != null)
					{
						// Applies only on first load, and only when the navigator is not ignored.
						nbItemsByPage = listNavigator.GetNbItemsByPage(evalCtx);

						// A zero or negative navigator value means no usable page size, and the
						// session default is used instead.
						if (nbItemsByPage <= 0)
						{
							nbItemsByPage = ctx.Session.NbItemsByPage;
						}
					}
				}

				state.NbItemsByPage = nbItemsByPage;

				isFirstLoad = true;

				state.CurrentSortColumn = _getCurrentColumnSort(evalCtx, data);

				ctx.Session.StateManager.PutWigetState(ctx, listKey, datasourceKey, state);
			}

			UbiDomain dataSourceDomain = data.DataSource.ElementDomain;
			ctx.CompileContext.PushThisType(dataSourceDomain);


			// -1 means no sort column. Otherwise the index selects a child of the column
			// container.
			int sortIndex = state.CurrentSortColumn;

			if (sortIndex != -1)
			{
				// '-' first : desc
				// no '-' : asc

				bool reverse = state.CurrentSortOrder;
				string columnSort = ((ValdazaColumn)data.Columns.GetChild(sortIndex)).GetSort();

				if (columnSort != null)
				{
					// A sort spec without a leading sign is treated as ascending. When reversed,
					// every '+' and '-' is swapped through a '*' placeholder. Example:
					// "+name-date" becomes "-name+date".
					if ((columnSort[0] != '+') && (columnSort[0] != '-'))
					{
						columnSort = "+" + columnSort;
					}

					if (reverse)
					{
						columnSort = columnSort.Replace('-', '*');
						columnSort = columnSort.Replace('+', '-');
						columnSort = columnSort.Replace('*', '+');
					}

					try
					{
						// A failed sort is logged, and the unsorted data source stays in use.
						data.DataSource = data.DataSource.SortedBy(columnSort);
					}
					catch (Exception e)
					{
						UbiLog.Exception(e);
					}
				}
			}

			if (isFirstLoad)
			{
				_setPopupPage(ctx, list, nbItemsByPage, data, state);
			}

			// Matches the push made before sorting. The popup page was placed while the element
			// type was active.
			ctx.CompileContext.PopThisType();

			// On reset the page returns to 0, the default sort column is recomputed, the sort
			// order is reset and the popup page is placed again.
			if (ctx.checkAndResetState(state, list.GetNoState()))
			{
				state.CurrentPage = 0;

				state.DefaultSortColumn = _getCurrentColumnSort(evalCtx, data);
				state.ResetSortOrder();

				_setPopupPage(ctx, list, nbItemsByPage, data, state);

			}

			return state;
		}

		/// <summary>
		/// In popup mode with an open popup sub-session context, finds the row whose key column
		/// matches the popup source value and moves to its page. Example: a match at index 23 with
		/// a page size of 10 sets page 2.
		/// </summary>
		private static void _setPopupPage(RenderingContext ctx, valdaza_listBase list, int nbItemsByPage, ListData data, ValdazaListState state)
		{
			ValdazaSubSessionPopupContext popCtx = (ValdazaSubSessionPopupContext)ctx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), false);

			if (popCtx == null)
			{
				return;
			}

			string popupKeyVal = popCtx.PopupSourceValue;

			if (list.PopupMode && popupKeyVal != null && data.DataSource != null && data.Columns != null)
			{
				UbiExpression keyExp = ((ValdazaColumn)data.Columns.SearchElementByName(ctx.CompileContext, ctx.EvalContext, list.PopupInSubContext)).GetValueExp();

				if (keyExp == null)
				{
					return;
				}

				int currentPage = data.DataSource.MatchObject(keyExp, ctx.EvalContext, popupKeyVal, true) / nbItemsByPage;
				state.CurrentPage = currentPage;
			}
		}

		/// <summary>
		/// Returns the index of the first column marked as default sort, or -1 when there is none.
		/// </summary>
		private static int _getCurrentColumnSort(ProgEvalContext evalCtx, ListData data)
		{
			int index = 0;
			IEnumerator ie = data.Columns.GetChildrenEnumerator();

			while (ie.MoveNext())
			{
				if (((ValdazaColumn)ie.Current).GetIsDefaultSort())
				{
					return index;
				}
				index++;
			}

			return -1;
		}

		/// <summary>
		/// Returns the page count, rounded up and at least 1, and pulls CurrentPage back onto the
		/// last page. Example: 25 items at 10 per page give (24 / 10) + 1 = 3, so a CurrentPage of
		/// 5 becomes 2; 0 items give 1.
		/// </summary>
		public static int GetMaxPageNumber(RenderingContext ctx, valdaza_listBase list, ValdazaListState listState, UbiDatasource dataSource)
		{
			int i = -1;

			if (list != null && listState != null)
			{
				if (dataSource.Count <= listState.NbItemsByPage)
				{
					i = 1;
				}
				else
				{
					i = ((dataSource.Count - 1) / listState.NbItemsByPage) + 1;
				}

				if (i < 1)
				{
					i = 1;
				}

				if (listState.CurrentPage + 1 > i)
				{
					listState.CurrentPage = i - 1;
				}
			}

			return i;
		}
	}
}
