using System;
using Bratania.Shell.Model.Main;
using Valdera.Proxy.Main;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The client of the shell's remote service, which the services' relays import.
	/// </summary>
	public class BrataniaRelay : SbfRelay
	{
		public BrataniaRelay()
			: base(BrataniaWorld.Instance, "Bratania.Shell")
		{
		}

		public override Type RemoteInterface
		{
			get { return typeof(IBrataniaRemoteService); }
		}
	}
}
