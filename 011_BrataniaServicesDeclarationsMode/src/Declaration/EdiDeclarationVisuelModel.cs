#region Code Summary
/* A deployable Valdera class to hold visual declaration in database. */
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
	/* This class defines the relationship between an edi declaration visual and a web interface */
	#endregion
	#region Class Declaration
	/* The class declaration();
   CAUTION! DON'T modify the next code or the designer may become irreversibly invalid. */
	[Serializable()]
	public abstract class EdiDeclarationVisuelModel : Bratania.Services.Declarations.Model.Main.EdiDeclTransactableModel
	{
		/// <summary>
		/// Maps this class to the "DeclarationVisuel" table; the external name is passed to the
		/// base and the table name is set again below.
		/// </summary>
		protected EdiDeclarationVisuelModel (UbiBaseWorld world,Type type,string name)
			: base (world,type,name, "DeclarationVisuel")
		{
			// SBMid is both the key and the only member of the secondary key, so two visual rows
			// can never share an SBMid of up to 64 characters.
			SBMidProperty = new UbiProperty((UbiClass) this, "SBMid", "SBMId", Valdera.Kernel.Core.UbiString.Domain.Make(64, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.Key);
			// Uses the nullable boolean domain, so a row may hold no expanded state at all,
			// matching Nullable<bool> on the interface.
			IsExpandedProperty = new UbiProperty((UbiClass) this, "IsExpanded", "IsExpanded", Valdera.Kernel.Core.UbiBoolean.NullableDomain);
			LabelProperty = new UbiProperty((UbiClass) this, "Label", "Label", Valdera.Kernel.Core.UbiString.Domain.Make(255, Valdera.Kernel.Core.UbiString.Domain.CmpEnum.eq, Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum.None, false, true));
			LastModificationStampProperty = new UbiProperty((UbiClass) this, "LastModificationStamp", Valdera.Kernel.DateTime.UbiTimestamp.DefaultDomain);
			// The secondary key must be built after SBMidProperty is assigned, since the array
			// reads that field.
			this.MakeSecondaryKey(new UbiProperty[] {this.SBMidProperty}, true);
			base.TableName = "DeclarationVisuel";
			// Runs last so any constructor user code sees every property, the key and the table
			// name already set.
			this.ConstructorUserCode ();
		}
		#endregion End of Class Declaration
		#region Properties
		public readonly UbiProperty SBMidProperty;
		public readonly UbiProperty IsExpandedProperty;
		public readonly UbiProperty LabelProperty;
		public readonly UbiProperty LastModificationStampProperty;
	#endregion
		/// <summary>
		/// Typed wrapper; the cast holds because the override below always builds a UbiList of
		/// EdiDeclarationVisuel.
		/// </summary>
		public UbiList<EdiDeclarationVisuel> NewCollection()
		{
			return (UbiList<EdiDeclarationVisuel>) base.NewCollection();
		}

		public override UbiCollection NewCollection(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new UbiList<EdiDeclarationVisuel>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		/// <summary>
		/// Registers under the interface's full name, so the model is looked up by
		/// EdiDeclarationVisuel rather than by the model type.
		/// </summary>
		protected override string GetDefaultRegistrationKey()
		{
			return typeof(Bratania.Services.Declarations.Model.Declaration.EdiDeclarationVisuel).FullName;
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
