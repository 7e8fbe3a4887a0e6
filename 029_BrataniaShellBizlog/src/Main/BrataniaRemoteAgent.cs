using System;
using Bratania.Shell.Model.Main;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The shell's remote agent, which a service's agent registers as its sub agent: it serves
	/// the objects of the shell's main manager that the service works with.
	/// </summary>
	public class BrataniaRemoteAgent : SbfRemoteAgent
	{
		public BrataniaRemoteAgent(IBrataniaMainManager mainManager)
		{
			MainManager = (UbiMainManager)mainManager;
		}
	}
}
