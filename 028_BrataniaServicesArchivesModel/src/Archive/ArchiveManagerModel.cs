#region Code Summary
/* A deployable Valdera class to implement a collection of archives. */
#endregion
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// The ArchiveManager keeps the archives, their items, the table of contents models, the
	/// applications, the e-mail subscriptions, the signatures and the authorizations.
	/// </summary>
	[Serializable()]
	public abstract class ArchiveManagerModel : ArchivesTransactableModel
	{
		/// <summary>
		/// Called from the base constructor body after every collection property exists: it
		/// creates the sub-factories below.
		/// </summary>
		protected abstract void InitSubFactories();

		/// <summary>
		/// Unlike the record models, this constructor takes the ArchivesModel and an external name.
		/// It marks the instance as the manager before building anything else.
		/// </summary>
		protected ArchiveManagerModel (ArchivesModel model, Type type, string name, string externalName)
			: base (model, type, name, externalName)
		{
			base.SetIsManager ();
			// Each collection property has a lower camel case plural name and looks up its members
			// through the IdxSecondaryKey index of the matching interface. It passes * where the
			// record models pass a property name.
			ColArchiveProperty = new UbiProperty((UbiClass) this, "archives", UbiCollection.DefaultDomain, "IArchive.IdxSecondaryKey(*)");
			ColModelSummaryItemProperty = new UbiProperty((UbiClass) this, "modelSummaryItems", UbiCollection.DefaultDomain, "IModelSummaryItem.IdxSecondaryKey(*)");
			ColArchiveSummaryItemProperty = new UbiProperty((UbiClass) this, "archiveSummaryItems", UbiCollection.DefaultDomain, "IArchiveSummaryItem.IdxSecondaryKey(*)");
			ColModelSummaryHeaderProperty = new UbiProperty((UbiClass) this, "modelSummaryHeaders", UbiCollection.DefaultDomain, "IModelSummaryHeader.IdxSecondaryKey(*)");
			ColApplicationLaunchProperty = new UbiProperty((UbiClass) this, "applicationLaunchs", UbiCollection.DefaultDomain, "IApplicationLaunch.IdxSecondaryKey(*)");
			ColEMailResultatProperty = new UbiProperty((UbiClass) this, "eMailResultats", UbiCollection.DefaultDomain, "IEMailResultat.IdxSecondaryKey(*)");
			ColSignatureOfArchiveProperty = new UbiProperty((UbiClass) this, "signatureOfArchives", UbiCollection.DefaultDomain, "ISignatureOfArchive.IdxSecondaryKey(*)");
			ColArchiveAuthorizationProperty = new UbiProperty((UbiClass) this, "archiveAuthorizations", UbiCollection.DefaultDomain, "IArchiveAuthorization.IdxSecondaryKey(*)");
			// InitSubFactories runs from inside this base constructor, so a derived override
			// executes before the derived constructor body. The override can rely on the eight
			// collection properties above but not on anything the derived constructor body sets.
			this.InitSubFactories ();
		}

		/// <summary>
		/// These sub-model properties have protected setters, so only this class or a subclass can
		/// assign them, for example from InitSubFactories. They stay null until assigned. There is
		/// one for each collection property below.
		/// </summary>
		public ArchiveModel ArchiveModel { get; protected set; }
		public ModelSummaryItemModel ModelSummaryItemModel { get; protected set; }
		public ArchiveSummaryItemModel ArchiveSummaryItemModel { get; protected set; }
		public ModelSummaryHeaderModel ModelSummaryHeaderModel { get; protected set; }
		public ApplicationLaunchModel ApplicationLaunchModel { get; protected set; }
		public EMailResultatModel EMailResultatModel { get; protected set; }
		public SignatureOfArchiveModel SignatureOfArchiveModel { get; protected set; }
		public ArchiveAuthorizationModel ArchiveAuthorizationModel { get; protected set; }

		/// <summary>
		/// These readonly collection fields are assigned only in the constructor above, all before
		/// InitSubFactories is called, so a derived InitSubFactories sees them already set.
		/// </summary>
		public readonly UbiProperty ColArchiveProperty;
		public readonly UbiProperty ColModelSummaryItemProperty;
		public readonly UbiProperty ColArchiveSummaryItemProperty;
		public readonly UbiProperty ColModelSummaryHeaderProperty;
		public readonly UbiProperty ColApplicationLaunchProperty;
		public readonly UbiProperty ColEMailResultatProperty;
		public readonly UbiProperty ColSignatureOfArchiveProperty;
		public readonly UbiProperty ColArchiveAuthorizationProperty;
	}
}
