#region Code Summary
/* A deployable Valdera class to hold customer's OGA agreement. */
#endregion
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiClass implementation
	#region Description
	/* This class defines a customer's OGA agreement */
	#endregion
	#region Class Declaration
	/* The class declaration();
   CAUTION! DON'T modify the next code or the designer may become irreversibly invalid. */
	[Serializable()]
	public abstract class EdiTvaOgaUsedModel : Bratania.Services.Declarations.Model.Main.EdiDeclTransactableModel
	{
		#region properties

		/// <summary>
		/// Every string property here allows at most the length given in its domain, for example 6
		/// characters for NumeroOga and 35 for the SIREN fields.
		/// </summary>
		public readonly UbiProperty CodePostalProperty;
		public readonly UbiProperty NomProperty;
		public readonly UbiProperty NumeroOgaProperty;
		public readonly UbiProperty NumeroVoieProperty;
		public readonly UbiProperty ReferenceInterneProperty;
		public readonly UbiProperty SirenClientProperty;
		public readonly UbiProperty SirenOgaProperty;
		public readonly UbiProperty VilleProperty;
		public readonly UbiProperty VoieProperty;
		public readonly UbiProperty SBMIdProperty;
		public readonly UbiIndex RefClientIndex;

		#endregion
		#endregion End of Class Declaration

		/// <summary>
		/// Maps this class to the "TvaOgaUsed" table, with the same external name passed to the
		/// base.
		/// </summary>
		protected EdiTvaOgaUsedModel (UbiBaseWorld world,Type type,string name)
			: base (world,type,name, "TvaOgaUsed")
		{
			CodePostalProperty = new UbiProperty((UbiClass) this, "CodePostal", Valdera.Kernel.Core.UbiString.Domain.Make(255, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			NomProperty = new UbiProperty((UbiClass) this, "Nom", Valdera.Kernel.Core.UbiString.Domain.Make(255, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			NumeroOgaProperty = new UbiProperty((UbiClass) this, "NumeroOga", Valdera.Kernel.Core.UbiString.Domain.Make(6, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			NumeroVoieProperty = new UbiProperty((UbiClass) this, "NumeroVoie", Valdera.Kernel.Core.UbiString.Domain.Make(10, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			ReferenceInterneProperty = new UbiProperty((UbiClass) this, "ReferenceInterne", Valdera.Kernel.Core.UbiString.Domain.Make(35, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			SirenClientProperty = new UbiProperty((UbiClass) this, "SirenClient", Valdera.Kernel.Core.UbiString.Domain.Make(35, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			SirenOgaProperty = new UbiProperty((UbiClass) this, "SirenOga", Valdera.Kernel.Core.UbiString.Domain.Make(35, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			VilleProperty = new UbiProperty((UbiClass) this, "Ville", Valdera.Kernel.Core.UbiString.Domain.Make(255, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			VoieProperty = new UbiProperty((UbiClass) this, "Voie", Valdera.Kernel.Core.UbiString.Domain.Make(255, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			SBMIdProperty = new UbiProperty((UbiClass) this, "SBMId", Valdera.Kernel.Core.UbiString.Domain.Make(64, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			// New rows default SBMId to the all-zero Guid text, so two rows saved without an
			// explicit SBMId collide on the unique secondary key below.
			this.SBMIdProperty.DefaultValue = Guid.Empty.ToString();
			// Index on SirenClient alone, looked up by client SIREN; its boolean flags are passed
			// as they stand.
			RefClientIndex = new UbiIndex(this, "RefClient", new UbiProperty[] {this.SirenClientProperty}, true, true, "", true);
			// SBMId is the unique secondary key, which the manager's
			// "EdiTvaOgaUsed.IdxSecondaryKey(*)" collection relies on.
			this.MakeSecondaryKey(new UbiProperty[] {this.SBMIdProperty}, true);
			base.TableName = "TvaOgaUsed";
			// Runs after indexes, keys and table name exist.
			this.ConstructorUserCode ();
		}

		/// <summary>
		/// The cast is valid because the override below always returns a UbiList of EdiTvaOgaUsed.
		/// </summary>
		public UbiList<EdiTvaOgaUsed> NewCollection()
		{
			return (UbiList<EdiTvaOgaUsed>) base.NewCollection();
		}

		public override UbiCollection NewCollection(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new UbiList<EdiTvaOgaUsed>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}


		/// <summary>
		/// Registers under the interface's full name rather than the model type.
		/// </summary>
		protected override string GetDefaultRegistrationKey()
		{
			return typeof(Bratania.Services.Declarations.Model.Declaration.EdiTvaOgaUsed).FullName;
		}

		public override ResourceManager GetResourceManager()
		{
			return Bratania.Services.Declarations.Model.Declaration.EdiDeclarationStrings.ResourceManager;
		}
		#region Others
		/* (Note: the following is NOT inserted into your code after building.)  If you want to modify 
			   this interface, copy it, place it here, and remove the "//UserCode:" characters.
			   If you're dissatisfied with the signature, you can edit the method name, return type
			   and/or arguments here now, which will regenerate the method signatures after building.
			   You'll still have to supply the method body. */

		/* ......................
		 * Method: ConstructorUserCode
		 * Param:  void
		 * Return: void
		 *
		 * Description
		 * This method will allow you to add specific code in constructor
		 */
		private void ConstructorUserCode()
		{
		}
		#endregion Others
	}
	#endregion
}
