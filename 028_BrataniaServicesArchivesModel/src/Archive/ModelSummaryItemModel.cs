/*
 * Declares how one entry of a table-of-contents model is stored: six scalar properties after
 * InstanceId, a reference back to its header, two indexes, and a secondary key on Identifiant.
 * IdentifiantPere carries the link. The reference property resolves it against headers through the
 * expression IModelSummaryHeader.IdxSecondaryKey(IdentifiantPere). The IdxSecondarySummuryItem
 * index on it is the one the header's embedded collection names. The NewCollection pair types
 * lists as IModelSummaryItem.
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
	/// <summary>Base Model corresponding to the ModelSummaryItem Class: un élément d'un modèle de table des matières : son libellé et le motif de ses fichiers.</summary>
	[Serializable]
	public abstract class ModelSummaryItemModel : ArchivesTransactableModel
	{
		public readonly UbiProperty ModelSummaryProperty;
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty LabelProperty;
		public readonly UbiProperty FileNameProperty;
		public readonly UbiProperty IdentifiantPereProperty;
		public readonly UbiProperty IsModifyProperty;
		public readonly UbiProperty ModelSummuryHeaderProperty;
		public readonly UbiIndex IdxSecondarySummuryItemIndex;
		public readonly UbiIndex LabelNameIndex;

		protected ModelSummaryItemModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"ModelSummaryItem" )
		{
			ModelSummaryProperty = new UbiProperty( this, "ModelSummary", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			LabelProperty = new UbiProperty( this, "Label", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			FileNameProperty = new UbiProperty( this, "FileName", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// IdentifiantPere gets the same number, 64, as Identifiant here and in
			// ModelSummaryHeaderModel. Unlike Identifiant, it is created without NotNull.
			IdentifiantPereProperty = new UbiProperty( this, "IdentifiantPere", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			IsModifyProperty = new UbiProperty( this, "IsModify", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsModifyProperty.DefaultValue = false;
			// The expression text must name an index of IModelSummaryHeader and a property of this
			// model exactly. Renaming IdentifiantPere breaks it without a compile error.
			ModelSummuryHeaderProperty = new UbiProperty( this, "ModelSummuryHeader", UbiBaseObject.DefaultDomain, "IModelSummaryHeader.IdxSecondaryKey(IdentifiantPere)" );
			// Both indexes pass the same flags and begin with IdentifiantPere.
			// IdxSecondarySummuryItem holds IdentifiantPere alone and is the one named by
			// ModelSummaryHeaderModel's collection. LabelName adds Label after it, so entries are
			// keyed by parent first, then label.
			IdxSecondarySummuryItemIndex = new UbiIndex( this, "IdxSecondarySummuryItem", new UbiProperty[] { IdentifiantPereProperty }, false, true, "", true );
			LabelNameIndex = new UbiIndex( this, "LabelName", new UbiProperty[] { IdentifiantPereProperty, LabelProperty }, false, true, "", true );
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "ModelSummaryItem";
		}

		public UbiList<IModelSummaryItem> NewCollection()
		{ return (UbiList<IModelSummaryItem>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IModelSummaryItem>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.ModelSummaryItem"; }
	}
}
