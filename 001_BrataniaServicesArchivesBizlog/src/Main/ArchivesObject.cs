/*
 * Serves as the abstract base for Archives domain objects. It lazily finds the owning Archives
 * main manager through the service container's main-manager provider, keyed by the object itself,
 * and caches it in one field. The public and protected main-manager properties share that cache,
 * so whichever is read first fills it for both. MainManagerObject and World are derived by casting
 * through that manager. InstanceId is read from the property that the object's transactable model
 * names. The nested abstract Factory and its FactoryContext are the typed model bases that
 * concrete Archives factories derive from.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
using Bratania.Services.Archives.Model.Main;

namespace Bratania.Services.Archives.Bizlog.Main
{
	[System.Serializable]
	public abstract class ArchivesObject	: UbiBaseObject
		, IArchivesTransactable
		, UbiScriptable
		, IUbiInstanceIdHolder
	{
		private IArchivesMainManager _mainManager;
		#region Method

		#region NewMethod
		#region Protected
		protected ArchivesObject(UbiBaseObject.Factory model, UbiMainManager mainManager) : base(model, mainManager){ 
			ConstructorUserCode();
		}
		#endregion Protected
		#endregion NewMethod

		#endregion Method

		#region PropertyValue

		#region Get Set

		#region Public

		public IArchivesMainManager MainManager 
		{ 
			get 
			{ 
				// The lookup is cached only when it returns non-null. A null result is not stored,
				// so the provider is asked again on the next access.
				if (_mainManager == null)
				{
					_mainManager = SbfServiceContainer.Instance.GetService<ISbfMainManagerProviderService>().GetMainManager<IArchivesMainManager>(this);
				}
				return _mainManager; 
			}
		}

		#endregion Public

		#region Protected

		protected override UbiMainManager ProtectedMainManager 
		{ 
			get 
			{ 
				// This uses the same null check and field as MainManager, so both properties
				// resolve the manager at most once between them.
				if (_mainManager == null)
				{
					_mainManager = SbfServiceContainer.Instance.GetService<ISbfMainManagerProviderService>().GetMainManager<IArchivesMainManager>(this);
				}
				return (UbiMainManager)_mainManager; 
			} 
		}

		#endregion Protected

		#endregion Get Set
		#endregion PropertyValue

		#region Helpers

		#region Internal
		/// <summary>
		/// MainManagerObject
		/// </summary>
		internal ArchivesMainManagerObject MainManagerObject { get { return (ArchivesMainManagerObject)(MainManager); } }
		/// <summary>
		/// This chains three casts: MainManager to ArchivesMainManagerObject, then its World to
		/// ArchivesWorld. Any object resolved to another manager type makes this throw
		/// InvalidCastException.
		/// </summary>
		internal ArchivesWorld World { get { return (MainManagerObject).World; } }
		#endregion
		#region Public


		/// <summary>
		/// This is virtual, so subclasses may supply the id some other way. The default reads the
		/// Guid stored under the model's InstanceIdProperty.
		/// </summary>
		public virtual System.Guid InstanceId { get { return GuidPropertyValue(Model.InstanceIdProperty); } }

		#endregion Public
		#region Private
		private ArchivesTransactableModel Model { get { return (ArchivesTransactableModel)(GetFactory()); } }
		/// <summary>
		/// The new modifier hides the inherited FactoryContext with one cast to this domain's
		/// context type.
		/// </summary>
		private new Factory.FactoryContext FactoryContext { get { return (Factory.FactoryContext)(this.GetFactory().Context); } }
		#endregion Private

		#endregion Helpers

		#region UserCode

		private void ConstructorUserCode()
		{

		}

		#endregion UserCode

		#region Factory
		/// <summary>
		/// Factory des objets applicatifs du domaine Bizlog
		/// </summary>
		[System.Serializable]
		public abstract class Factory : ArchivesTransactableModel
		{
			#region Members
			#region Construct/Destruct
			private Factory(UbiBaseWorld world, Type type, string name, string externalName, object dummy) : base(world, type, name, externalName) {  }
			/// <summary>
			/// Derived factories can only use this overload, which forwards the same four values,
			/// plus null, to the private constructor.
			/// </summary>
			protected Factory(UbiBaseWorld world, Type type, string name, string externalName) : this(world, type, name, externalName, null) {  }
			#endregion Construct/Destruct

			#region FactoryContext
			/// <summary>
			/// FactoryContext
			/// </summary>
			public abstract class FactoryContext : UbiBaseObject.Factory.FactoryContext
			{
				protected FactoryContext(ArchivesTransactableModel model) : base(model) { FactoryContextConstructorUserCode(); }
				/// <summary>
				/// This hides the base Model with a cast to the transactable model type that this
				/// context was constructed with.
				/// </summary>
				public new ArchivesTransactableModel Model { get { return (ArchivesTransactableModel)(base.Model); } }

				private void FactoryContextConstructorUserCode() {  }
			}
			#endregion FactoryContext

			#endregion Members
		}
		#endregion Factory
	}
}
