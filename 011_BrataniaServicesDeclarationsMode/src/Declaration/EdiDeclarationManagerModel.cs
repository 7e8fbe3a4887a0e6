#region Code Summary
/* A deployable Valdera class to implement a collection of declarations. */
#endregion
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiClass implementation
	#region Description
	/* The EdiDeclarationManager will keep a list of declarations, detail status and authorization*/
	#endregion
	#region Class Declaration
	/* The class declaration();
   CAUTION! DON'T modify the next code or the designer may become irreversibly invalid. */
	[Serializable()]
	public abstract class EdiDeclarationManagerModel : Bratania.Services.Declarations.Model.Main.EdiDeclTransactableModel
	{
		/// <summary>
		/// Called from the base constructor, before the derived constructor body runs. An override
		/// can therefore rely only on derived field initializers and on state that this constructor
		/// has already set.
		/// </summary>
		protected abstract void InitSubFactories();

		/// <summary>
		/// Builds the manager's five collection properties, then lets the subclass set up its
		/// sub-factories.
		/// </summary>
		protected EdiDeclarationManagerModel (UbiBaseWorld world,Type type,string name, string externalName)
			: base (world,type,name, externalName)
		{
			// Marks this class as a manager before any collection property is created.
			base.SetIsManager ();
			// Each collection is bound through a secondary-key expression string with one wildcard
			// per key part. The declarations key has one part, while statusDetails has seven,
			// matching the seven arguments of EdiDeclaration.GetFromStatusDetails.
			ColDeclarationProperty = new UbiProperty((UbiClass) this, "declarations", Valdera.Kernel.Collections.UbiCollection.DefaultDomain, "EdiDeclaration.IdxSecondaryKey(*)");
			ColStatusDetailProperty = new UbiProperty((UbiClass) this, "statusDetails", Valdera.Kernel.Collections.UbiCollection.DefaultDomain, "EdiStatusDetail.IdxSecondaryKey(*,*,*,*,*,*,*)");
			ColAuthorizationProperty = new UbiProperty((UbiClass) this, "authorizations", Valdera.Kernel.Collections.UbiCollection.DefaultDomain, "EdiAuthorization.IdxSecondaryKey(*)");
			ColDeclarationVisuelProperty = new UbiProperty((UbiClass) this, "declarationVisuels", Valdera.Kernel.Collections.UbiCollection.DefaultDomain, "EdiDeclarationVisuel.IdxSecondaryKey(*)");
			ColTvaOgaUsedProperty = new UbiProperty((UbiClass) this, "tvaOgaUseds", Valdera.Kernel.Collections.UbiCollection.DefaultDomain, "EdiTvaOgaUsed.IdxSecondaryKey(*)");
			// Runs last, so all five ColXProperty fields are already assigned when the override
			// executes.
			this.InitSubFactories ();
		}
		#endregion End of Class Declaration

		#region Properties
		/// <summary>
		/// These have protected setters and nothing in this class assigns them. A subclass sets
		/// them, for example inside InitSubFactories.
		/// </summary>
		public EdiDeclarationModel DeclarationModel { get; protected set;}
		public EdiStatusDetailModel StatusDetailModel { get; protected set;}
		public EdiAuthorizationModel AuthorizationModel { get; protected set;}
		public EdiDeclarationVisuelModel DeclarationVisuelModel { get; protected set;}
		public EdiTvaOgaUsedModel TvaOgaUsedModel { get; protected set;}

		/// <summary>
		/// Readonly, and assigned only once, in the constructor above.
		/// </summary>
		public readonly UbiProperty ColDeclarationProperty;
		public readonly UbiProperty ColStatusDetailProperty;
		public readonly UbiProperty ColAuthorizationProperty;
		public readonly UbiProperty ColDeclarationVisuelProperty;
		public readonly UbiProperty ColTvaOgaUsedProperty;

		#endregion
	}
	#endregion
}
