/*
 * Declares to the Valdera metamodel how a table-of-contents model header is stored: eight scalar
 * properties after the inherited InstanceId key, one embedded collection of items, a secondary key
 * on Identifiant, and the table name. The collection is linked to ModelSummaryItemModel by text.
 * Its expression names the IdxSecondarySummuryItem index, which that model builds on
 * IdentifiantPere, with this header's Identifiant as the value. In the other direction,
 * ModelSummaryItemModel reaches a header through the expression
 * IModelSummaryHeader.IdxSecondaryKey(IdentifiantPere). The NewCollection pair types lists as
 * IModelSummaryHeader.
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
	/// <summary>Base Model corresponding to the ModelSummaryHeader Class: un modèle de table des matières, pour une application et un type de période.</summary>
	[Serializable]
	public abstract class ModelSummaryHeaderModel : ArchivesTransactableModel
	{
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty NameProperty;
		public readonly UbiProperty TypeHeaderProperty;
		public readonly UbiProperty CodeApplicationProperty;
		public readonly UbiProperty VersionProperty;
		public readonly UbiProperty DateCreationProperty;
		public readonly UbiProperty SubNameProperty;
		public readonly UbiProperty TypePeriodProperty;
		public readonly UbiProperty ModelSummuryItemProperty;

		protected ModelSummaryHeaderModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"ModelSummaryHeader" )
		{
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			NameProperty = new UbiProperty( this, "Name", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// PageDeGarde, set as the default next, is the single member of SummaryHeaderType.
			TypeHeaderProperty = new UbiProperty( this, "TypeHeader", UbiCSharpEnum.Domain.MakeDomain( typeof( SummaryHeaderType ), false ), UbiProperty.Flags.NotNull );
			TypeHeaderProperty.DefaultValue = SummaryHeaderType.PageDeGarde;
			CodeApplicationProperty = new UbiProperty( this, "CodeApplication", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			VersionProperty = new UbiProperty( this, "Version", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// DateCreation uses a string domain rather than a date one, so comparisons on it go by
			// its text.
			DateCreationProperty = new UbiProperty( this, "DateCreation", UbiString.Domain.Make( 30, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			SubNameProperty = new UbiProperty( this, "SubName", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			TypePeriodProperty = new UbiProperty( this, "TypePeriod", UbiCSharpEnum.Domain.MakeDomain( typeof( TypePeriode ), false ), UbiProperty.Flags.NotNull );
			// Annuel is the first member of TypePeriode, so it gives this NotNull property a
			// value.
			TypePeriodProperty.DefaultValue = TypePeriode.Annuel;
			// The ModelSummuryItem are found by the index of their class, and belong to this object.
			ModelSummuryItemProperty = new UbiProperty( this, "ModelSummuryItem", UbiCollection.DefaultDomain, "IModelSummaryItem.IdxSecondarySummuryItem(Identifiant)", UbiProperty.Flags.EmbeddedCollectionProperty );
			// Identifiant is the value that items' IdentifiantPere refers to. Renaming either
			// property breaks the text expressions in this model and in ModelSummaryItemModel.
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "ModelSummaryHeader";
		}

		public UbiList<IModelSummaryHeader> NewCollection()
		{ return (UbiList<IModelSummaryHeader>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IModelSummaryHeader>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.ModelSummaryHeader"; }
	}
}
