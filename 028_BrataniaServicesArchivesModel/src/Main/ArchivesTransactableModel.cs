using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// Base of the archives models: every object is identified by its InstanceId, the primary
	/// key IdxPrimaryKey.
	/// </summary>
	[Serializable]
	public abstract class ArchivesTransactableModel : UbiBaseObject.Factory
	{
		public readonly UbiProperty InstanceIdProperty;

		protected ArchivesTransactableModel( UbiBaseWorld world, Type type, string name, string externalName )
			: base( world, type, name, externalName )
		{
			InstanceIdProperty = new UbiProperty( this, "InstanceId", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.Key );
			MakePrimaryKey( "IdxPrimaryKey", new UbiProperty[] { InstanceIdProperty } );
		}
	}
}
