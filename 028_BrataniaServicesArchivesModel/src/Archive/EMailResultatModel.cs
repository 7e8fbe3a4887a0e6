/*
 * Describes to the Valdera metamodel how an e-mail subscriber object is stored. Its constructor
 * declares five properties on top of the InstanceId key inherited from ArchivesTransactableModel,
 * makes Identifiant a secondary key and sets the table name. The two NewCollection methods give
 * lists of this model the element type IEMailResultat, and GetDefaultRegistrationKey ties the
 * model to the EMailResultat class name.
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
	/// <summary>Base Model corresponding to the EMailResultat Class: un abonné aux messages du résultat des archives d'une application.</summary>
	[Serializable]
	public abstract class EMailResultatModel : ArchivesTransactableModel
	{
		public readonly UbiProperty IdentifiantProperty;
		public readonly UbiProperty EmailProperty;
		public readonly UbiProperty TypeProperty;
		public readonly UbiProperty ApplicationCodeProperty;
		public readonly UbiProperty LibelleApplicationProperty;

		protected EMailResultatModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"EMailResultat" )
		{
			// Identifiant is the only string property here created with NotNull and with false as
			// the last argument to UbiString.Domain.Make. It is also the sole member of the
			// secondary key declared below.
			IdentifiantProperty = new UbiProperty( this, "Identifiant", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, true, false ), UbiProperty.Flags.NotNull );
			EmailProperty = new UbiProperty( this, "Email", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			TypeProperty = new UbiProperty( this, "Type", UbiCSharpEnum.Domain.MakeDomain( typeof( TypeEmail ), false ), UbiProperty.Flags.NotNull );
			// Aucun is the first member of TypeEmail, and as the default it gives this NotNull
			// property a value.
			TypeProperty.DefaultValue = TypeEmail.Aucun;
			ApplicationCodeProperty = new UbiProperty( this, "ApplicationCode", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			LibelleApplicationProperty = new UbiProperty( this, "LibelleApplication", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, true, true ) );
			MakeSecondaryKey( new UbiProperty[] { IdentifiantProperty }, true );
			TableName = "EMailResultat";
		}

		/// <summary>
		/// Casts the base collection to the typed list. The override below is what builds
		/// UbiList&lt;IEMailResultat&gt; for this model, so a change of element type must be made
		/// in both.
		/// </summary>
		public UbiList<IEMailResultat> NewCollection()
		{ return (UbiList<IEMailResultat>)base.NewCollection(); }

		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<IEMailResultat>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Archives.Model.Archive.EMailResultat"; }
	}
}
