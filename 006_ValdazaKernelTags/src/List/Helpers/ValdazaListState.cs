/*
 * Holds one list widget's paging and sorting state and updates it from the request values that
 * ValdazaSubSessionStateListModContext collected. Init finds that context in the session and
 * copies into this state each value that is not -1. The CurrentSortColumn setter keeps a boolean
 * order flag per column in _sortOrder, and that flag flips when the same column is chosen again.
 * Key combines page, order and column into one string. For example, page 3 with order true on
 * column 2 gives "3#+2".
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.List.Helpers {
	public sealed class ValdazaListState : ValdazaState
	{
		private string _widget_name;

		private int _currentSortColumn;

		private bool _hasChange;

		public int CurrentPage
		{
			get;
			set;
		}

		public int NbItemsByPage
		{
			get;
			set;
		}

		/// <summary>
		/// Maps a column index to UbiBoolean.True or UbiBoolean.False, the order last chosen for
		/// that column. A column with no entry reads as false.
		/// </summary>
		public UbiHashtable _sortOrder;

		/// <summary>
		/// Every value starts at -1, meaning not set, so the Key of a fresh state is "-1#--1".
		/// </summary>
		public ValdazaListState(string widget_name) : base()
		{
			_widget_name = widget_name;
			_currentSortColumn = -1;
			_sortOrder = new UbiHashtable();
			CurrentPage = -1;
			NbItemsByPage = -1;
		}

		public int Init(ValdazaSession session, string widget_name)
		{
			ValdazaSubSessionStateListModContext sdaStateCtx = (ValdazaSubSessionStateListModContext)(ValdazaSubSessionStateListModContext)session.GetOpenContext(typeof(ValdazaSubSessionStateListModContext), false);
			// With no such context open in the session, the page is reset to 0 and STATE_NONE is
			// returned, and sort and page size stay as they were.
			if (sdaStateCtx == null)
			{
                CurrentPage = 0;
                return StateManager.STATE_NONE;
			}
			// A context collected for another widget leaves this state untouched.
			if (!sdaStateCtx.Source.Equals(widget_name))
			{
               return StateManager.STATE_NONE;
			}

			// _hasChange is reset only on this path. STATE_UPDATE is still returned when all three
			// values are -1 and nothing was copied.
			_hasChange = false;

			int pageNum = sdaStateCtx.CurrentPage;
			int sortCol = sdaStateCtx.Column;
			int nbItemsByPage = sdaStateCtx.NbItemsByPage;
			if (pageNum != -1)
			{
				CurrentPage = pageNum;
				_hasChange = true;
			}

			if (sortCol != -1)
			{
				// This goes through the setter, so a request that names the current sort column
				// again flips that column's order.
				CurrentSortColumn = sortCol;
				_hasChange = true;
			}

			if (nbItemsByPage != -1)
			{
				// Page sizes below 1, such as 0 or -3, become 1. The value -1 never reaches this
				// point.
				if(nbItemsByPage < 1)
				{
					nbItemsByPage = 1;
				}
				NbItemsByPage = nbItemsByPage;
				_hasChange = true;
			}

			return StateManager.STATE_UPDATE;
		}

		public string Key
		{
			get
			{
				StringBuilder strSb = new StringBuilder(50);
				strSb.Append(this.CurrentPage);
				strSb.Append("#");
				if(CurrentSortOrder)
				{
					strSb.Append("+");
				}
				else
				{
					strSb.Append("-");
				}
				strSb.Append(_currentSortColumn);
				return strSb.ToString();
			}
		}
		public bool HasChange()
		{
			return _hasChange;
		}

		public int CurrentSortColumn
		{
			get
			{
				return _currentSortColumn;
			}
			set
			{
                object val = UbiBoolean.False;
                // Choosing a different column stores False for it. Choosing the current column
                // again flips its flag, and a missing entry counts as False. Trace with current
                // column 2 and no entry: setting 2 stores False, setting 2 again stores True, and
                // setting 4 stores False for 4 and makes 4 current.
                if (value == _currentSortColumn)
                {
                    val = _sortOrder[value];
                    if (val == null)
                    {
                        val = UbiBoolean.False;
                    }
                    else
                    {
                        // This is a reference comparison, and this setter only ever stores the
                        // UbiBoolean.True and UbiBoolean.False instances.
                        if (val == UbiBoolean.True)
                        {
                            val = UbiBoolean.False;
                        }
                        else
                        {
                            val = UbiBoolean.True;
                        }
                    }
                }
                _sortOrder[value] = val;
                _currentSortColumn = value;
             }
        }

		/// <summary>
		/// Sets the column without reading or writing _sortOrder, so unlike CurrentSortColumn it
		/// never flips an order.
		/// </summary>
		public int DefaultSortColumn
		{
			set
			{
				_currentSortColumn = value;
			}
		}

		public void ResetSortOrder()
		{
			_sortOrder.Clear();
		}

		public bool CurrentSortOrder
		{
			get
			{
                object val = _sortOrder[_currentSortColumn];
                if (val == null)
                {
                    return false;
                }
                else
                {
                    return UbiBoolean.Unbox(val);
                }
            }
		}
	}
}
