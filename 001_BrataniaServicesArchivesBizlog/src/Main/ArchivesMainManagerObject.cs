/*
 * Acts as the root main manager of the Archives domain, created only through its nested Factory,
 * which marks its model as root. InitMainManager registers a Bratania sub-manager through a
 * creation callback, then builds the archive manager from the world's archive model, runs an empty
 * hook and finally calls the base initialization. The properties expose both managers, and
 * ReleaseMemory releases the base state before the archive manager's.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Model.Archive;

namespace Bratania.Services.Archives.Bizlog.Main
{
	[System.Serializable]
	public sealed class ArchivesMainManagerObject	: SbfBaseMainManager
		, IArchivesMainManager
	{
		private Bratania.Shell.Bizlog.Main.BrataniaMainManagerObject _importedBrataniaMainManagerObject;
		private Bratania.Services.Archives.Bizlog.Archive.ArchiveManagerObject _archiveManager;

		/// <summary>
		/// Private, so new instances come only from Factory.NewInstance.
		/// </summary>
		private ArchivesMainManagerObject(Factory factory, UbiMainManager mainManager) : base(factory, mainManager) { }

		public override void InitMainManager() 
		{   
			// Both fields are set before base.InitMainManager runs, so BrataniaMainManager and
			// ArchiveManager are non-null by then. The Bratania sub-manager is registered before the
			// archive manager is created.
			_importedBrataniaMainManagerObject = RegisterSubMainManager<Bratania.Shell.Bizlog.Main.BrataniaMainManagerObject>(() =>
					((Bratania.Shell.Bizlog.Main.BrataniaMainManagerObject)(World.BrataniaWorld.MainManagerModel.NewInstance(this)))
				); 
			_archiveManager = (Bratania.Services.Archives.Bizlog.Archive.ArchiveManagerObject)(World.ArchiveModel.NewInstance(this)); 
			// This hook is empty, so the base initialization runs directly after the archive
			// manager is built.
			ConstructorUserCode(); 
			base.InitMainManager(); 
		}

		#region PropertyValue

		#region Get Set

		#region Public

		/// <summary>
		/// This property and the next return the same field: one as the interface, the other as the
		/// concrete type for internal callers.
		/// </summary>
		public IArchiveManager ArchiveManager { get { return _archiveManager; } }
		public Bratania.Services.Archives.Bizlog.Archive.ArchiveManagerObject ArchiveManagerObject { get { return _archiveManager; } }
		public Bratania.Shell.Model.Main.IBrataniaMainManager BrataniaMainManager { get { return _importedBrataniaMainManagerObject; } }

		#endregion Public
	  
		#endregion Get Set

		#endregion PropertyValue

		#region Helpers

		#region Internal

		/// <summary>
		/// This hides the base World property with a typed cast, giving access to ArchiveModel and
		/// BrataniaWorld.
		/// </summary>
		internal ArchivesWorld World { get { return (ArchivesWorld)(base.World); } }

		#endregion Internal

		public override void ReleaseMemory() 
		{ 
			// The base state is released first, then the archive manager held by this object.
			base.ReleaseMemory(); 
 
			((UbiBaseObject)_archiveManager).ReleaseMemory(); 
		}

		#endregion Helpers

		#region UserCode

		private void ConstructorUserCode()
		{

		}

		#endregion UserCode

		#region Factory
		[System.Serializable]
		public sealed class Factory : ArchivesMainManagerModel
		{
			/// <summary>
			/// The model is registered under the interface name "IArchivesMainManager" and flagged
			/// as the root model.
			/// </summary>
			public Factory(ArchivesModel model) : base(model, typeof(ArchivesMainManagerObject), "IArchivesMainManager") { SetIsRoot(); ConstructorUserCode(); }

			/// <summary>
			/// The factory passes itself as the model, so every instance shares this factory.
			/// </summary>
			public override UbiBaseObject NewInstance(UbiMainManager mainManager) { return new ArchivesMainManagerObject(this, mainManager); }

			#region UserCode

			private void ConstructorUserCode() {  }

			#endregion UserCode
		}
		#endregion Factory
	}
}
