/*
 * Describes the stored shape of an event log entry for the Ubi object layer. The constructor
 * builds one UbiProperty per field with its domain and flags, sets two defaults, declares the
 * primary and secondary keys and names the table BrataniaEventLog. NewCollection builds typed
 * lists of BrataniaEventLog objects. GetDefaultRegistrationKey returns that type's full name.
 * Concrete subclasses supply the world, type and name.
 */
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using CmpEnum = Valdera.Kernel.Core.UbiString.Domain.CmpEnum;
using CharConstraintEnum = Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum;
namespace Bratania.Shell.Model.Shared
{
	/// <summary>Base Model corresponding to the BrataniaEventLog Class: an event of the shell's event log: what happened to which item of which service, and when.</summary>
	[Serializable]
	public abstract class BrataniaEventLogModel : UbiBaseObject.Factory
	{
		/// <summary>
		/// A not-null Guid, and the only property of the primary key.
		/// </summary>
		public readonly UbiProperty InstanceIdProperty;
		/// <summary>
		/// A required string of at most 64 characters with case-insensitive comparison, indexed by
		/// its own secondary key.
		/// </summary>
		public readonly UbiProperty SBMIdProperty;
		/// <summary>
		/// A required value of BrataniaEventLogSeverityEnum; it starts as None.
		/// </summary>
		public readonly UbiProperty SeverityProperty;
		public readonly UbiProperty CodeEventProperty;
		public readonly UbiProperty ItemIdentificationProperty;
		public readonly UbiProperty ServiceProperty;
		public readonly UbiProperty DescriptionProperty;
		/// <summary>
		/// The creation date and the creation time are kept in two separate properties, of the date
		/// and time domains.
		/// </summary>
		public readonly UbiProperty CreationDateProperty;
		public readonly UbiProperty CreationTimeProperty;
		/// <summary>
		/// A required boolean that starts as false.
		/// </summary>
		public readonly UbiProperty IsArchiveProperty;
		/// <summary>
		/// A string of at most 255 characters with case-insensitive comparison.
		/// </summary>
		public readonly UbiProperty SaveFolderProperty;

		protected BrataniaEventLogModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"EventLog" )
		{
			InstanceIdProperty = new UbiProperty( this, "InstanceId", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.Key );
			SBMIdProperty = new UbiProperty( this, "SBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			SeverityProperty = new UbiProperty( this, "Severity", UbiCSharpEnum.Domain.MakeDomain( typeof( BrataniaEventLogSeverityEnum ), false ), UbiProperty.Flags.NotNull );
			CodeEventProperty = new UbiProperty( this, "CodeEvent", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			ItemIdentificationProperty = new UbiProperty( this, "ItemIdentification", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			ServiceProperty = new UbiProperty( this, "Service", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			DescriptionProperty = new UbiProperty( this, "Description", UbiMemo.DefaultDomain );
			CreationDateProperty = new UbiProperty( this, "CreationDate", UbiDate.DefaultDomain );
			CreationTimeProperty = new UbiProperty( this, "CreationTime", UbiTime.DefaultDomain );
			IsArchiveProperty = new UbiProperty( this, "IsArchive", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			SaveFolderProperty = new UbiProperty( this, "SaveFolder", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// The defaults are assigned only after the properties exist. New entries therefore
			// start with Severity None and IsArchive false unless the caller sets them.
			SeverityProperty.DefaultValue = BrataniaEventLogSeverityEnum.None;
			IsArchiveProperty.DefaultValue = false;
			// The primary key consists of InstanceId alone, and the secondary key indexes SBMId.
			MakePrimaryKey( "IdxPrimaryKey", new UbiProperty[] { InstanceIdProperty } );
			MakeSecondaryKey( new UbiProperty[] { SBMIdProperty }, true );
			TableName = "BrataniaEventLog";
		}

		/// <summary>
		/// Wraps the given contents, sort expressions, sort bits, restricting values and read-only
		/// flag in a UbiList typed to BrataniaEventLog.
		/// </summary>
		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<BrataniaEventLog>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Shell.Model.Shared.BrataniaEventLog"; }
	}
}
