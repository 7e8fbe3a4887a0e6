/*
 * Declares how an archive's signature is stored: the inherited InstanceId key, an Identifiant made
 * the secondary key, the IdentifiantArchive it belongs to, and the Signature text, all in one
 * table. The NewCollection pair types lists as ISignatureOfArchive.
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
	/// <summary>Base Model corresponding to the SignatureOfArchive Class: la signature d'une archive.</summary>
	[Serializable]
	public abstract class SignatureOfArchiveModel : ArchivesTransactableModel
	{
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty IdentifiantArchiveProperty;
		public readonly UbiProperty SignatureProperty;

		protected SignatureOfArchiveModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"SignatureOfArchive" )
		{
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			// No reference property or index is declared on IdentifiantArchive here, so it stays a
			// plain string value.
			IdentifiantArchiveProperty = new UbiProperty( this, "IdentifiantArchive", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// Signature uses UbiMemo.DefaultDomain rather than UbiString.Domain.Make, so unlike
			// the other text properties it is given no number.
			SignatureProperty = new UbiProperty( this, "Signature", UbiMemo.DefaultDomain );
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "SignatureOfArchive";
		}

		public UbiList<ISignatureOfArchive> NewCollection()
		{ return (UbiList<ISignatureOfArchive>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<ISignatureOfArchive>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.SignatureOfArchive"; }
	}
}
