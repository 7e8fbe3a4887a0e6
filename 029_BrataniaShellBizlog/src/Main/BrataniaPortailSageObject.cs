using System;
using System.Net;
using Bratania.Shell.Model.Shared;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The process of the portal: how the shell reaches it through the machine's web proxy.
	/// </summary>
	public class BrataniaPortailSageObject : IBrataniaPortailSage
	{
		public BrataniaPortailSageObject(IBrataniaSharedManager manager)
		{
			Manager = manager;
		}

		public IBrataniaSharedManager Manager { get; private set; }

		/// <summary>
		/// The web proxy of the machine for the address; null when the address is reached
		/// directly.
		/// </summary>
		public IWebProxy GetWebProxy(string adresse)
		{
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			if (proxy == null || String.IsNullOrEmpty(adresse) || proxy.IsBypassed(new Uri(adresse)))
			{
				return null;
			}
			return proxy;
		}

		public void CacheInitialized()
		{
		}
	}
}
