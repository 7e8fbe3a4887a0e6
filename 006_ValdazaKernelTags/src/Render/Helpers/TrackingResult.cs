/*
 * Defines a two-valued enum of tracking result modes, NoAction and AddToRenderResult, with a
 * domain for values of that type. It also defines TrackingResult, which pairs an optional result
 * string with a mode; neither can change after construction because both setters are private.
 */
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	#region
	public sealed class TrackingResultModeEnum : UbiEnum
	{
		TrackingResultModeEnum(int i, string sqlValue)
			: base(i, sqlValue)
		{
		}

		public static readonly TrackingResultModeEnum NoAction = new TrackingResultModeEnum(1, "NoAction");
		public static readonly TrackingResultModeEnum AddToRenderResult = new TrackingResultModeEnum(2, "AddToRenderResult");
		/// <summary>
		/// The domain is built over this enum type with UbiString.DefaultDomain as its base.
		/// </summary>
		public static readonly UbiEnum.Domain DefaultDomain = new UbiEnum.Domain(typeof(TrackingResultModeEnum), true, UbiString.DefaultDomain);
	}

	public class TrackingResult
	{
		public TrackingResultModeEnum Mode { get; private set; }
		public string Result { get; private set; }

		public TrackingResult(string result, TrackingResultModeEnum mode)
		{
			this.Result = result;
			this.Mode = mode;
		}

		/// <summary>
		/// Leaves Result null, for modes that carry no result text.
		/// </summary>
		public TrackingResult(TrackingResultModeEnum mode)
		{
			this.Mode = mode;
		}
	}
	#endregion
}
