using System;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// Model of the archives main manager, the root of the world's objects.
	/// </summary>
	[Serializable]
	public abstract class ArchivesMainManagerModel : SbfBaseMainManager.Factory
	{
		protected ArchivesMainManagerModel( ArchivesModel model, Type type, string name )
			: base( model, type, name )
		{
		}
	}
}
