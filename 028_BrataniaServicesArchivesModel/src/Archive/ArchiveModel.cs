/*
 * Describes the stored shape of an archive record. The constructor builds twenty-four properties,
 * gives three of them defaults, makes Identifiant the secondary key and names the table Archive.
 * Two properties tie an archive to other records by value. ArchiveSummuryItem gathers summary
 * items through the IdxSecondaryArchiveItem index, which the summary item model builds on
 * IdentifiantArchive. ModelSummuryHeader finds one header from this archive's IdentifiantModelToc.
 * Like the other archive models, it hands out typed IArchive lists and registers under its
 * namespace plus class name.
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
	/// <summary>Base Model corresponding to the Archive Class: une archive : ses périodes, sa société, son état et ses fichiers.</summary>
	[Serializable]
	public abstract class ArchiveModel : ArchivesTransactableModel
	{
		public readonly UbiProperty SourceDataProperty;
		public readonly UbiProperty StatusLabelProperty;
		public readonly UbiProperty PeriodBeginProperty;
		public readonly UbiProperty PeriodeEndProperty;
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty CommentaireProperty;
		public readonly UbiProperty SourceArchiveProperty;
		public readonly UbiProperty TargetArchiveProperty;
		public readonly UbiProperty StatusProperty;
		public readonly UbiProperty IdFromOtherProperty;
		public readonly UbiProperty SerialNumberProperty;
		public readonly UbiProperty CodeAppProperty;
		public readonly UbiProperty FileTableOfContentsProperty;
		public readonly UbiProperty IdentifiantModelTocProperty;
		public readonly UbiProperty SocieteProperty;
		public readonly UbiProperty TypePeriodProperty;
		public readonly UbiProperty FileSaveProperty;
		public readonly UbiProperty IsArchiveProperty;
		public readonly UbiProperty VersionProperty;
		public readonly UbiProperty CreationStampProperty;
		public readonly UbiProperty ModificationStampProperty;
		public readonly UbiProperty SiretProperty;
		public readonly UbiProperty ArchiveSummuryItemProperty;
		public readonly UbiProperty ModelSummuryHeaderProperty;

		protected ArchiveModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"Archive" )
		{
			SourceDataProperty = new UbiProperty( this, "SourceData", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			StatusLabelProperty = new UbiProperty( this, "StatusLabel", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// PeriodBegin and PeriodeEnd are stored as 10-character strings, not in the timestamp
			// domain used below for CreationStamp and ModificationStamp.
			PeriodBeginProperty = new UbiProperty( this, "PeriodBegin", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			PeriodeEndProperty = new UbiProperty( this, "PeriodeEnd", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// Identifiant is the only string here built with false as the last domain argument and
			// with the NotNull flag. MakeSecondaryKey uses it, and summary items hold this same
			// value in IdentifiantArchive to point back at this archive.
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			// Commentaire, SourceArchive and TargetArchive use the memo domain, so unlike the
			// sized strings they take no length argument.
			CommentaireProperty = new UbiProperty( this, "Commentaire", UbiMemo.DefaultDomain );
			SourceArchiveProperty = new UbiProperty( this, "SourceArchive", UbiMemo.DefaultDomain );
			TargetArchiveProperty = new UbiProperty( this, "TargetArchive", UbiMemo.DefaultDomain );
			// Status and TypePeriod are NotNull enum properties whose domains come from
			// ArchiveState and TypePeriode. Each gets a default on the following line, so a new
			// archive starts as Completed with an Annuel period.
			StatusProperty = new UbiProperty( this, "Status", UbiCSharpEnum.Domain.MakeDomain( typeof( ArchiveState ), false ), UbiProperty.Flags.NotNull );
			StatusProperty.DefaultValue = ArchiveState.Completed;
			IdFromOtherProperty = new UbiProperty( this, "IdFromOther", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			SerialNumberProperty = new UbiProperty( this, "SerialNumber", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			CodeAppProperty = new UbiProperty( this, "CodeApp", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			FileTableOfContentsProperty = new UbiProperty( this, "FileTableOfContents", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			IdentifiantModelTocProperty = new UbiProperty( this, "IdentifiantModelToc", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			SocieteProperty = new UbiProperty( this, "Societe", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			TypePeriodProperty = new UbiProperty( this, "TypePeriod", UbiCSharpEnum.Domain.MakeDomain( typeof( TypePeriode ), false ), UbiProperty.Flags.NotNull );
			TypePeriodProperty.DefaultValue = TypePeriode.Annuel;
			FileSaveProperty = new UbiProperty( this, "FileSave", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// IsArchive is NotNull with a default of false, so a new record holds false until it
			// is set.
			IsArchiveProperty = new UbiProperty( this, "IsArchive", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsArchiveProperty.DefaultValue = false;
			VersionProperty = new UbiProperty( this, "Version", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// Both stamps use the timestamp domain, and neither gets a default in this
			// constructor.
			CreationStampProperty = new UbiProperty( this, "CreationStamp", UbiTimestamp.DefaultDomain );
			ModificationStampProperty = new UbiProperty( this, "ModificationStamp", UbiTimestamp.DefaultDomain );
			SiretProperty = new UbiProperty( this, "Siret", UbiString.Domain.Make( 20, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// The ArchiveSummuryItem are found by the index of their class, and belong to this object.
			ArchiveSummuryItemProperty = new UbiProperty( this, "ArchiveSummuryItem", UbiCollection.DefaultDomain, "IArchiveSummaryItem.IdxSecondaryArchiveItem(Identifiant)", UbiProperty.Flags.EmbeddedCollectionProperty );
			// ModelSummuryHeader is a single object rather than a collection and has no embedded
			// flag. Its lookup takes this archive's IdentifiantModelToc as the key, so an
			// IdentifiantModelToc of "TOC1" selects the header whose secondary key is "TOC1".
			ModelSummuryHeaderProperty = new UbiProperty( this, "ModelSummuryHeader", UbiBaseObject.DefaultDomain, "IModelSummaryHeader.IdxSecondaryKey(IdentifiantModelToc)" );
			// The summary item model's Archive property reaches this key as
			// IArchive.IdxSecondaryKey, passing the item's IdentifiantArchive as the key value.
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "Archive";
		}

		/// <summary>
		/// The cast holds only if the base's parameterless NewCollection creates its list through
		/// the five-argument override below, which always returns a UbiList of IArchive.
		/// </summary>
		public UbiList<IArchive> NewCollection()
		{ return (UbiList<IArchive>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IArchive>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.Archive"; }
	}
}
