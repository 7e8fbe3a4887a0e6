/*
 * Describes the stored shape of an application launch record for the archives data layer. The
 * constructor builds each property, the two single-column indexes and the secondary key against
 * this model, then names the table ApplicationLaunch. Concrete subclasses supply the world, type
 * and name. The typed NewCollection pair hands out lists of IApplicationLaunch, and the
 * registration key joins this namespace to the class name passed to the base constructor.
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
	/// <summary>Base Model corresponding to the ApplicationLaunch Class: une application qui crée des archives.</summary>
	[Serializable]
	public abstract class ApplicationLaunchModel : ArchivesTransactableModel
	{
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty ApplicationNameProperty;
		public readonly UbiProperty ArchiveFolderProperty;
		public readonly UbiProperty ArchiveGraveurProperty;
		public readonly UbiProperty CodeApplicationProperty;
		public readonly UbiProperty VersionProperty;
		public readonly UbiProperty IsVisibleProperty;
		public readonly UbiIndex IdxApplicationNameIndex;
		public readonly UbiIndex IdxCodeApplicationIndex;

		protected ApplicationLaunchModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"ApplicationLaunch" )
		{
			// Identifiant is the only string here built with false as the last domain argument,
			// and it carries the NotNull flag. It is also the column the secondary key below is
			// made on.
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			ApplicationNameProperty = new UbiProperty( this, "ApplicationName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			ArchiveFolderProperty = new UbiProperty( this, "ArchiveFolder", UbiMemo.DefaultDomain );
			ArchiveGraveurProperty = new UbiProperty( this, "ArchiveGraveur", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			CodeApplicationProperty = new UbiProperty( this, "CodeApplication", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			VersionProperty = new UbiProperty( this, "Version", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			// IsVisible is NotNull, so the default of true set next is what a new record holds
			// until it is changed.
			IsVisibleProperty = new UbiProperty( this, "IsVisible", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsVisibleProperty.DefaultValue = true;
			// The two indexes take the same arguments and each covers one column: ApplicationName
			// here and CodeApplication on the next line.
			IdxApplicationNameIndex = new UbiIndex( this, "IdxApplicationName", new UbiProperty[] { ApplicationNameProperty }, false, true, "", true );
			IdxCodeApplicationIndex = new UbiIndex( this, "IdxCodeApplication", new UbiProperty[] { CodeApplicationProperty }, false, true, "", true );
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "ApplicationLaunch";
		}

		/// <summary>
		/// The cast throws InvalidCastException unless the base's parameterless NewCollection
		/// builds its result through the five-argument override below, which always returns a
		/// UbiList of IApplicationLaunch.
		/// </summary>
		public UbiList<IApplicationLaunch> NewCollection()
		{ return (UbiList<IApplicationLaunch>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IApplicationLaunch>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.ApplicationLaunch"; }
	}
}
