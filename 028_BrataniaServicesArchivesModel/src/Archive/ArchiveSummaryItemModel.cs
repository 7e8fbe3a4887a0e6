/*
 * Describes the stored shape of one file entry of an archive. The constructor builds nine
 * properties, two single-column indexes and the Identifiant secondary key, and names the table
 * ArchiveSummaryItem. IdentifiantArchive links the entry to its archive in both directions. The
 * Archive property here looks the archive up by it, and the archive model's embedded
 * ArchiveSummuryItem collection finds entries through the IdxSecondaryArchiveItem index built on
 * it.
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
	/// <summary>Base Model corresponding to the ArchiveSummaryItem Class: un fichier d'une archive, rangé sous un élément de sa table des matières.</summary>
	[Serializable]
	public abstract class ArchiveSummaryItemModel : ArchivesTransactableModel
	{
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty CheckFileProperty;
		public readonly UbiProperty FileNameProperty;
		public readonly UbiProperty IdentifiantArchiveProperty;
		public readonly UbiProperty LabelProperty;
		public readonly UbiProperty ModelSummaryProperty;
		public readonly UbiProperty IdentifiantModelItemTocProperty;
		public readonly UbiProperty ItemStateProperty;
		public readonly UbiProperty ArchiveProperty;
		public readonly UbiIndex IdxSecondaryArchiveItemIndex;
		public readonly UbiIndex IdxSecondaryFileNameIndex;

		protected ArchiveSummaryItemModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"ArchiveSummaryItem" )
		{
			// Identifiant is the only string here built with false as the last domain argument and
			// the NotNull flag. It is the column MakeSecondaryKey uses below.
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			CheckFileProperty = new UbiProperty( this, "CheckFile", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			FileNameProperty = new UbiProperty( this, "FileName", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			IdentifiantArchiveProperty = new UbiProperty( this, "IdentifiantArchive", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			LabelProperty = new UbiProperty( this, "Label", UbiMemo.DefaultDomain );
			ModelSummaryProperty = new UbiProperty( this, "ModelSummary", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			IdentifiantModelItemTocProperty = new UbiProperty( this, "IdentifiantModelItemToc", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// ItemState is a NotNull enum property over ArchiveItem, so a new entry starts as
			// Aucun through the default set on the next line.
			ItemStateProperty = new UbiProperty( this, "ItemState", UbiCSharpEnum.Domain.MakeDomain( typeof( ArchiveItem ), false ), UbiProperty.Flags.NotNull );
			ItemStateProperty.DefaultValue = ArchiveItem.Aucun;
			// The lookup takes this entry's IdentifiantArchive as the key into the archive's
			// secondary key. For example, an IdentifiantArchive of "A1" yields the archive whose
			// Identifiant is "A1".
			ArchiveProperty = new UbiProperty( this, "Archive", UbiBaseObject.DefaultDomain, "IArchive.IdxSecondaryKey(IdentifiantArchive)" );
			// The archive model's ArchiveSummuryItem lookup string names this index with
			// IdentifiantArchive as its column. This name and column must stay as they are for
			// that string to keep matching.
			IdxSecondaryArchiveItemIndex = new UbiIndex( this, "IdxSecondaryArchiveItem", new UbiProperty[] { IdentifiantArchiveProperty }, false, true, "", true );
			// FileName gets its own index, built with the same arguments as the IdentifiantArchive
			// index above.
			IdxSecondaryFileNameIndex = new UbiIndex( this, "IdxSecondaryFileName", new UbiProperty[] { FileNameProperty }, false, true, "", true );
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "ArchiveSummaryItem";
		}

		/// <summary>
		/// The cast holds only if the base's parameterless NewCollection creates its list through
		/// the five-argument override below, which always returns a UbiList of IArchiveSummaryItem.
		/// </summary>
		public UbiList<IArchiveSummaryItem> NewCollection()
		{ return (UbiList<IArchiveSummaryItem>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IArchiveSummaryItem>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.ArchiveSummaryItem"; }
	}
}
