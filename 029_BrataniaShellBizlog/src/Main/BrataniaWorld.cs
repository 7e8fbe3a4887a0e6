using System;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The world of the shell: its main manager, its shared manager, and the event log and the
	/// logins it keeps. A service's world imports it, so its tables live in the service's
	/// database.
	/// </summary>
	public sealed class BrataniaWorld : UbiBaseWorld
	{
		private static readonly BrataniaWorld _instance = new BrataniaWorld();

		private BrataniaWorld()
			: base("Bratania", "1")
		{
			MainManagerModel = new BrataniaMainManagerObject.Factory(this);
			SharedManagerModel = new BrataniaSharedManagerObject.Factory(this);
			EventLogModel = new BrataniaEventLogObject.Factory(this);
			LoginModel = new BrataniaLoginObject.Factory(this);
			BizlogMetaModelVersion = 1;
			EndWorldDefinition();
		}

		public static BrataniaWorld Instance
		{
			get { return _instance; }
		}

		public BrataniaMainManagerObject.Factory MainManagerModel { get; private set; }

		public BrataniaSharedManagerObject.Factory SharedManagerModel { get; private set; }

		public BrataniaEventLogObject.Factory EventLogModel { get; private set; }

		public BrataniaLoginObject.Factory LoginModel { get; private set; }
	}
}
