/*
 * Describes the stored shape of an archive authorization record. The constructor creates nine
 * properties against this model, makes Seed the secondary key and names the table
 * ArchiveAuthorization. Unlike the application model, it declares no indexes and sets no default
 * values. Every sized string column except Seed is built with true as the last domain argument.
 * The typed NewCollection pair and the registration key follow the same pattern as the other
 * archive models.
 */
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
using CmpEnum = Valdera.Kernel.Core.UbiString.Domain.CmpEnum;
using CharConstraintEnum = Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>Base Model corresponding to the ArchiveAuthorization Class: l'autorisation de scellement d'une archive donnée par le portail.</summary>
	[Serializable]
	public abstract class ArchiveAuthorizationModel : ArchivesTransactableModel
	{
		public readonly UbiProperty AuthorizationInfoProperty;
		public readonly UbiProperty PortalLoginProperty;
		public readonly UbiProperty OperationKeyProperty;
		public readonly UbiProperty SeedProperty;
		public readonly UbiProperty AuthorizationStampProperty;
		public readonly UbiProperty ArchiveIdProperty;
		public readonly UbiProperty PortalNameProperty;
		public readonly UbiProperty ArchiveKeyProperty;
		public readonly UbiProperty StatusProperty;

		protected ArchiveAuthorizationModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"ArchiveAuthorization" )
		{
			// AuthorizationInfo uses the memo domain rather than a sized string, so it has no
			// length argument like the columns that follow.
			AuthorizationInfoProperty = new UbiProperty( this, "AuthorizationInfo", UbiMemo.DefaultDomain );
			PortalLoginProperty = new UbiProperty( this, "PortalLogin", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			OperationKeyProperty = new UbiProperty( this, "OperationKey", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// Seed is the only NotNull property of this class and the column MakeSecondaryKey uses
			// below, so each record must carry a Seed value.
			SeedProperty = new UbiProperty( this, "Seed", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			AuthorizationStampProperty = new UbiProperty( this, "AuthorizationStamp", UbiString.Domain.Make( 30, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// ArchiveId is a 64-character string, the same size as the Identifiant columns of the
			// other archive models. No lookup property or index here ties it to the archive model.
			ArchiveIdProperty = new UbiProperty( this, "ArchiveId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			PortalNameProperty = new UbiProperty( this, "PortalName", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			ArchiveKeyProperty = new UbiProperty( this, "ArchiveKey", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// Status is a 50-character string here, not the ArchiveState enum domain that the
			// archive model uses for its own Status.
			StatusProperty = new UbiProperty( this, "Status", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			MakeSecondaryKey( new UbiProperty[] { SeedProperty }, true );
			TableName = "ArchiveAuthorization";
		}

		/// <summary>
		/// The cast holds only if the base's parameterless NewCollection creates its list through
		/// the five-argument override below, which always returns a UbiList of
		/// IArchiveAuthorization.
		/// </summary>
		public UbiList<IArchiveAuthorization> NewCollection()
		{ return (UbiList<IArchiveAuthorization>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IArchiveAuthorization>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.ArchiveAuthorization"; }
	}
}
