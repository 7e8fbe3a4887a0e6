using System;
using Bratania.Services.Archives.Model.Archive;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// The world of the archives service: its managers' models and its root, the main manager.
	/// The Bizlog's world (ArchivesWorld) is the one instance, stored in Instance by its static
	/// constructor.
	/// </summary>
	[Serializable]
	public abstract class ArchivesModel : UbiBaseWorld
	{
		protected ArchivesModel()
			: base( "Archives", "1" )
		{
		}

		/// <summary>
		/// The world of the running Bizlog; null in a process that has none.
		/// </summary>
		public static ArchivesModel Instance { get; protected set; }

		public abstract ArchiveManagerModel ArchiveModel { get; }

		public abstract ArchivesMainManagerModel MainManagerModel { get; }

		/// <summary>
		/// Checks the world once its factories exist and its version is set.
		/// </summary>
		protected void Verify()
		{
			if( ArchiveModel == null || MainManagerModel == null || BizlogMetaModelVersion <= 0 )
			{
				throw new Valdera.Kernel.Core.UbiException( "The Archives world is incomplete" );
			}
			EndWorldDefinition();
		}
	}
}
