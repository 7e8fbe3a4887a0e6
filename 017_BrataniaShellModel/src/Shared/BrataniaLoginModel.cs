/*
 * Declares the stored fields of a login kept for a service, for the Ubi object layer. The
 * constructor builds each UbiProperty with its domain and flags, makes KeepPassword default to
 * false, sets InstanceId as the primary key and SBMId as a secondary key, and names the table
 * BrataniaLogin. NewCollection and GetDefaultRegistrationKey tie the model to the BrataniaLogin
 * type.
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
	/// <summary>Base Model corresponding to the BrataniaLogin Class: a login stored for a service (a portal): its user and its password.</summary>
	[Serializable]
	public abstract class BrataniaLoginModel : UbiBaseObject.Factory
	{
		/// <summary>
		/// A not-null Guid, and the only property of the primary key.
		/// </summary>
		public readonly UbiProperty InstanceIdProperty;
		public readonly UbiProperty SBMIdProperty;
		/// <summary>
		/// A string of at most 150 characters with case-insensitive comparison.
		/// </summary>
		public readonly UbiProperty ServiceNameProperty;
		/// <summary>
		/// Login and User are separate properties built on the same 100-character string domain.
		/// </summary>
		public readonly UbiProperty LoginProperty;
		public readonly UbiProperty SeedProperty;
		/// <summary>
		/// Kept in the date domain.
		/// </summary>
		public readonly UbiProperty ExpirationDateProperty;
		/// <summary>
		/// A required boolean that starts as false.
		/// </summary>
		public readonly UbiProperty KeepPasswordProperty;
		/// <summary>
		/// A string of at most 250 characters with case-insensitive comparison.
		/// </summary>
		public readonly UbiProperty PasswordProperty;
		public readonly UbiProperty UserProperty;

		protected BrataniaLoginModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"Login" )
		{
			InstanceIdProperty = new UbiProperty( this, "InstanceId", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.Key );
			SBMIdProperty = new UbiProperty( this, "SBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			ServiceNameProperty = new UbiProperty( this, "ServiceName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			LoginProperty = new UbiProperty( this, "Login", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			SeedProperty = new UbiProperty( this, "Seed", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			ExpirationDateProperty = new UbiProperty( this, "ExpirationDate", UbiDate.DefaultDomain );
			KeepPasswordProperty = new UbiProperty( this, "KeepPassword", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			PasswordProperty = new UbiProperty( this, "Password", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			UserProperty = new UbiProperty( this, "User", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			KeepPasswordProperty.DefaultValue = false;
			// The primary key uses InstanceId alone, and the secondary key indexes SBMId.
			MakePrimaryKey( "IdxPrimaryKey", new UbiProperty[] { InstanceIdProperty } );
			MakeSecondaryKey( new UbiProperty[] { SBMIdProperty }, true );
			TableName = "BrataniaLogin";
		}

		/// <summary>
		/// Wraps the given arguments in a UbiList typed to BrataniaLogin.
		/// </summary>
		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<BrataniaLogin>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		/// <summary>
		/// Returns the full name of the BrataniaLogin type as the default registration key.
		/// </summary>
		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Shell.Model.Shared.BrataniaLogin"; }
	}
}
