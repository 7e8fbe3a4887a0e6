/*
 * Request-scoped context that reads six integer arguments for a frame edit; ValdazaFrameState.Init
 * later copies every value other than -1.
 */
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Connector;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public class ValdazaSubSessionStateFrameModContext : ValdazaSubSessionStateModContext
	{
		public ValdazaSubSessionStateFrameModContext()
		{
		}

		public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
		{
			// A null default marks an absent argument, which leaves the property at -1.
			string px = req.StringArg("__valdaza_px", null);
			string py = req.StringArg("__valdaza_py", null);
			string sx = req.StringArg("__valdaza_sx", null);
			string sy = req.StringArg("__valdaza_sy", null);
			string ic = req.StringArg("__valdaza_ic", null);
			string pf = req.StringArg("__valdaza_pf", null);

			if(px != null)
			{
				// Parsing goes through UbiInteger.Parse, so a posted value of "-1" ends up
				// identical to an absent argument.
				this.Px = UbiInteger.Parse(px);
			}
			
			if(py != null)
			{
				this.Py = UbiInteger.Parse(py);
			}

			if(sx != null)
			{
				this.Sx = UbiInteger.Parse(sx);
			}
			
			if(sy != null)
			{
				this.Sy = UbiInteger.Parse(sy);
			}
						
			if(ic != null)
			{
				this.Ic = UbiInteger.Parse(ic);
			}
			
			if(pf != null)
			{
				this.Pf = UbiInteger.Parse(pf);
			}
		}

		/// <summary>
		/// -1 is the "not sent" marker for all six values.
		/// </summary>
		public int Px { get; set; } = -1;

		public int Py { get; set; } = -1;

		public int Sx { get; set; } = -1;

		public int Sy { get; set; } = -1;

		public int Ic { get; set; } = -1;

		public int Pf { get; set; } = -1;
    }
}
