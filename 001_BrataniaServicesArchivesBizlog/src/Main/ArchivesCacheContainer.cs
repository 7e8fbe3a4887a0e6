/*
 * Holds one shared cache container for the Archives service and supplies its main manager, SQL
 * dialect and world. The main manager is set up in one of two ways. The local data-layer path
 * reuses a registered Archives main manager, or builds and initializes a new one. The proxy path
 * first registers a Bratania main manager if none exists. It then connects a relay to the proxy
 * host and adopts the relay's main manager, rolling back its own registration on failure.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql;

namespace Bratania.Services.Archives.Bizlog.Main
{
	public sealed class ArchivesCacheContainer : SbfCacheContainer
	{
		/// <summary>
		/// Built eagerly when the type initializes; the private constructor below makes this the
		/// only instance.
		/// </summary>
		private static readonly ArchivesCacheContainer _container = new ArchivesCacheContainer();
		private ArchivesCacheContainer() { }

		/// <summary>
		/// The cast throws InvalidCastException if BaseMainManager holds anything other than an
		/// ArchivesMainManagerObject.
		/// </summary>
		public static ArchivesMainManagerObject MainManager { get { return ((ArchivesMainManagerObject)_container.BaseMainManager); } }
		public static SbfCacheContainer Container { get { return _container; } }

		public override SbfSqlDialect GetDialect() { return GetDialect(DbDialectName); }
		public override SbfSqlDialect GetDialect(string dialectName)
		{
			// The dialect name is ignored, so every overload returns this same instance whatever
			// DbDialectName holds.
			return ArchivesSqlServerCompactDialect.Instance;
		}

		public override UbiBaseWorld GetWorld() { return ArchivesWorld.Instance; }

		protected override void InitBizlogDataLayer(ISbfMainManagerProviderService mainManagerProviderService)
		{
			var mainManager = mainManagerProviderService.GetMainManager<ArchivesMainManagerObject>(null);
			// A null result means no Archives manager is registered yet. The fallback creates one
			// from the world's model and initializes it before it is stored.
			if (mainManager == null)
			{
				mainManager = (ArchivesMainManagerObject)(ArchivesWorld.Instance.MainManagerModel.NewInstance());
				((ArchivesMainManagerObject)(mainManager)).InitMainManager();
			}
			// Reached on both branches, so BaseMainManager is set whether the manager was reused
			// or newly built.
			BaseMainManager = mainManager;
		}

		protected override void InitProxyDataLayer(ISbfMainManagerProviderService mainManagerProviderService)
		{
			var registeredMainManagers = new System.Collections.Generic.List<SbfBaseMainManager>();
			try
			{
				// The Bratania manager is created only if none is registered yet. The list records just
				// what this call added, so a rollback leaves earlier registrations in place.
				if(!(mainManagerProviderService.IsRegistered<Bratania.Shell.Bizlog.Main.BrataniaMainManagerObject>()))
				{
					var brataniaRelay = new Bratania.Shell.Bizlog.Main.BrataniaRelay();
					var brataniaMainManager = (Bratania.Shell.Bizlog.Main.BrataniaMainManagerObject)(ArchivesWorld.Instance.BrataniaWorld.MainManagerModel.NewInstance(brataniaRelay, null));
					mainManagerProviderService.RegisterMainManager(brataniaMainManager);
					registeredMainManagers.Add(brataniaMainManager);
				}
				// If SetConnectionInfo or Connect throws, the catch block undoes the registration
				// above.
				var relay = new ArchivesRelay();
				relay.SetConnectionInfo(GetProxyServerHostname());
				relay.Connect();
				BaseMainManager = relay.MainManager;
				return;
			}
			catch (System.Exception ex)
			{
				foreach (var registeredMainManager in registeredMainManagers)
				{
					mainManagerProviderService.UnRegisterMainManager(registeredMainManager);
				}
				// The original exception is passed into the UbiException, so callers see one
				// wrapped failure for the whole step.
				throw new Valdera.Kernel.Core.UbiException(ex, "InitProxyDataLayer failed");
			}
		}

	}
}
