/*
 * Keeps, for one world and one database connection, an in-memory UbiClassMap per factory that
 * answers index lookups, and sends lookups straight to SQL when DisableMemoryCache is set.
 * InitializeTables prepares the database in a fixed order: upgrade scripts, missing tables and
 * columns, then the information, sequence, export and diagnostics managers, optionally capturing
 * migration SQL into script files. GetClassMap creates maps on demand under _memorySyncRoot, while
 * full invalidation takes each map's DbSyncRoot in nested order first. Commit ticks stamp
 * invalidations. A static weak registry lists live caches, and static threads purge dead
 * references and invalidate idle caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using System.Collections.Concurrent;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;
using Valdera.Kernel.Xml;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
	[DebuggerDisplay("Cache {DisplayString}")]
	public partial class UbiCache : UbiObject, IUbiRemotingResolver, IUbiDomainParameterValueManager, ISbfAppFabricLockable, ISbfAppFabricDistributable
	{
		#region SQL stuff

		/// <summary>
		/// Static pass-throughs to SbfCacheConfigContainer, shared by every cache in the process;
		/// they are separate from each instance's ConnectionInfo.
		/// </summary>
		public static string DatabaseDialect
		{
			get { return SbfCacheConfigContainer.DatabaseDialect; }
			set { SbfCacheConfigContainer.DatabaseDialect = value; }
		}

		public static string DatabaseUrl { get { return SbfCacheConfigContainer.DatabaseUrl; } }
		public static string DatabaseLogin { get { return SbfCacheConfigContainer.DatabaseLogin; } }
		public static string DatabasePassword { get { return SbfCacheConfigContainer.DatabasePassword; } }
		public static string DatabaseSchema { get { return SbfCacheConfigContainer.DatabaseSchema; } }

		#endregion // SQL stuff

		#region Fields

		/// <summary>
		/// Read through ConnectionInfo by AllocDbConnection, so replacing it through the internal
		/// setter redirects every later connection of this cache.
		/// </summary>
		private SbfSqlConnectionInfo _connectionInfo;
		private UbiBaseWorld _world;
		/// <summary>
		/// Guards _classMaps and _collectionReferences; GetClassMap acquires it itself, so callers
		/// of GetClassMap must not already hold it. The constructor creates it with LockLevel 3.
		/// </summary>
		private readonly UbiLock _memorySyncRoot;
		/// <summary>
		/// Sentinel node of the circular change tracker list; it stays null until
		/// InitializeChangeTracker, and GetChangeInfo walks from its Next back to it.
		/// </summary>
		private UbiClassChangeTracker _trackerHead;
		private bool _isReadOnly;
		/// <summary>
		/// Objects purged from this cache by PurgeDeadReferences, added up over all passes.
		/// </summary>
		private int _purgedObjectsCount;
		/// <summary>
		/// Process-wide purge total, written only by the purger thread.
		/// </summary>
		private static int _totalPurgedObjectsCount;
		/// <summary>
		/// The GUID string chosen by the constructor; it is the key under which the cache registers
		/// in _cachesById and with UbiRemotingRegistry.
		/// </summary>
		private readonly string _id;
		/// <summary>
		/// Sized to world.CacheParameters.Count and indexed by UbiCacheParameter.Index; it stays
		/// null when the cache is built without a world.
		/// </summary>
		private readonly object[] _parameterValues;
		/// <summary>
		/// Table names already configured, as compared by HasAlreadyBeenConfigured; created lazily
		/// and dropped again by ResetSchema.
		/// </summary>
		private IList<string> _configuredFactories;
		/// <summary>
		/// Null means the cache is inactive (IsActive); GetClassMap sets it on each access and a
		/// full invalidation clears it.
		/// </summary>
		private System.DateTime? _lastAccessDate;
		private readonly string _displayName;
		/// <summary>
		/// Set when InitializeTables fails; from then on InitializeTables and RootObject rethrow
		/// it, so the instance stays unusable.
		/// </summary>
		private SbfFatalException _fatalException;
		private readonly string _name;
		/// <summary>
		/// Stack captured when the cache was constructed.
		/// </summary>
		private readonly string _initStackTrace;
		private IUbiDomainDescriptorManager _domainDescriptorManager;
		/// <summary>
		/// Static, so shared by all caches: only a main cache's InitializeTables resets and
		/// reassigns them, and every cache passes the current values down.
		/// </summary>
		private static SbfSqlSchemaUpgrader.CommandsLauncherDelegate _offLineCommandsLauncher;
		private static SbfSqlSchemaUpgrader.CommandsLauncherDelegate _onLineCommandsLauncher;
		/// <summary>
		/// When true, lookups and queries skip the class maps and go to the database; turning it on
		/// invalidates the cache.
		/// </summary>
		private bool _disableMemoryCache;
		/// <summary>
		/// Last commit tick handed out; local when not distributed, otherwise a copy of the tick
		/// held in the distributed info.
		/// </summary>
		private long _lastCommitTick;
		/// <summary>
		/// Backing field of IsOffLine; offline caches are left out of GetValidOnLineCaches.
		/// </summary>
		private bool _isOffLine;

		#endregion

		#region Properties

		/// <summary>
		/// Returns if the cache instance is marked as the Main Cache for a World.
		/// It seems to be required when SpecialCacheSupport feature is used and when generating Update Scripts.
		/// </summary>
		public bool IsMainCache { get; set; } = true;


		/// <summary>
		/// Guards the static collection counters below, shared by all caches.
		/// </summary>
		private static readonly UbiLock _totalsSyncRoot = new UbiLock();

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Name with the display name in braces, for example "Main{Prod}", or the GUID id in the
		/// braces when no display name was given.
		/// </summary>
		public string DisplayString
		{
			get { return Name + "{" + DisplayName + "}"; }
		}

		/// <summary>
		/// Falls back to the GUID id when no display name was given, so it is never empty.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (String.IsNullOrEmpty(_displayName))
				{
					return _id;
				}
				return _displayName;
			}
		}

		/// <summary>
		/// Time since the last GetClassMap, or null while inactive; inactive caches have no
		/// _lastAccessDate, so the subtraction only runs on a real value.
		/// </summary>
		internal TimeSpan? LastAccessAge
		{
			get
			{
				if (!IsActive)
				{
					return null;
				}
				return System.DateTime.UtcNow - _lastAccessDate;
			}
		}

		/// <summary>
		/// Stored in UTC, which also makes IsActive true.
		/// </summary>
		internal void UpdateLastAccessDate()
		{
			_lastAccessDate = System.DateTime.UtcNow;
		}

		#endregion

		/// <summary>
		/// Valdera can handle uniformly domains ('commit channels').
		/// They may be rooted in different Databases (tables, schemas, columns...).
		/// This hashtable contains all domain maps ClassMaps.
		/// We must maintain this in order to be able to invalidate the cache.
		/// </summary>
		private readonly Dictionary<string, UbiClassMap> _classMaps;


		/// <summary>
		/// Allows db synchronization. Has no special memory role.
		/// </summary>
		private readonly UbiSqlConnectionPool _pool;

		/// <summary>
		/// Table of all MainManagers for this cache (including the _rootObject).
		/// 
		/// When the Cache is (re)initialized, we must also clear
		/// the MainManagers of the old cache :
		/// If the corresponding transactable was regenerated and a new 
		/// Object was added into the new cache, the MainManagers should be
		/// marked as changed.
		/// </summary>
		private readonly UbiHashtable _managerTable = new UbiHashtable();

		/// <summary>
		/// Created lazily by the RootObject getter on first access.
		/// </summary>
		private SbfBaseMainManager _rootObject;

		/// <summary>
		/// Used as a set, key and value being the same reference; invalidation hands all keys to
		/// UbiCollectionReference.InvalidateCollectionReferences and then clears it.
		/// </summary>
		private readonly Dictionary<UbiCollectionReference, UbiCollectionReference> _collectionReferences =
		    new Dictionary<UbiCollectionReference, UbiCollectionReference>();
		/// <summary>
		/// Unregistrations wait here under their own monitor, so UnregisterCollectionReference
		/// needs no memory lock; SyncPurgeDeadReferences drains the queue into
		/// _collectionReferences.
		/// </summary>
		private readonly List<UbiCollectionReference> _collectionReferencesToUnregister =
		    new List<UbiCollectionReference>();


		/// <summary>
		/// Created lazily by LockManager, and only when the world uses a lock manager.
		/// </summary>
		private UbiLockManager _lockManager;


		/// <summary>
		/// Created by CreateInformationsManager during InitializeTables; null before that.
		/// </summary>
		private UbiInformationManager _informationManager;

		/// <summary>
		/// informations singleton
		/// </summary>
		public UbiInformationManager InformationManager
		{
			get { return _informationManager; }
		}

		/// <summary>
		/// Created by CreateExportManager only when the world has an export manager factory.
		/// </summary>
		private UbiExportManagerObject _exportManager;

		/// <summary>
		/// Null when the world has no sequence manager factory; AllocateCommonCounter then falls
		/// back to UbiApplicationData.
		/// </summary>
		private UbiSequenceManagerObject _sequenceManager;
		/// <summary>
		/// Set by CreateDiagnosticManager when the world has a diagnostics factory.
		/// </summary>
		private SbfDiagnosticsManager _diagnosticManager;
		public SbfDiagnosticsManager DiagnosticManager
		{
			get
			{
				return _diagnosticManager;
			}
		}
		
		/// <summary>
		/// Last manager built by UpdateSchemaAndStartCache; it is skipped without a factory and,
		/// unlike the other managers, configures no table.
		/// </summary>
		private void CreateDiagnosticManager(SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			if (_world.SbfDiagnosticsManagerFactory == null)
				return;
			_diagnosticManager = (SbfDiagnosticsManager)_world.SbfDiagnosticsManagerFactory.NewInstance(MainManager);
		}



		/// <summary>
		/// export singleton
		/// </summary>
		public UbiExportManagerObject ExportManager
		{
			get { return _exportManager; }
		}

		/// <summary>
		/// Builds the export manager from the world factory, then configures its configuration
		/// table, on the caller's connection when one is given or on a pooled one disposed right
		/// after. Nothing happens when the world has no export factory.
		/// </summary>
		private void CreateExportManager(
			UbiSqlConnection cnx,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			if (_world.ExportManagerFactory == null)
				return;
			_exportManager = (UbiExportManagerObject)_world.ExportManagerFactory.NewInstance(MainManager);
			if (cnx == null)
			{
				using (cnx = AllocDbConnection())
				{
					SbfSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.ExportManagerFactory.ExportConfigurationFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
				}
			}
			else
			{
				SbfSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.ExportManagerFactory.ExportConfigurationFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
			}
		}

		/// <summary>
		/// sequence singleton
		/// </summary>
		public UbiSequenceManagerObject SequenceManager
		{
			get { return _sequenceManager; }
		}

		/// <summary>
		/// True only after EnablePolymorphicDomainsSupport has run.
		/// </summary>
		public bool SupportsPolymorphicDomains
		{
			get { return _domainDescriptorManager != null; }
		}

		internal IUbiDomainDescriptorManager DomainDescriptorManager
		{
			get { return _domainDescriptorManager; }
		}

		/// <summary>
		/// Goes through MainManager, so the root object is created first if it does not exist yet.
		/// </summary>
		public void EnablePolymorphicDomainsSupport()
		{
			_domainDescriptorManager = (UbiDomainDescriptorManager)World.DomainDescriptorManagerFactory.NewInstance(MainManager);
		}

		public string Id
		{
			get { return _id; }
		}

		/// <summary>
		/// Used in engine only
		/// </summary>
		/// <returns></returns>
		internal System.Collections.ICollection GetClassMaps()
		{
			// The dictionary's live value view, not a snapshot: a map created by GetClassMap while
			// a caller enumerates it makes the enumeration fail.
			return _classMaps.Values;
		}

        #region Db Access

		/// <summary>
		/// Schema read lazily by GetDbSchema; ResetSchema and schema changes set it back to null so
		/// the next read hits the database.
		/// </summary>
		private SbfSqlDialect.DbSchema _dbSchema;

		/// <summary>
		/// Runs table setup under a user lock named after the cache. For a main cache,
		/// configuration flags can make it collect the SQL of the upgrade into lists through static
		/// launcher delegates and write them as script files. Any exception, the deliberate one
		/// after writing an off-line script included, becomes _fatalException.
		/// </summary>
		public void InitializeTables()
		{
			try
			{
				// A cache whose earlier initialization failed refuses to try again.
				if (_fatalException != null)
				{
					throw _fatalException;
				}

				// The lock key includes the cache Name, and the distributed flag is passed when
				// UseDistributedCache is set.
				using (SbfLocker.CreateUserLock("UbiCache.InitializeTables." + this.Name, this.MainManager, this.UseDistributedCache))
				{
					List<string> offLineCommands = null;
					List<string> onLineCommands = null;
					// Only a main cache touches the launchers and produces scripts; other caches
					// reuse whatever the launchers hold.
					if (IsMainCache)
					{
						// Cleared first, so null launchers are passed down whenever on-line script
						// generation is off.
						_offLineCommandsLauncher = null;
						_onLineCommandsLauncher = null;
						// Created for every main cache run; it is replaced again below when
						// off-line scripts are also requested.
						offLineCommands = new List<string>();
						if (SbfCacheConfigContainer.GenerateMigrationOnLineScript)
						{
							UbiLog.Info("MIGRATION", "Starting the generation of onLine migration scripts for cache " + World.Name + ", prefix = " + TablePrefix);
							onLineCommands = new List<string>();
							// Collects each command instead of handing it back, adding a trailing
							// semicolon when one is missing: "ALTER TABLE T ADD C INT" is stored
							// as "ALTER TABLE T ADD C INT;".
							_onLineCommandsLauncher = delegate(IEnumerable<string> sqlCommands)
							{
								foreach (string sqlCommand in sqlCommands)
								{
									if (sqlCommand.EndsWith(";"))
									{
										onLineCommands.Add(sqlCommand);
									}
									else
									{
										onLineCommands.Add(sqlCommand + ";");
									}

								}
							};

							// Off-line scripts are honored only together with on-line scripts;
							// alone, the flag only logs the warning below.
							if (SbfCacheConfigContainer.GenerateMigrationOffLineScript)
							{
								UbiLog.Info("MIGRATION", "Starting the generation of offLine migration scripts for cache " + World.Name + ", prefix = " + TablePrefix);

								offLineCommands = new List<string>();
								_offLineCommandsLauncher = delegate(IEnumerable<string> sqlCommands)
								{
									foreach (string sqlCommand in sqlCommands)
									{
										if (sqlCommand.EndsWith(";"))
										{
											offLineCommands.Add(sqlCommand);
										}
										else
										{
											offLineCommands.Add(sqlCommand + ";");
										}
									}
								};
							}
						}
						else if (SbfCacheConfigContainer.GenerateMigrationOffLineScript)
						{
							UbiLog.Warning("MIGRATION", "GenerateMigrationOffLineScript flag has been ignored since GenerateMigrationOnLineScript flag is not set");
						}
					}
					// Passes the static launchers, so a non-main cache runs with whatever the last
					// main cache run left in them.
					InitializeTables(_offLineCommandsLauncher, _onLineCommandsLauncher);

					// Files go under CommonFolder\scripts, named with a shared local-time suffix
					// ("yyyyMMdd-HHmmss") plus "-onLine.sql" or "-offLine.sql".
					if (IsMainCache && SbfCacheConfigContainer.GenerateMigrationOnLineScript)
					{
						string commonFolder = UbiApplicationData.CommonFolder;
						string folderPath = commonFolder + @"\scripts";
						System.DateTime now = System.DateTime.Now;
						string suffix = now.ToString("yyyyMMdd-HHmmss");
						string onLinePath = folderPath + @"\" + suffix + "-onLine.sql";

						#region Generate Update OnLinePath

						Directory.CreateDirectory(folderPath);
						UbiLog.Info("MIGRATION", "Online script successfully generated (" + World.Name + ", prefix = " + TablePrefix + ")");

						// The file is the dialect's comment form of the header followed by the
						// collected commands, one per line.
						string content = ConnectionInfo.Dialect.ConvertToComment(UbiMetaStrings.GeneratedMigrationScriptHeaderOnLine(now)) + String.Join(Environment.NewLine, onLineCommands.ToArray());

						UbiFile.SaveText(onLinePath, content);
						UbiLog.Info("MIGRATION", "On-line script saved to '" + onLinePath + "'");

						#endregion

						#region Generate Update OffLinePath
						// When off-line scripts were requested, saving them ends initialization
						// with an exception.
						if (SbfCacheConfigContainer.GenerateMigrationOffLineScript)
						{
							UbiLog.Info("MIGRATION", "Offline script successfully generated (" + World.Name + ", prefix = " + TablePrefix + ")");
							string offLinePath = folderPath + @"\" + suffix + "-offLine.sql";
							string conf = ConnectionInfo.Dialect.ConvertToComment(UbiMetaStrings.GeneratedMigrationScriptHeaderOffLine(now)) + String.Join(Environment.NewLine, offLineCommands.ToArray());

							UbiFile.SaveText(offLinePath, conf);
							UbiLog.Info("MIGRATION", "Off-line script saved to '" + offLinePath + "'");
							// The catch below wraps this into _fatalException, so after generating
							// off-line scripts the cache cannot be used in this process.
							throw new UbiException("Migration offLine scripts have been successfully generated");
						}
						#endregion
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, whatever its type, is stored before being rethrown.
				_fatalException = new SbfFatalException(ex, UbiMetaStringsBase.ErrorCouldNotInitializeTheCache);
				throw _fatalException;
			}
		}

        /// <summary>
        /// Forgets both the schema snapshot and the configured table list, so the next GetDbSchema
        /// and HasAlreadyBeenConfigured start again from the database.
        /// </summary>
        public void ResetSchema()
        {
            _dbSchema = null;
            _configuredFactories = null;
        }

        /// <summary>
        /// Reads the schema through the dialect on the given connection only when none is cached,
        /// and keeps it until ResetSchema; the read time goes to the debug log.
        /// </summary>
        internal SbfSqlDialect.DbSchema GetDbSchema(UbiSqlConnection connection)
        {
            if (_dbSchema == null)
            {
				System.DateTime start = System.DateTime.Now;
                UbiLog.Debug("READ_DB_SCHEMA(1) : Start reading the schema from Db");
                _dbSchema = ConnectionInfo.Dialect.ReadDbSchema(connection);
				UbiLog.Debug("READ_DB_SCHEMA(1) : Reading done, duration = " + (System.DateTime.Now - start));
            }
            return _dbSchema;
        }

		/// <summary>
		/// Order matters: optional database creation, world schemas, missing tables and columns,
		/// then managers and world tables. preCreatedColumnsByFactory carries the columns created
		/// in the second step into the third.
		/// </summary>
		internal void InitializeTables(SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			IDictionary<UbiBaseObject.Factory, List<UbiProperty>> preCreatedColumnsByFactory = new Dictionary<UbiBaseObject.Factory, List<UbiProperty>>();

			// Runs before any connection is taken, since the database may not exist yet.
			if (SbfCacheConfigContainer.CacheCreateDatabaseIfNotExists)
			{
				CreateDatabaseIfNotExists();
			}

			// For dialects with SupportEscalatedPrivileged, a failure leads to one retry with
			// credentials supplied by an ISbfCacheEventService, when one is registered.
			if (ConnectionInfo.Dialect.SupportEscalatedPrivileged)
			{
				using (UbiSqlConnection cnx = this.AllocDbConnection())
				{
					try
					{
						this._world.InitSchemas(cnx, this);
						this.CreateMissingTablesAndColumns(cnx, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
						this.UpdateSchemaAndStartCache(cnx, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
						return;
					}
					catch (Exception ex)
					{
						UbiLog.Warning("CACHE", "InitializeTables failed, give one more try with escalated privileged");
						UbiLog.Exception(ex);

						// Allow the application that deploys the database structure to inject its own credentials
						{
							// Without a registered service, the original error is wrapped and
							// thrown below.
							ISbfCacheEventService eventHandler = SbfServiceContainer.Instance.GetService<ISbfCacheEventService>();
							if (eventHandler != null)
							{
								string login;
								string password;
								eventHandler.NeedPrivilegedDbCredentials(out login, out password);

								// Same dialect, URL, schema and table prefix; only the login and
								// password differ.
								SbfSqlConnectionInfo cacheConnectionInfo = new SbfSqlConnectionInfo(
									ConnectionInfo.Dialect,
									ConnectionInfo.Url,
									login,
									password,
									ConnectionInfo.SchemaName,
									ConnectionInfo.TablePrefix);
								
								using (UbiSqlConnection cnx2 = ConnectionPool.AllocDbConnection(cacheConnectionInfo))
								{
									try
									{
										// InitSchemas is not repeated on the retry, and
										// preCreatedColumnsByFactory keeps whatever the failed
										// attempt stored.
										this.CreateMissingTablesAndColumns(cnx2, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
										this.UpdateSchemaAndStartCache(cnx2, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
										return;
									}
									catch (Exception)
									{
										// The retry's own exception is discarded and the first
										// failure ex is reported.
										throw new UbiException(ex, "Error in InitializeTables");
									}
								}
							}
						}

						throw new UbiException(ex, "Error in InitializeTables");
					}
				}
			}
			else
			{
				// Other dialects close the setup connection first; UpdateSchemaAndStartCache then
				// receives null and each manager opens its own connection.
				try
				{
					using (UbiSqlConnection cnx = this.AllocDbConnection())
					{
						this._world.InitSchemas(cnx, this);
						this.CreateMissingTablesAndColumns(cnx, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
					}
					this.UpdateSchemaAndStartCache(null, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
				}
				catch (Exception ex)
				{
					UbiLog.Warning("CACHE", "InitializeTables failed, give one more try with escalated privileged");
					UbiLog.Exception(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Acts only for SbfSqlServerDialect: ParseDatabaseUrl fills DbServer and DbName on
		/// ConnectionInfo, which the existence check and CreateDataBase then use.
		/// </summary>
		private void CreateDatabaseIfNotExists()
		{
			if (ConnectionInfo.Dialect is SbfSqlServerDialect)
			{
				ConnectionInfo.Dialect.ParseDatabaseUrl(ConnectionInfo.Url, ConnectionInfo);
				bool isExists = ConnectionInfo.Dialect.IsDataBaseExists(ConnectionInfo.DbServer, ConnectionInfo.DbName, ConnectionInfo.Login, ConnectionInfo.Password);
				if (!isExists)
				{
					ConnectionInfo.Dialect.CreateDataBase(ConnectionInfo.DbServer, ConnectionInfo.DbName, ConnectionInfo.Login, ConnectionInfo.Password, true);
				}
			}
		}

		/// <summary>
		/// Runs the before-create upgrade scripts, creates tables, adds missing columns to tables
		/// not yet configured, then runs the after-create scripts. Whenever a step reports a
		/// structure change, the cached schema is dropped so later steps reread it. A failure
		/// resets the schema and is rethrown.
		/// </summary>
		private void CreateMissingTablesAndColumns(
			UbiSqlConnection connection,
			IDictionary<UbiBaseObject.Factory, List<UbiProperty>> preCreatedColumnsByFactory,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher, 
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			try
			{
				// Assigned once before new data structure and again after. Set in the UpgradeDatabaseSQLScriptsBeforeCreateTable file by column name comparison
				 bool hasCreatedNewDbSchema = false;

				 CallBeforeCreateDatabaseSQLScriptsBeforeCreateTable(connection, this, ref hasCreatedNewDbSchema);
				

				 this._world.CreateTables(connection, this, offLineCommandsLauncher);

				// The schema is reread now so CreateMissingColumns compares against the tables the
				// scripts produced.
				if (hasCreatedNewDbSchema)
				{
					_dbSchema = null;
					this.GetDbSchema(connection); // Pour eviter d'ajouter tous les champs en tant que nouvelles colonne dans un second temps c-à-d _world.ConfigureTables(
				}
				
				// Only factories with a table and not yet marked as configured are considered.
				foreach (UbiDomain uDomain in this._world.Domains)
				{
					UbiBaseObject.Factory factory = uDomain as UbiBaseObject.Factory;

					if (factory != null && factory.HasTable)
					{
						if (!this.HasAlreadyBeenConfigured(factory))
						{
							// && binds tighter than ||: either VerifyTables and FixMissingColumns
							// are both set, or the factory is an ISbfSystemFactory and
							// FixSystemTables is set.
							if (SbfCacheConfigContainer.VerifyTables && SbfCacheConfigContainer.FixMissingColumns ||
							(factory is ISbfSystemFactory) && SbfCacheConfigContainer.FixSystemTables)
							{
								// Create missing columns and also add them in the DB Schema in memory
								// Retain and use the result for factories not yet configured. Used for Information Manager
								List<UbiProperty> changedProperties = SbfSqlSchemaUpgrader.CreateMissingColumns(connection, this, factory, offLineCommandsLauncher);
								// Stored even when the list is empty; CreateInformationsManager
								// later reads the entry for the information factory.
								preCreatedColumnsByFactory[factory] = changedProperties;

								if (changedProperties.Count > 0)
								{
									// Set the flag that the Database structure has changed
									hasCreatedNewDbSchema = true;
								}
							}
						}
					}
				}

				// Launch the Database Upgrade Script for a second time
				CallUpgradeDatabaseSQLScriptsAfterCreateTable(connection, this, ref hasCreatedNewDbSchema);

				// Reset the _dbSchema if the database structure has been updated by UpgradeDatabaseSQLScriptsAfterCreateTable
				if (hasCreatedNewDbSchema)
				{
					_dbSchema = null;
				}
			}
			catch (Exception ex)
			{
				UbiLog.Exception(ex);
				this.ResetSchema();
				throw;
			}
		}

		/// <summary>
		/// Builds the managers in a fixed order: information manager first, since FixInformations
		/// runs on it at the end, then sequences, export and diagnostics, then the world's tables,
		/// security items and table initialization. connection may be null. A main cache drops the
		/// schema snapshot afterwards; on failure it is dropped too and the error rethrown.
		/// </summary>
		private void UpdateSchemaAndStartCache(
			UbiSqlConnection connection,
			IDictionary<UbiBaseObject.Factory, List<UbiProperty>> preCreatedColumnsByFactory,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			try
			{
				this.CreateInformationsManager(connection, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
				this.CreateSequenceManager(connection, offLineCommandsLauncher, onLineCommandsLauncher);
				this.CreateExportManager(connection, offLineCommandsLauncher, onLineCommandsLauncher);
				this.CreateDiagnosticManager(offLineCommandsLauncher, onLineCommandsLauncher);

                // The pre-created columns are passed on so the world's tables need not add them
                // again.
                _world.InitTables(connection, this, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
				_world.InitializeSecurityItems(this);
				_world.InitializeTables(connection, this);

                _informationManager.FixInformations();
                                
                if (IsMainCache)
                {
                    this.ResetSchema();
                }
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                this.ResetSchema();
                throw;
            }
        }

        #endregion

		/// <summary>
		/// Created on first access from the world's RootFactory, initialized against this cache and
		/// bound to the data layer; stats registration and a monitor section surround the creation.
		/// </summary>
		public SbfBaseMainManager RootObject
		{
			get
			{
				if (_fatalException != null)
				{
					throw _fatalException;
				}
				if (_rootObject == null)
				{
					SbfMonitorCk monitorChecker = SbfCacheMonitorService.Instance.StartMonitorSection();
					// The root must exist before the managers, since every manager factory
					// receives MainManager.
					_rootObject = (SbfBaseMainManager)_world.RootFactory.NewInstance();
					_rootObject.Init(this);
					_rootObject.InitMainManager();
					_rootObject.IsBoundToDataLayer = true;

					// Does work only when MonitorCacheRequestsExtended is set.
					RegisterStatsItem(_world);

					SbfCacheMonitorService.Instance.EndMonitorSection(monitorChecker, SbfCacheMonitorService.Instance.CacheInit, 1);
				}
				return _rootObject;
			}

			// Lets internal code replace or clear the root; HasRootObject and ShouldFilterCache
			// read the field directly.
			internal set { _rootObject = value; }
		}

		public bool HasRootObject
		{
			get { return _rootObject != null; }
		}

		/// <summary>
		/// Same object as RootObject, so reading it creates the root on first use.
		/// </summary>
		public UbiMainManager MainManager
		{
			get
			{
				return RootObject;
			}
		}

		internal UbiLock MemorySyncRoot { get { return _memorySyncRoot; } }

		/// <summary>
		/// Both checks do nothing unless VerifySynchronization is set; then they throw when the
		/// lock state differs from the expected one.
		/// </summary>
		internal void CheckLockIsAcquired()
		{
			if (!SbfCacheConfigContainer.VerifySynchronization) return;
			if (!_memorySyncRoot.IsAcquired)
			{
				throw new UbiException("Locking strategy violation : lock " + _memorySyncRoot.Name + " should be acquired !!!");
			}
		}

		internal void CheckLockIsNotAcquired()
		{
			if (!SbfCacheConfigContainer.VerifySynchronization) return;
			if (_memorySyncRoot.IsAcquired)
			{
				throw new UbiException("Locking strategy violation : lock " + _memorySyncRoot.Name + " should **NOT** be acquired !!!");
			}
		}

		/// <summary>
		/// Runs under the memory lock; since key and value are the same, registering a reference
		/// twice keeps one entry.
		/// </summary>
		internal void RegisterCollectionReference(UbiCollectionReference collectionReference)
		{
			using (new SbfLocker(MemorySyncRoot))
			{
				Debug.Assert(!IsReadOnly);
				_collectionReferences[collectionReference] = collectionReference;
			}
		}

		/// <summary>
		/// Only queues the reference for removal, dropping its query cache entry right away; the
		/// removal from _collectionReferences happens during the next purge.
		/// </summary>
		internal void UnregisterCollectionReference(UbiCollectionReference collectionReference)
		{
			lock (_collectionReferencesToUnregister)
			{
				if (!String.IsNullOrEmpty(collectionReference.QueryKey))
				{
					QueryCache.Remove(collectionReference.QueryKey);
				}
				_collectionReferencesToUnregister.Add(collectionReference);
			}
		}
	
		/// <summary>
		/// Takes each map's DbSyncRoot by recursion, one level per index, and runs the body when
		/// lockIndex reaches the count. With three maps, locks 0, 1 and 2 are held nested while
		/// invalidating, then released in reverse order.
		/// </summary>
		private void SyncTryToInvalidate(List<UbiClassMap> classMapsToInvalidate, int lockIndex, bool closeConnections, UbiClassMap sequencesClassMap)
		{
			if (lockIndex < classMapsToInvalidate.Count)
			{
				// Lock one .. Recurse
				using (new SbfLocker(classMapsToInvalidate[lockIndex].DbSyncRoot))
				{
					SyncTryToInvalidate(classMapsToInvalidate, lockIndex + 1, closeConnections, sequencesClassMap);

				}
			}
			else
			{
				// Get the new next tick
				long commitTick = NextCommitTick();

				// All maps receive the same tick from a single NextCommitTick call.
				foreach (UbiClassMap classMap in classMapsToInvalidate)
				{
					classMap.InvalidateAll(commitTick);
				}

				ResetCachedResults();
				// GetChangeInfo sends SessionId to its readers, so the increment marks the start
				// of a new session.
				SessionId++;
				if (closeConnections)
				{
					_pool.CloseAllConnections(this.ConnectionInfo);
				}

				// The cache count is decremented only for an active cache, matching the increment
				// GetClassMap makes when a cache becomes active.
				if (IsActive)
				{
					_lastAccessDate = null;
					UbiCachePerfMonitor.DecrementNumberOfCachesCount();
				}

				if (_sequenceManager != null)
				{
					_sequenceManager.ReleaseMemory();
				}

				if (_informationManager != null)
				{
					_informationManager.ReleaseMemory();
				}

				if (_exportManager != null)
				{
					_exportManager.ReleaseMemory();
				}

				if (_sequenceManager != null)
				{
					_sequenceManager.ReleaseMemory();
				}

				if (_domainDescriptorManager != null)
				{
					((UbiBaseObject)_domainDescriptorManager).ReleaseMemory();
				}


				// The sequence map is left out of classMapsToInvalidate by the caller and passed
				// here separately.
				UbiCollectionReference.InvalidateCollectionReferences(_collectionReferences.Keys, sequencesClassMap);
				_collectionReferences.Clear();

				((UbiBaseObject)this.MainManager).ReleaseMemory();

				ClearTransactionStamps();
			}
		}

		/// <summary>
		/// Invalidates the map whose factory matches, and the maps of the abstract classes it
		/// derives from, whose objects include its own. Returns false when this cache has no map
		/// for the factory. It takes no class map lock.
		/// </summary>
		public bool InvalidateCache(UbiBaseObject.Factory factory)
		{
			// One tick is drawn before the loop, so every map invalidated here shares it.
			long commitTick = NextCommitTick();
			bool found = false;

			// With an abstract Vehicle whose subclasses include Car, InvalidateCache(Car)
			// invalidates both the Car and Vehicle maps; the result is true only because a Car map
			// exists.
			foreach (UbiClassMap map in _classMaps.Values)
			{
				if (factory == map.Factory)
				{
					map.InvalidateAll(commitTick);
					found = true;
				}
				else if (map.Factory.IsAbstract && map.Factory.GetAllSubclasses().Contains(factory))
				{
					map.InvalidateAll(commitTick);
				}
			}
			return found;
		}

		/// <summary>
		/// Keyed by factory name; false for a factory until GetClassMap first creates its map.
		/// </summary>
		internal bool HasClassMap(UbiBaseObject.Factory factory)
		{
			return _classMaps.ContainsKey(factory.Name);
		}

		public UbiClassMap GetClassMap(UbiBaseObject.Factory factory)
		{
			return GetClassMap(factory, false, false);
		}

		// Pour des écrans de consultation simples, les driver ne sont pas instanciés ce qui évite de grosses collections 
		// en mémoire
		internal bool HasFactoryPatcher(UbiBaseObject.Factory factory)
		{
			// The short-circuit avoids GetClassMap, which creates a map and activates the cache,
			// for factories that cannot have a patcher.
			return factory.CanHaveFactoryPatcher && GetClassMap(factory).UseFactoryPatcher;
		}

		/// <summary>
		/// Throws an exception if the factory is NOT known by the cache.
		/// </summary>
		/// <param name="factory"></param>
		/// <param name="forceResynchronization"> </param>
		/// <param name="skipSynchronization"> </param>
		/// <returns></returns>
        internal UbiClassMap GetClassMap(UbiBaseObject.Factory factory, bool forceResynchronization, bool skipSynchronization)
		{
			// Rather than throwing for an unknown factory, the code creates its map. The caller
			// must not hold _memorySyncRoot, which is only checked when VerifySynchronization is
			// set and skipSynchronization is false.
			if (SbfCacheConfigContainer.VerifySynchronization && !skipSynchronization)
			{
				CheckLockIsNotAcquired();
			}

			// Read before UpdateLastAccessDate, which makes IsActive true.
			bool becomesActive = !IsActive;

			UpdateLastAccessDate();

			if (becomesActive)
			{
				// About to become active : increment cache count
				UbiCachePerfMonitor.IncrementNumberOfCachesCount();
				UbiLog.Info("CACHE", "Cache '" + DisplayString + "' is active.");
				((UbiBaseObject)MainManager).CacheActivated();
			}

			UbiClassMap map;
			// The first lookup and the create-if-missing run in separate lock sections; the second
			// lookup covers a map another thread created in between, so one factory name never
			// gets two maps.
			using (new SbfLocker(_memorySyncRoot))
			{
				map = SyncGetClassMap(factory);
			}

			if (map == null)
			{
				using (new SbfLocker(_memorySyncRoot))
				{
					// Sync again
					map = SyncGetClassMap(factory);

					if (map == null)
					{
                        map = SyncCreateNewClassMap(factory);
					}
				}
			}

			// The distributed patch runs outside the memory lock.
			if (UseDistributedCache && !skipSynchronization)
			{
				map.PatchFromDistributedCacheIfNeeded(forceResynchronization);
			}

			return map;
		}

        /// <summary>
        /// The caller holds _memorySyncRoot. Maps are keyed by factory name, so two factory objects
        /// with the same name share one map.
        /// </summary>
        private UbiClassMap SyncCreateNewClassMap(UbiBaseObject.Factory factory)
        {
            UbiClassMap classMap = new UbiClassMap(this, factory);
            _classMaps[factory.Name] = classMap;
            return classMap;
        }

        private UbiClassMap SyncGetClassMap(UbiBaseObject.Factory factory)
        {
            UbiClassMap map;
            if (_classMaps.TryGetValue(factory.Name, out map))
            {
                return map;
            }
            return null;
        }

		/// <summary>
		/// Never null after construction: the constructor's ResetCachedResults creates it.
		/// </summary>
		internal SbfQueryCache QueryCache { get; private set; }

		private void ResetCachedResults()
		{
            // Later calls clear the existing instance instead of replacing it, so code holding the
            // object keeps a valid reference.
            if (QueryCache == null)
            {
                QueryCache = new SbfQueryCache(this);
                return;
            }
			QueryCache.Clear();
		}

        /// <summary>
        /// Each overload counts rows with a SELECT COUNT on a pooled connection; a null where
        /// counts the whole table.
        /// </summary>
        public bool HasRow(string className)
        {
            UbiBaseObject.Factory factory = _world.FindFactory(className);
            return HasRow(factory, null);
        }
        public bool HasRow(string className, SbfSqlParametrizedStatement where)
        {
            UbiBaseObject.Factory factory = _world.FindFactory(className);
            return HasRow(factory, where);
        }
		public bool HasRow(UbiBaseObject.Factory factory)
        {
            return GetSelectCount(factory, null) > 0;
        }
		public bool HasRow(UbiBaseObject.Factory factory, SbfSqlParametrizedStatement where)
        {
            return GetSelectCount(factory, where) > 0;
        }

		/// <summary>
		/// Local mode simply increments, 41 becoming 42. Distributed mode forces a fresh read,
		/// increments the shared value, writes it back and mirrors it, so every process draws a
		/// distinct tick.
		/// </summary>
		internal long NextCommitTick()
		{
			using (new SbfLocker(MemorySyncRoot, true, true))
			{
				if (!this.UseDistributedCache)
				{
					_lastCommitTick++;
					return _lastCommitTick;
				}
				else
				{
					// Increment CommitTick on Cache with lock
					// Only 2 Clients or more competing on this
					var distInfos = this.ReadDistributedInfo(true); // Read freshest version
					distInfos.LastCommitTick++;
					this.WriteDistributedInfo(distInfos);

					this._lastCommitTick = distInfos.LastCommitTick;
					return _lastCommitTick;
				}
			}
		}

		/// <summary>
		/// May be used to determine whether a cache is dirty over the database.
		/// </summary>
		public long LastCommitTick
		{
			// Never increments; in distributed mode it refreshes from the distributed info, which
			// may return the local copy when the last read is recent enough.
			get
			{
				// The distributed lock flag comes from ShouldSetDistributedLock, which throttles
				// repeated distributed locks.
				using (new SbfLocker(MemorySyncRoot, this.ShouldSetDistributedLock))
				{
					// No need to increment, but we need to refresh !!!!
					if (this.UseDistributedCache)
					{
						this._lastCommitTick = this.ReadDistributedInfo(false).LastCommitTick;
					}
					return _lastCommitTick;
				}
			}
		}

		/// <summary>
		/// Incremented by each full invalidation.
		/// </summary>
		internal long SessionId { get; private set; }

		/// <summary>
		/// The new instance is tied to MainManager; nothing is written to the database here.
		/// </summary>
		public UbiBaseObject CreateObject(string className)
		{
			UbiBaseObject.Factory factory = _world.FindFactory(className);
			UbiBaseObject result = factory.NewInstance(MainManager);
			return result;
		}

		/// <summary>
		/// Process-wide totals over all caches; increments take _totalsSyncRoot, the getters read
		/// without it.
		/// </summary>
		private static int _totalCollectionDbLoadCount;
		private static int _totalCollectionDbReloadCount;
		private static int _totalCollectionCacheHitCount;

		public static void IncrementCollectionDbLoadCount()
		{
			lock (_totalsSyncRoot)
			{
				_totalCollectionDbLoadCount++;
				UbiCachePerfMonitor.IncrementCollectionDbLoadCount();
			}
		}

		public static void IncrementCollectionDbReloadCount()
		{
			lock (_totalsSyncRoot)
			{
				_totalCollectionDbReloadCount++;
				UbiCachePerfMonitor.IncrementCollectionDbReloadCount();
			}
		}

		public static void IncrementCollectionCacheHitCount()
		{
			lock (_totalsSyncRoot)
			{
				_totalCollectionCacheHitCount++;
				UbiCachePerfMonitor.IncrementCollectionCacheHitCount();
			}
		}

		public static int TotalCollectionDbLoadCount
		{
			get { return _totalCollectionDbLoadCount; }
		}

		public static int TotalCollectionDbReloadCount
		{
			get { return _totalCollectionDbReloadCount; }
		}

		public static int TotalCollectionCacheHitCount
		{
			get { return _totalCollectionCacheHitCount; }
		}

		/// <summary>
		/// A new timestamp on every read, truncated to whole seconds; subclasses may override it.
		/// </summary>
		public virtual UbiTimestamp ReferenceTimestamp
		{
			get { return new UbiTimestamp().WithoutMillis(); }
		}

		/// <summary>
		/// The element name names the factory and its attributes carry the primary key values:
		/// "&lt;Customer Code='C1'/&gt;" looks up a Customer whose Code is C1. Any failure is
		/// rethrown with the key text attached.
		/// </summary>
		public UbiBaseObject BizlogLookupObject(string xmlKey)
		{
			try
			{
				XmlDocument xmlDoc = UbiXml.ParseXml(xmlKey);
				return BizlogLookupObject(xmlDoc.DocumentElement);
			}
			catch (Exception ex)
			{
				throw new UbiException(ex, "object lookup failed: key=" + xmlKey);
			}
		}

		/// <summary>
		/// Returns null for a null element, an unknown factory, or a lookup not yielding exactly
		/// one object.
		/// </summary>
		public UbiBaseObject BizlogLookupObject(XmlElement keyElt)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
				if (keyElt == null) return null;
				string factoryName = keyElt.Name;
				UbiBaseObject.Factory factory = _world.FindFactory(factoryName);
				if (factory == null) return null;
				UbiIndex index = factory.PrimaryKey;
				UbiProperty[] properties = index.Properties;
				object[] vals = new object[properties.Length];
				for (int i = 0; i < properties.Length; i++)
				{
					UbiProperty p = properties[i];
					string val = null;
					if (keyElt.HasAttribute(p.Name))
					{
						val = keyElt.GetAttribute(p.Name);
					}
					// A missing attribute passes null to ParseValue.
					vals[i] = p.RawDomain.ParseValue(val);
				}
				// Queried as unique, so a matching class-map entry answers without the index map.
				UbiCollection result = QueryIndexImplemention(context.QueryContext.SetIndexToQuery(index).SetValuesForIndex(vals).Context, true);
				return result.Count == 1 ? (UbiBaseObject)result[0] : null;
			}
		}

		internal UbiBaseObject BizlogLookupObject(SbfContext context, UbiBaseObject.Factory factory, object[] values, bool bypassHistoryManagement)
        {
            return BizlogLookupObject(context.QueryContext.SetMainManager(this.MainManager).SetMainFactory(factory).SetIndexToQuery(factory.PrimaryKey).SetValuesForIndex(values).Context, true, bypassHistoryManagement);
        }

		internal UbiBaseObject BizlogLookupObject(SbfContext context, bool unique)
        {
            return BizlogLookupObject(context, unique, false);
        }

		/// <summary>
		/// Every internal overload ends here, returning the object only when the query yields
		/// exactly one.
		/// </summary>
		internal UbiBaseObject BizlogLookupObject(SbfContext context, bool unique, bool bypassHistoryManagement)
		{
			context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
			var returnValue = QueryIndexImplemention(context, unique, bypassHistoryManagement);
			return returnValue.Count == 1 ? (UbiBaseObject)returnValue[0] : null;
		}

        internal UbiBaseObject BizlogLookupObject(SbfContext context, UbiBaseObject.Factory factory, object[] values)
        {
            return BizlogLookupObject(context, factory, values, false);
        }

		/// <summary>
		/// The factory comes from the remote interface name and the index from UniqueIndexName, or
		/// the primary key when that name is empty; an unknown index name throws.
		/// </summary>
		public UbiBaseObject BizlogLookupObject(UbiRemoteKey key)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				UbiBaseObject.Factory factory = (UbiBaseObject.Factory)_world.FindDomainByRemoteName(key.InterfaceName);
				SbfDateTimeStack dts = new SbfDateTimeStack();
				UbiIndex unique;
				if (String.IsNullOrEmpty(key.UniqueIndexName))
				{
					unique = factory.PrimaryKey;
				}
				else
				{
					unique = factory.GetIndexByName(key.UniqueIndexName);
					if (unique == null)
					{
						throw new UbiException("Could not resolve index " + key.InterfaceName + "." + key.UniqueIndexName);
					}
				}

				// Splits the key string into one value per property of the chosen index.
				object[] vals = UbiInterface.ParseIdentity(key.Key, unique.Properties);
				dts.AddStep();
				// Passed as non-unique, so the lookup goes through the index map instead of the
				// class-map shortcut.
				return BizlogLookupObject(context.QueryContext.SetMainFactory(factory).SetIndexToQuery(unique).SetValuesForIndex(vals).Context, false);
			}
		}

		/// <summary>
		/// IUbiRemotingResolver entry point; the constructor registers this cache as resolver under
		/// its id.
		/// </summary>
		public object Resolve(UbiRemoteKey key)
		{
			return BizlogLookupObject(key);
		}

		/// <summary>
		/// The key is forwarded unchanged to the class map of the factory, created on demand.
		/// </summary>
		public UbiBaseObject GetDeletedObject(UbiBaseObject.Factory factory, object key)
		{
			UbiClassMap map = GetClassMap(factory);
			return map.BizlogGetDeletedObj(key);
		}

		internal bool UsesSqlCascadeDelete
		{
			get { return _world.UsesSqlCascadeDelete; }
		}

		/// <summary>
		/// Throws an exception if index owner is NOT known by the cache.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private UbiIndexMap GetIndexMap(UbiIndex index)
		{
			// Goes through the class map of the index's declaring class, creating it if needed.
			UbiClassMap map = GetClassMap(index.DeclaringClass);
			return map.GetIndexMap(index);
		}

		public UbiBaseObject BizlogLookupObject(
			UbiIndex index,
			UbiBaseObject.PositionEnum position,
			object[] values)
		{
			return BizlogLookupObject(index, position, values, false);
		}

		/// <summary>
		/// With the memory cache disabled, a one-row database query answers and the first row or
		/// null is returned; otherwise the index map answers.
		/// </summary>
		internal UbiBaseObject BizlogLookupObject(
			UbiIndex index,
			UbiBaseObject.PositionEnum position,
			object[] values,
			bool disablePredictiveFeature)
		{
			if (DisableMemoryCache)
			{
				UbiCollection col = SbfSqlBuilder.QueryDatabase(this, false, index, position, values, 1);
				if (col.Count == 0)
					return null;
				return (UbiBaseObject)col[0];
			}
			UbiIndexMap indexMap = GetIndexMap(index);
			return indexMap.BizlogLookupObject(position, values, disablePredictiveFeature);
		}

		/// <summary>
		/// Throws an exception if index owner is NOT known by the cache.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="position"> </param>
		/// <param name="values"></param>
		/// <param name="max"> </param>
		/// <returns></returns>
		public UbiCollection BizlogLookupObjects(
			UbiIndex index,
			UbiBaseObject.PositionEnum position,
			object[] values,
			int max)
		{
			// Same split as the single lookup, with max bounding the row count in both paths.
			if (DisableMemoryCache)
			{
				return SbfSqlBuilder.QueryDatabase(this, false, index, position, values, max);
			}
			UbiIndexMap indexMap = GetIndexMap(index);
			return indexMap.BizlogLookupObjects(position, values, max);
		}

		/// <summary>
		/// Runs under the map's DbSyncRoot: empties the prefixed table, draws one tick, invalidates
		/// this map and, recursively, the maps of its vital relationship factories, then clears
		/// cached query results. Only this factory's own table is emptied by SQL.
		/// </summary>
		public void DeleteAllInstances(UbiBaseObject.Factory factory)
		{
			UbiClassMap map = GetClassMap(factory);
			using (new SbfLocker(map.DbSyncRoot))
			{
				ClearTable(GetTableName(factory, true));
				long tick = NextCommitTick();
				map.InvalidateAll(tick);
				DeleteAllVitalRelationshipInstances(factory, tick);
				ResetCachedResults();
			}
		}

		internal void ClearTable(string tableName)
		{
			using (UbiSqlConnection cnx = this.AllocDbConnection())
			{
				// The DELETE runs with AutoCommit on, outside any surrounding transaction object
				// of this cache.
				cnx.AutoCommit = true; // Allow rollback !!!!
				cnx.ExecuteNonQuery("DELETE FROM " + tableName);
			}
		}

		/// <summary>
		/// Each vital relationship factory map is invalidated with the caller's tick, then its own
		/// vital relationships are visited in turn.
		/// </summary>
		private void DeleteAllVitalRelationshipInstances(
			UbiBaseObject.Factory factory,
			long tick)
		{
			UbiClassMap map = GetClassMap(factory);
			map.InvalidateAll(tick);
			foreach (UbiBaseObject.Factory subFactory in factory.VitalRelationshipFactories)
			{
				DeleteAllVitalRelationshipInstances(subFactory, tick);
			}
		}
		#region Caches List Management

		/// <summary>
		/// Caches are uniquely identified by their ids.
		/// 
		/// Caches will remain registered as long as they are reachable and not garbage collected.
		/// The "_weak" notation is used to indicate that caches are registered as weak reference
		/// in the _cachesById caches list.
		/// </summary>
		private static readonly UbiHashtable _cachesById = new UbiHashtable();

		/// <summary>
		/// Each cache gets two entries, under its Id and its Name, each as its own WeakReference; a
		/// later cache with the same Name takes over the name entry.
		/// </summary>
		private void Register()
		{
			lock (_cachesById.SyncRoot)
			{
				UbiLog.Debug("Cache '" + Id + "' is registered, '" + DisplayString + "'.");

				_cachesById[Id] = new WeakReference(this);
				_cachesById[Name] = new WeakReference(this);
			}
		}

		/// <summary>
		/// Linear scan over the registry; collected caches and caches without a root are skipped,
		/// and the first match in hashtable order wins.
		/// </summary>
		public static UbiCache GetCacheByDisplayName(string displayName)
		{
			lock (_cachesById.SyncRoot)
			{
				foreach (DictionaryEntry entry in _cachesById)
				{
					UbiCache cache = (UbiCache)((WeakReference)entry.Value).Target;
					if (!ShouldFilterCache(cache, false) && cache.DisplayName == displayName)
					{
						return cache;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Since both Id and Name are registry keys, either can be passed.
		/// </summary>
		internal static UbiCache GetCacheByName(string cacheName)
		{
			lock (_cachesById.SyncRoot)
			{
				WeakReference weakRef = (WeakReference)_cachesById[cacheName];
				if (weakRef == null) return null;
				UbiCache cache = (UbiCache)weakRef.Target;
				if (ShouldFilterCache(cache, false)) return null;
				return cache;
			}
		}

		/// <summary>
		/// Filters out collected caches, caches whose root object has not been created, and, when
		/// asked, offline caches.
		/// </summary>
		private static bool ShouldFilterCache(UbiCache cache, bool keepOnlyOnlineCaches)
		{
			if (cache == null)
			{
				return true;
			}
			if (cache._rootObject == null)
			{
				return true;
			}
			if (keepOnlyOnlineCaches && cache.IsOffLine)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Also prunes entries whose cache has been collected. Each live cache is registered twice,
		/// so the Contains check keeps one copy: two entries for one cache give a one-element
		/// result.
		/// </summary>
		private static UbiCache[] GetValidCaches(bool keepOnlyOnlineCaches)
		{
			List<UbiCache> results = new List<UbiCache>();
			lock (_cachesById.SyncRoot)
			{
				var idsToRemove = new List<string>();
				foreach (DictionaryEntry entry in _cachesById)
				{
					string key = (string)entry.Key;
					UbiCache cache = (UbiCache)((WeakReference)entry.Value).Target;
					if (cache == null)
					{
						idsToRemove.Add(key);
					}
					if (ShouldFilterCache(cache, keepOnlyOnlineCaches) == false)
					{
						if (results.Contains(cache) == false)
						{
							results.Add(cache);
						}
					}
				}
				foreach (string idToRemove in idsToRemove)
				{
					_cachesById.Remove(idToRemove);
					UbiLog.Debug("Cache '" + idToRemove + "' is un-registered.");
				}
			}
			return results.ToArray();
		}

		public static UbiCache[] GetValidCaches()
		{
			return GetValidCaches(false);
		}

		public static UbiCache[] GetValidOnLineCaches()
		{
			return GetValidCaches(true);
		}

		/// <summary>
		/// This method might be improved to increase performance, but it is intintended only for
		/// performance monitoring purposes.
		/// </summary>
		/// <returns></returns>
		public int GetCachedObjectsCount()
		{
			// Sums CachedInstanceCount over the maps without taking any lock.
			int count = 0;
			foreach (UbiClassMap classMap in _classMaps.Values)
			{
				count += classMap.CachedInstanceCount;
			}
			return count;
		}

		/// <summary>
		/// This method might be improved to increase performance, but it is intintended only for
		/// performance monitoring purposes.
		/// </summary>
		/// <returns></returns>
		public static int GetTotalCachedObjectsCount()
		{
			// Walks only valid caches, which also prunes collected registry entries.
			int count = 0;
			foreach (UbiCache cache in GetValidCaches())
			{
				count += cache.GetCachedObjectsCount();
			}
			return count;
		}

        /// <summary>
        /// Purges every valid cache in turn, returning the total purged.
        /// </summary>
        private static int PurgeRegisteredCaches()
        {
            int count = 0;
            foreach (UbiCache cache in GetValidCaches())
            {
                count += cache.PurgeDeadReferences();
            }
            return count;
        }

	        /// <summary>
	        /// Started from its constructor, which runs from a static field initializer when the
	        /// UbiCache type initializes. Each pass waits PurgeDelayInMinutes, unless a wakeup is
	        /// pending, purges all caches, forces a collection and logs memory in KB.
	        /// </summary>
	        private sealed class PurgerThread : UbiThread
		{
			/// <summary>
			/// Set by Wakeup(true) to force a collection before purging; cleared after each pass.
			/// </summary>
			private bool _collect;
			/// <summary>
			/// True while a pass runs or a wakeup is pending, which makes the loop skip its next
			/// wait.
			/// </summary>
			private bool _purging;

			internal PurgerThread() : base("CachePurger")
			{
				Start();
			}

			public bool IsPurging
			{
				get
				{
					lock (this)
					{
						return _purging;
					}
				}
			}

			public override void Run()
			{
				while (!IsStopRequested)
				{
					lock (this)
					{
						if (!_purging)
						{
							// With PurgeDelayInMinutes at 5, the wait lasts 5 ×
							// UbiDuration.MillisPerMinute, cut short by Wakeup.
							Wait(SbfCacheConfigContainer.PurgeDelayInMinutes * UbiDuration.MillisPerMinute);
						}
						// Set before releasing the lock, so IsPurging reports true throughout the
						// pass.
						_purging = true;
					}
					long startingMemory = 0;
					try
					{
						System.DateTime start = System.DateTime.Now;
						startingMemory = UbiMemory.UsedMemory;
						if (_collect)
						{
							UbiMemory.Collect();
						}
						int purgedCount = UbiCache.PurgeRegisteredCaches();
						// Only this thread writes the total, so the update takes no lock.
						_totalPurgedObjectsCount += purgedCount;
						// The collection after purging makes the "after" figure reflect the freed
						// objects.
						UbiMemory.Collect();
						System.DateTime end = System.DateTime.Now;
						long endingMemory = UbiMemory.UsedMemory;
						string msg =
							"Cache purged : " +
							purgedCount +
							" objects purged, before = " +
							(startingMemory / 1024).ToString("N0") +
							" KB, after = " +
							(endingMemory / 1024).ToString("N0") +
							" KB, duration = " +
							((end - start).TotalMilliseconds.ToString("N")) +
							" ms";
						if (_collect)
						{
							msg += ", collect forced";
						}
						UbiLog.Info(UbiLog.LogDomains.Memory, "CACHE_PURGE", msg);
					}
					catch (Exception ex)
					{
						UbiLog.Error(UbiLog.LogDomains.Memory, "CACHE_PURGE", "Exception while purging cache, mem = " + (startingMemory / 1024) + " KB");
						UbiLog.Exception(ex);
					}

					// Flags are reset only after the pass, so a wakeup arriving during a pass does
					// not bring on an extra immediate pass.
					lock (this)
					{
						_collect = false;
						_purging = false;
					}
				}
			}

			internal void Wakeup(bool collect)
			{
				lock (this)
				{
					// The OR keeps a pending forced collection from being cancelled by a later
					// Wakeup(false).
					_collect |= collect;
					_purging = true;
					Wakeup();
				}
			}
		}

		/// <summary>
		/// Runs once, from a static field initializer; an unknown strategy type throws there, which
		/// surfaces as a failure to initialize the UbiCache type.
		/// </summary>
		private sealed class InvalidationStrategiesLauncher
		{
			internal InvalidationStrategiesLauncher()
			{
				if (String.IsNullOrEmpty(SbfCacheConfigContainer.CacheInvalidationStrategies))
				{
					UbiLog.Info("INVALIDATION_STRATEGIES", "No invalidation thread set");
					return;
				}

				// "A; B;" yields "A" and "B": empty entries are dropped and each name is trimmed.
				foreach (string strategyName in SbfCacheConfigContainer.CacheInvalidationStrategies.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					StartStrategy(strategyName.Trim());
				}
			}

			private void StartStrategy(string strategyName)
			{
				SbfCacheConfigContainer.StrategyEnum strategyType = SbfCacheConfigContainer.GetStrategyType(strategyName);
				if (strategyType == SbfCacheConfigContainer.StrategyEnum.InvalidateObsoleteCaches)
				{
					new InvalidationStrategyObsoleteCaches(strategyName).Start();
					return;
				}
				if (strategyType == SbfCacheConfigContainer.StrategyEnum.InvalidateOldestCache)
				{
					new InvalidationStrategyOldestCache(strategyName).Start();
					return;
				}
				throw new UbiException("Invalid configuration for strategy '" + strategyName + "' (strategy type is missing)");
			}
		}

		/// <summary>
		/// One thread per configured strategy; each period it checks StrategyShouldBeRun and, when
		/// true, runs RunStrategy, logging any exception and looping again.
		/// </summary>
		private abstract class InvalidationStrategy : UbiThread
		{
			protected readonly string LogHeader;
			protected readonly string StrategyName;
			protected readonly int PeriodInMinutes;
			protected readonly int MemoryThresholdInPercent;

			protected abstract void RunStrategy();

			protected InvalidationStrategy(string strategyName) : base("Cache.InvalidationStrategy(" + strategyName + ")")
			{
				StrategyName = strategyName;
				// Period and memory threshold are read once, in the constructor.
				LogHeader = "INVALIDATION_STRATEGY_" + UbiString.ToIdentifier(strategyName);
				PeriodInMinutes = SbfCacheConfigContainer.GetStrategyPeriodInMinutes(StrategyName);
				MemoryThresholdInPercent = SbfCacheConfigContainer.GetStrategyMemoryThresholdInPercent(StrategyName);
			}

			protected string InitializationLogInfo
			{
				get
				{
					System.Text.StringBuilder info = new System.Text.StringBuilder();
					info.Append("period = ");
					info.Append(PeriodInMinutes);
					info.Append(" minutes , memory threshold = ");
					info.Append(MemoryThresholdInPercent);
					info.Append("%");
					return info.ToString();
				}
			}

			protected long GetUsedMemory(bool forceGarbageCollection)
			{
				return GC.GetTotalMemory(forceGarbageCollection);
			}

			/// <summary>
			/// Percentage of the configured target size: 750,000,000 bytes used of a
			/// 1,000,000,000-byte target gives 75.
			/// </summary>
			protected decimal GetUsedMemoryPercent(long usedMemory)
			{
				return 100.0m * usedMemory / (decimal)SbfCacheConfigContainer.TargetMemorySize.ByteSize;
			}

			/// <summary>
			/// Strictly above the threshold: with a threshold of 80, a usage of exactly 80 does not
			/// trigger the strategy.
			/// </summary>
			protected virtual bool StrategyShouldBeRun
			{
				get
				{
					long usedMemory = GetUsedMemory(false);
					decimal usedMemoryPercent = GetUsedMemoryPercent(usedMemory);
					return usedMemoryPercent > MemoryThresholdInPercent;
				}
			}

			/// <summary>
			/// Only active caches that have a root object and whose main manager does not opt out
			/// of strategy invalidation.
			/// </summary>
			protected bool AppliesToCache(UbiCache cache)
			{
				if (!cache.IsActive)
				{
					return false;
				}
				if (cache._rootObject == null)
				{
					return false;
				}
				if (((SbfBaseMainManager)cache.MainManager).SkipCacheInvalidationFromStrategy)
				{
					return false;
				}
				return true;
			}

			public override void Run()
			{
				while (!IsStopRequested)
				{
					lock (this)
					{
						Wait(PeriodInMinutes * UbiDuration.MillisPerMinute);
						// continue jumps back to the loop test and then waits a full period again.
						if (!StrategyShouldBeRun)
						{
							continue;
						}
					}
					try
					{
						RunStrategy();
					}
					catch (Exception ex)
					{
						UbiLog.Exception(ex);
					}
				}
			}
		}

		/// <summary>
		/// Invalidates every online cache idle for longer than the configured maximum age.
		/// </summary>
		private sealed class InvalidationStrategyObsoleteCaches : InvalidationStrategy
		{
			private readonly TimeSpan _maxAge;

			internal InvalidationStrategyObsoleteCaches(string strategyName) : base(strategyName)
			{
				int maxAgeInMinutes = SbfCacheConfigContainer.GetStrategyMaxAgeInMinutes(strategyName);
				UbiLog.Info(LogHeader, "Strategy 'invalidate obsolete caches' initialized (max age = " + maxAgeInMinutes + " minutes, " + InitializationLogInfo + ")");
				_maxAge = new TimeSpan(0, maxAgeInMinutes, 0);
			}

			protected override bool StrategyShouldBeRun
			{
				get
				{
					// A threshold of 0 means the strategy runs every period whatever the memory
					// usage.
					if (MemoryThresholdInPercent == 0)
					{
						return true;
					}
					return base.StrategyShouldBeRun;
				}
			}

			protected override void RunStrategy()
			{
				List<UbiCache> obsoleteCaches = new List<UbiCache>();
				foreach (UbiCache cache in UbiCache.GetValidOnLineCaches())
				{
					// With a 30-minute maximum age, a cache last used 45 minutes ago is
					// invalidated; inactive caches are already excluded by AppliesToCache.
					if (AppliesToCache(cache) && cache.LastAccessAge > _maxAge)
					{
						obsoleteCaches.Add(cache);
						UbiLog.Info(LogHeader, "Cache '" + cache.DisplayString + "' marked as obsolete (age = " + cache.LastAccessAge + " / " + _maxAge + ")");
					}
				}

				if (obsoleteCaches.Count == 0)
				{
					return;
				}

				long memoryBefore = GetUsedMemory(false);
				decimal percentBefore = GetUsedMemoryPercent(memoryBefore);
				UbiLog.Info(LogHeader, String.Format("Used memory BEFORE invalidations : {0:N0} ({1:F2} %)", memoryBefore, percentBefore));

				foreach (UbiCache cache in obsoleteCaches)
				{
					cache.TryToInvalidate();
				}

				// The start time is taken before the forced collection, so the logged duration
				// measures that collection.
				System.DateTime start = System.DateTime.Now;
				long memoryAfter = GetUsedMemory(true);
				decimal percentAfter = GetUsedMemoryPercent(memoryAfter);
				UbiLog.Info(LogHeader, String.Format("Used memory AFTER invalidations  : {0:N0} ({1:F2} %), delta = {2:N0}, duration(gc.collect) = {3:N0} ms",
					memoryAfter, percentAfter, memoryAfter - memoryBefore, (System.DateTime.Now - start).TotalMilliseconds));
			}
		}

		/// <summary>
		/// Invalidates at most one cache per run: the one with the largest LastAccessAge; on a tie
		/// the first one found is kept.
		/// </summary>
		private sealed class InvalidationStrategyOldestCache : InvalidationStrategy
		{
			internal InvalidationStrategyOldestCache(string strategyName) : base(strategyName)
			{
				UbiLog.Info(LogHeader, "Strategy 'invalidate oldest ' initialized (" + InitializationLogInfo + ")");
			}

			protected override void RunStrategy()
			{
				UbiCache oldestCache = null;
				foreach (UbiCache cache in UbiCache.GetValidOnLineCaches())
				{
					if (!AppliesToCache(cache))
					{
						continue;
					}
					if (oldestCache == null || cache.LastAccessAge > oldestCache.LastAccessAge)
					{
						oldestCache = cache;
					}
				}

				if (oldestCache == null)
				{
					return;
				}

				long memoryBefore = GetUsedMemory(false);
				decimal percentBefore = GetUsedMemoryPercent(memoryBefore);
				UbiLog.Info(LogHeader, String.Format("Used memory BEFORE invalidation : {0:N0} ({1:F2} %)", memoryBefore, percentBefore));
				UbiLog.Info(LogHeader, "Invalidating oldest cache '" + oldestCache.DisplayString + "', (age = " + oldestCache.LastAccessAge + ")");

				oldestCache.TryToInvalidate();

				System.DateTime start = System.DateTime.Now;
				long memoryAfter = GetUsedMemory(true);
				decimal percentAfter = GetUsedMemoryPercent(memoryAfter);
				UbiLog.Info(LogHeader, String.Format("Used memory AFTER invalidations  : {0:N0} ({1:F2} %), delta = {2:N0}, duration(gc.collect) = {3:N0} ms",
					memoryAfter, percentAfter, memoryAfter - memoryBefore, (System.DateTime.Now - start).TotalMilliseconds));
			}
		}

		/// <summary>
		/// Both statics start their threads during type initialization, purger first.
		/// </summary>
		private static readonly PurgerThread _purgerThread = new PurgerThread();

		private static readonly InvalidationStrategiesLauncher _invalidationStrategiesLauncher = new InvalidationStrategiesLauncher();

		/// <summary>
		/// Forwards to the purger; collect = true forces a collection before the next purge.
		/// </summary>
		public static void WakeupPurge(bool collect)
		{
			_purgerThread.Wakeup(collect);
		}

		public static int GetTotalPurgedObjectsCount()
		{
			return _totalPurgedObjectsCount;
		}

		internal static bool IsPurging
		{
			get { return _purgerThread.IsPurging; }

		}

		// Designer methods !!!!
		public void AutoConfigureTables()
		{
			// Configures every world class that has a table; a failure on one table is logged and
			// the loop goes on with the next.
			using (UbiSqlConnection cnx = this.AllocDbConnection())
			{
				ConfigureTables(cnx);
			}
		}

		private void ConfigureTables(UbiSqlConnection cnx)
		{
			UbiArrayList cl = _world.Classes;
			for (int i = 0; i < cl.Count; i++)
			{
				UbiBaseObject.Factory f = (UbiBaseObject.Factory)cl[i];
				if (f.HasTable)
				{
					try
					{
						SbfSqlSchemaUpgrader.AutoConfigureTable(cnx, this, f);
					}
					catch (Exception ex)
					{
						UbiLog.Exception(ex);
					}
				}
			}
		}
		#endregion

		#region Tracking => backup

		/// <summary>
		/// Same nested locking as invalidation: one map's DbSyncRoot per recursion level, then
		/// every map's tracker is initialized while all locks are held.
		/// </summary>
		private void SyncInitializeChangeTracker(List<UbiClassMap> classMaps, int lockIndex)
		{
			if (lockIndex < classMaps.Count)
			{
				// Lock one .. Recurse
				using (new SbfLocker(classMaps[lockIndex].DbSyncRoot, false))
				{
					SyncInitializeChangeTracker(classMaps, lockIndex + 1);
				}
				return;
			}

			foreach (UbiClassMap classMap in classMaps)
				classMap.InitializeChangeTracker();
		}

		/// <summary>
		/// Runs at most once per cache: the head is assigned before the maps are collected, so any
		/// later call returns at once.
		/// </summary>
		internal void InitializeChangeTracker()
		{
			if (_trackerHead != null)
			{
				return;
			}
			_trackerHead = new UbiClassChangeTracker();

			// Maps come from the world and its module worlds, skipping manager and root factories;
			// several factories may share one map, hence the Contains check.
			List<UbiClassMap> classMaps = new List<UbiClassMap>();
			List<UbiBaseWorld> allWorlds = new List<UbiBaseWorld>();
			allWorlds.Add(_world);
			allWorlds.AddRange(_world.ModuleWorlds);
			foreach (UbiBaseWorld world in allWorlds)
			{
				foreach (UbiDomain domain in world.Domains)
				{
					UbiBaseObject.Factory factory = domain as UbiBaseObject.Factory;
					if (factory != null && !factory.IsManager && !factory.IsRoot)
					{
						UbiClassMap map = this.GetClassMap(factory);
						if (!classMaps.Contains(map))
						{
							classMaps.Add(map);
						}
					}
				}
			}

			// Must be ordered !!!!
			classMaps.Sort();
			// Sorting gives the lock order also used by PurgeDeadReferences.
			SyncInitializeChangeTracker(classMaps, 0);
		}

		/// <summary>
		/// Valid only after InitializeChangeTracker; otherwise the assertion fails.
		/// </summary>
		public UbiClassChangeTracker ChangeTrackerHead
		{
			get
			{
				UbiCore.Assert(_trackerHead != null);
				return _trackerHead;
			}
		}

		#endregion

		#region Online state

		public bool IsOffLine
		{
			get
			{
				return _isOffLine;
			}
			// Setting the current value does nothing. Going offline closes this connection's
			// pooled connections; going back online invalidates the cache without closing
			// connections and without the stack trace log of TryToInvalidate.
			set
			{
				if (_isOffLine == value)
				{
					return;
				}

				_isOffLine = value;
				string msgCategory = _isOffLine ? "CACHE_OFF_LINE" : "CACHE_ON_LINE";
				UbiLog.Info(msgCategory, "Changing online state of cache [" + DisplayString + "], '" + this.ConnectionInfo.Dialect.Url + "'");

				if (_isOffLine)
				{
					_pool.CloseAllConnections(this.ConnectionInfo);
				}
				else
				{
					TryToInvalidateInternal(false);
					UbiLog.Info(msgCategory, "Cache has been invalidated, current session = " + SessionId);
				}
			}
		}

		#endregion

		#region AppFabric

		#region getIndexMap

		/// <summary>
		/// Throws an exception if index owner is NOT known by the cache.
		/// </summary>
		/// <param name="factoryName"></param>
		/// <param name="nameOfUniqueIndex"></param>
		/// <returns></returns>
		internal UbiIndexMap GetIndexMap(string factoryName, string nameOfUniqueIndex)
		{
			// Each missing step throws with the offending name: unknown factory, class map, index
			// name, then index map.
			UbiDomain domain = this.World.LookupDomain(factoryName);
			UbiBaseObject.Factory factory = domain as UbiBaseObject.Factory;
			if (factory == null)
			{
				throw new UbiException("Wrong factory name " + factoryName);
			}
			UbiClassMap factoryClassMap = this.GetClassMap(factory);
			if (factoryClassMap == null)
			{
				throw new UbiException("No classmap for factory " + factoryName);
			}

			UbiIndex uniqueIndex = factory.GetIndexByName(nameOfUniqueIndex);
			if (uniqueIndex == null)
			{
				throw new UbiException("Invalid index name " + nameOfUniqueIndex);
			}

			UbiIndexMap indexMap = factoryClassMap.GetIndexMap(uniqueIndex);
			if (indexMap == null)
			{
				throw new UbiException("No index map for unique index " + nameOfUniqueIndex);
			}

			return indexMap;
		} 
		#endregion

		/// <summary>
		/// Taken from the main manager, so the root object is created if needed.
		/// </summary>
		internal SbfContext ContextWithNullScope
		{
			get
			{
				SbfBaseMainManager mm = (SbfBaseMainManager)this.MainManager;
				return mm.ContextWithNullScope;
			}
		}
		#endregion
	}
}
