/*
 * Per-widget paper state that copies the current heading name from the session's open paper
 * context when its Source equals the widget name. It returns STATE_UPDATE on a match and
 * STATE_NONE otherwise.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public sealed class ValdazaPaperState : ValdazaState
	{
		private string _widget_name;
		private bool _hasChange;
		private IPaper _paper;

		public ValdazaPaperState(IPaper paper, string widget_name)
		{
			this._widget_name = widget_name;
			this._paper = paper;
		}

		public int Init(ValdazaSession session, string widget_name)
		{
			ValdazaSubSessionStatePaperModContext subSessContext = (ValdazaSubSessionStatePaperModContext) session.GetOpenContext(typeof(ValdazaSubSessionStatePaperModContext), false);

			this._hasChange = false;
			if (subSessContext != null)
			{
				if (subSessContext.Source.Equals(widget_name))
				{	
					if (subSessContext.CurrentHeading != null)
					{
						this.CurrentHeading = subSessContext.CurrentHeading;
						this._hasChange = true;
					}
					// Turns a still-null heading into an empty string on a match without marking a
					// change, so readers never see null after a matching Init.
					if(this.CurrentHeading == null)
					{
						this.CurrentHeading = "";
					}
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

		public string CurrentHeading { get; set; }
	}
}
