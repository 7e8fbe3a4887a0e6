/*
 * Per-widget frame state that picks up position and size edits posted for one widget. Init looks
 * up the session's open ValdazaSubSessionStateFrameModContext. When that context's Source equals
 * the given widget name, each value that is not -1 overwrites the matching property and sets the
 * change flag; the other properties keep their prior values.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public sealed class ValdazaFrameState : ValdazaState
	{
		private string _widget_name;
		private bool _hasChange;
		private IFrame _frame;

		public ValdazaFrameState(IFrame frame, string widget_name)
		{
			this._widget_name = widget_name;
			this._frame = frame;
		}

		public int Init(ValdazaSession session, string widget_name)
		{
			ValdazaSubSessionStateFrameModContext subSessContext = (ValdazaSubSessionStateFrameModContext) session.GetOpenContext(typeof(ValdazaSubSessionStateFrameModContext), false);

			// Cleared first so HasChange reports only what this Init call applied.
			this._hasChange = false;
			if (subSessContext != null)
			{
				if (subSessContext.Source.Equals(widget_name))
				{
					// -1 is the context's default for a request argument that was absent.
					if (subSessContext.Px != -1)
					{
						this.Px = subSessContext.Px;
						this._hasChange = true;
					}
					if (subSessContext.Py != -1)
					{
						this.Py = subSessContext.Py;
						this._hasChange = true;
					}
					if (subSessContext.Sx != -1)
					{
						this.Sx = subSessContext.Sx;
						this._hasChange = true;
					}
					if (subSessContext.Sy != -1)
					{
						this.Sy = subSessContext.Sy;
						this._hasChange = true;
					}
					if (subSessContext.Pf != -1)
					{
					    this.Pf = subSessContext.Pf;
					    this._hasChange = true;
					}
					if (subSessContext.Ic != -1)
					{
						this.Ic = subSessContext.Ic;
						this._hasChange = true;
					}
					
					// Returned on any matching Source, even when all six values were -1 and
					// nothing changed. A missing context or a different widget gives STATE_NONE.
					return (StateManager.STATE_UPDATE_NORENDER);
				}
			}

			return StateManager.STATE_NONE;
		}

		public string Key
		{
			get
			{
				return "";
			}
		}

		public bool HasChange()
		{
			return this._hasChange;
		}

		public int Px { get; set; } 

		public int Py { get; set; }

		public int Sx { get; set; }
		 
		public int Sy { get; set; }

		public int Ic { get; set; }

		public int Pf { get; set; }   
	}
}
