/*
 * Storage model for the portal credentials of a declaration. The protected constructor declares
 * thirteen properties with their domains, makes SBMId a secondary key and maps the model to table
 * "EdiAuthorization" under external name "Authorization". The overrides give typed
 * UbiList<EdiAuthorization> collections, a fixed registration key, and the resource manager of
 * EdiDeclarationBaseStrings.
 */
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Model.Main;
using Bratania.Services.Declarations.Protocol;
using CmpEnum = Valdera.Kernel.Core.UbiString.Domain.CmpEnum;
using CharConstraintEnum = Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>Base Model corresponding to the EdiAuthorization Class: the portal credentials of a declaration.</summary>
	[Serializable]
	public abstract class EdiAuthorizationModel : EdiDeclTransactableModel
	{
		/// <summary>
		/// Property handles set once in the constructor and read through the model instance.
		/// </summary>
		public readonly UbiProperty SBMIdProperty;
		public readonly UbiProperty DeclarationStampProperty;
		public readonly UbiProperty PortalLoginProperty;
		public readonly UbiProperty PortalNameProperty;
		public readonly UbiProperty MD5KeyProperty;
		public readonly UbiProperty AuthenticationMethodProperty;
		public readonly UbiProperty OperationKeyProperty;
		public readonly UbiProperty SeedProperty;
		public readonly UbiProperty DeclarationUrlProperty;
		public readonly UbiProperty TrackingUrlProperty;
		public readonly UbiProperty DeclarationSBMIdProperty;
		public readonly UbiProperty CustomerCodeProperty;
		public readonly UbiProperty PseudoProperty;

		/// <summary>
		/// Abstract, so a subclass supplies the world, type and name. The external name is always
		/// "Authorization".
		/// </summary>
		protected EdiAuthorizationModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"Authorization" )
		{
			// SBMId, the names, the URLs, DeclarationSBMId, CustomerCode and Pseudo use
			// CmpEnum.Ci, while MD5Key, OperationKey and Seed use CmpEnum.CS.
			SBMIdProperty = new UbiProperty( this, "SBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// As for the declarations, an authorization without id holds the empty Guid as text.
			SBMIdProperty.DefaultValue = Guid.Empty.ToString();
			// The only timestamp property, on the default UbiTimestamp domain.
			DeclarationStampProperty = new UbiProperty( this, "DeclarationStamp", UbiTimestamp.DefaultDomain );
			PortalLoginProperty = new UbiProperty( this, "PortalLogin", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			PortalNameProperty = new UbiProperty( this, "PortalName", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			MD5KeyProperty = new UbiProperty( this, "MD5Key", UbiString.Domain.Make( 64, CmpEnum.CS, CharConstraintEnum.Basic, false, true ) );
			// The only property flagged NotNull. Its domain comes from the AuthenticationMethod
			// type through UbiDomain.ForType.
			AuthenticationMethodProperty = new UbiProperty( this, "AuthenticationMethod", UbiDomain.ForType( typeof(AuthenticationMethod ) ), UbiProperty.Flags.NotNull );
			OperationKeyProperty = new UbiProperty( this, "OperationKey", UbiString.Domain.Make( 250, CmpEnum.CS, CharConstraintEnum.Basic, false, true ) );
			SeedProperty = new UbiProperty( this, "Seed", UbiString.Domain.Make( 64, CmpEnum.CS, CharConstraintEnum.Basic, false, true ) );
			DeclarationUrlProperty = new UbiProperty( this, "DeclarationUrl", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			TrackingUrlProperty = new UbiProperty( this, "TrackingUrl", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			DeclarationSBMIdProperty = new UbiProperty( this, "DeclarationSBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			CustomerCodeProperty = new UbiProperty( this, "CustomerCode", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			PseudoProperty = new UbiProperty( this, "Pseudo", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// SBMId identifies the authorization; the manager's "EdiAuthorization.IdxSecondaryKey(*)" relies on it.
			MakeSecondaryKey( new UbiProperty[] { SBMIdProperty }, true );
			// The table name is set last, after all properties and the key exist.
			TableName = "EdiAuthorization";
		}

		/// <summary>
		/// The cast holds because the override below always builds a
		/// UbiList&lt;EdiAuthorization&gt;.
		/// </summary>
		public UbiList<EdiAuthorization> NewCollection()
		{ return (UbiList<EdiAuthorization>)base.NewCollection(); }

		/// <summary>
		/// Passes contents, sort, restriction and read-only settings straight into a typed UbiList
		/// bound to this model.
		/// </summary>
		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<EdiAuthorization>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		/// <summary>
		/// The fixed full type name of EdiAuthorization.
		/// </summary>
		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Declarations.Model.Declaration.EdiAuthorization"; }

		/// <summary>
		/// Texts come from EdiDeclarationBaseStrings' manager, not from a resource class of this
		/// model.
		/// </summary>
		public override ResourceManager GetResourceManager()
		{ return EdiDeclarationBaseStrings.ResourceManager; }
	}
}
