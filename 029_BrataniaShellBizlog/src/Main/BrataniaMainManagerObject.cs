using System;
using Bratania.Shell.Model.Main;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The shell's main manager, which a service's main manager registers as its sub main
	/// manager: it works on that service's cache.
	/// </summary>
	[Serializable]
	public sealed class BrataniaMainManagerObject : SbfBaseMainManager, IBrataniaMainManager
	{
		private BrataniaSharedManagerObject _sharedManager;

		private BrataniaMainManagerObject(Factory factory, UbiMainManager mainManager)
			: base(factory, mainManager)
		{
		}

		public override void InitMainManager()
		{
			_sharedManager = (BrataniaSharedManagerObject)BrataniaWorld.Instance.SharedManagerModel.NewInstance(this);
			base.InitMainManager();
		}

		public IBrataniaSharedManager SharedManager
		{
			get { return _sharedManager; }
		}

		[Serializable]
		public sealed class Factory : SbfBaseMainManager.Factory
		{
			internal Factory(BrataniaWorld world)
				: base(world, typeof(BrataniaMainManagerObject), "IBrataniaMainManager")
			{
			}

			public override UbiBaseObject NewInstance(UbiMainManager mainManager)
			{
				return new BrataniaMainManagerObject(this, mainManager);
			}
		}
	}
}
