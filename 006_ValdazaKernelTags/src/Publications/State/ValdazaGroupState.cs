/*
 * Per-widget group state that takes the current and default paper names from the session's open
 * group context when that context's Source equals the widget name. A null name in the context
 * leaves the property as it was.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public sealed class ValdazaGroupState : ValdazaState
	{
		private string _widget_name;
		private bool _hasChange;
		private IGroup _group;

		public ValdazaGroupState(IGroup group, string widget_name)
		{
			this._widget_name = widget_name;
			this._group = group;
		}

		public int Init(ValdazaSession session, string widget_name)
		{
			ValdazaSubSessionStateGroupModContext subSessContext = (ValdazaSubSessionStateGroupModContext) session.GetOpenContext(typeof(ValdazaSubSessionStateGroupModContext), false);

			this._hasChange = false;
			if (subSessContext != null)
			{
				if (subSessContext.Source.Equals(widget_name))
				{
					if (subSessContext.CurrentPaper != null)
					{
						this.CurrentPaper = subSessContext.CurrentPaper;
						this._hasChange = true;
					}
					if(subSessContext.DefaultPaper != null)
					{
						this.DefaultPaper = subSessContext.DefaultPaper;
						this._hasChange = true;
					}
					// After a match CurrentPaper is never null and falls back to an empty string.
					// This fallback does not set the change flag, and DefaultPaper gets no such
					// fallback.
					if(this.CurrentPaper == null)
					{
						this.CurrentPaper = "";
					}

					// Any match returns STATE_UPDATE, whether or not a value changed.
					return (StateManager.STATE_UPDATE);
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

		public string CurrentPaper { get; set; }

	    public string DefaultPaper { get; set; }
	}
}
