/*
 * Chains the public constructors into one private constructor that sets up locks, maps, pool and
 * flags, registers the cache, and may run a migration script or join the distributed cache. The
 * other members build the information and sequence managers during InitializeTables and give each
 * sequence its starting value from the current maximum stored in the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        /// <summary>
        /// Uses the world name as cache name, with no display name.
        /// </summary>
        public UbiCache(
            SbfSqlConnectionInfo connectionInfo,
            UbiBaseWorld world)
            :this(connectionInfo, world, world.Name, null)
        {
        }


        /// <summary>
        /// Every cache built this way gets a fresh GUID as id.
        /// </summary>
        public UbiCache(
			SbfSqlConnectionInfo connectionInfo,
			UbiBaseWorld world,
			string name,
			string displayName)
            : this(connectionInfo, world, name, displayName, SbfGuidFactory.NewGuid().ToString())
        {
        }

        private UbiCache(
            SbfSqlConnectionInfo connectionInfo,
            UbiBaseWorld world,
            string name,
            string displayName,
            string contextId)
        {
            // Kept for diagnosis: the stack that created this cache.
            _initStackTrace = Environment.StackTrace;
            _name = ToValidName(name);
            _memorySyncRoot = new UbiLock(this, "Cache(" + _name + ")");
            // Fixed lock level for the memory lock.
            _memorySyncRoot.LockLevel = 3;
            _displayName = displayName;
            _classMaps = new Dictionary<string, UbiClassMap>();
            _pool = UbiSqlConnectionPool.Instance;
            _connectionInfo = connectionInfo;

            _world = world;

            // First call, so it creates QueryCache.
            ResetCachedResults();

            // Read-only and design modes start from the configuration defaults.
            _isReadOnly = SbfCacheConfigContainer.ForceReadOnly;
            IsDesignMode = SbfCacheConfigContainer.ForceDesignMode;

            _id = contextId;
            // Registration happens before the later steps, so a cache whose construction fails
            // after this point may still be listed until collected.
            Register();

            IdentityManager = new UbiIdentityManager(this);
            _managerTable = new UbiHashtable();

            if (world != null)
            {
                _parameterValues = new object[world.CacheParameters.Count];
            }

            // Makes this cache the resolver of remote keys carrying its id.
            UbiRemotingRegistry.RegisterResolver(_id, this);

            if (SbfCacheConfigContainer.MonitorPerformance)
            {
                UbiCachePerfMonitor.Initialize();
            }

            if (!String.IsNullOrEmpty(SbfCacheConfigContainer.ProcessMigrationScript))
            {
                // ProcessMigrationScript throws even on success, so the constructor never
                // completes while that setting is configured.
                ProcessMigrationScript();
            }

            if (world != null &&
                world.NeedDirtyObjectsFeature() &&
                SbfCacheConfigContainer.UseDirtyObjects)
            {
                _pool.InitDirtyObjectsManagement();
            }


            // AppFabric -------------------------------------------------------

            if (this.UseDistributedCache)
            {
                // The driver reports whether this is the first distributed cache; the forced read
                // then starts the local tick from the shared value.
                this.IsFirstDistributedCache = SbfAppFabricHelper.Driver.InitCache(this);

                // Set Cache's LastCommitTick from AppFabric
                _lastCommitTick = this.ReadDistributedInfo(true).LastCommitTick;
            }
        }

        #region FIELDS
        /// <summary>
        /// Builds the information manager, configures the information table, reusing the columns
        /// CreateMissingTablesAndColumns recorded for it, then calls Initialize once the table is
        /// ready.
        /// </summary>
        private void CreateInformationsManager(
			UbiSqlConnection cnx,
			IDictionary<UbiBaseObject.Factory, List<UbiProperty>> preCreatedColumnsByFactory,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			_informationManager = (UbiInformationManager)_world.InformationManagerFactory.NewInstance(MainManager);

			UbiInformationObject.Factory iFactory = _world.InformationManagerFactory.InformationFactory;
			List<UbiProperty> usefulDefaultColumns = null;
			// Without a map, or without an entry for the information factory, usefulDefaultColumns
			// stays null.
			if (preCreatedColumnsByFactory != null)
			{
				preCreatedColumnsByFactory.TryGetValue(iFactory, out usefulDefaultColumns);
			}

			// A null connection means the caller holds none; a pooled connection is opened and
			// disposed here.
			if (cnx == null)
			{
				using (cnx = this.AllocDbConnection())
				{
					SbfSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.InformationManagerFactory.InformationFactory, false, usefulDefaultColumns, offLineCommandsLauncher, onLineCommandsLauncher);
				}
			}
			else
			{
				SbfSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.InformationManagerFactory.InformationFactory, false, usefulDefaultColumns, offLineCommandsLauncher, onLineCommandsLauncher);
			}
			_informationManager.Initialize();
		}

        /// <summary>
        /// Does nothing without a sequence factory; otherwise configures the sequence table, then
        /// gives every sequence its starting value and lets the world initialize its own.
        /// </summary>
        private void CreateSequenceManager(
			UbiSqlConnection cnx,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
			SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
		{
			if (_world.SequenceManagerFactory == null) return;
			_sequenceManager = (UbiSequenceManagerObject)_world.SequenceManagerFactory.NewInstance(MainManager);
			if (cnx == null)
			{
				using (UbiSqlConnection ownCnx = this.AllocDbConnection())
				{
					SbfSqlSchemaUpgrader.ConfigureTable(ownCnx, this, _world.SequenceManagerFactory.SequenceFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
				}
			}
			else
			{
				SbfSqlSchemaUpgrader.ConfigureTable(cnx, this, _world.SequenceManagerFactory.SequenceFactory, false, null, offLineCommandsLauncher, onLineCommandsLauncher);
			}
			// Receives null when the caller passed null, and then opens its own connection.
			InitializeSequences(cnx);
			_world.InitializeSequences(this);
		}
        #endregion

        #region METHODS

        private static string ToValidName(string name)
        {
            return UbiString.ToIdentifier(name);
        }
        
        /// <summary>
        /// Runs every line of the configured file as one SQL statement on a single connection,
        /// logging a heartbeat every 1000 lines. On success the file is renamed, "m.sql" becoming
        /// "m.sql.imported", and an exception reports the import, so startup stops there either
        /// way.
        /// </summary>
        private void ProcessMigrationScript()
        {
            string category = "MIGRATION_SCRIPT";
            string migrationScriptPath = SbfCacheConfigContainer.ProcessMigrationScript;
            UbiLog.Info(category, "Will use script stored in '" + migrationScriptPath + "'");
            // -1 in the error log means the file could not be opened.
            int lineNumber = -1;
            System.DateTime start = System.DateTime.Now;
            string sqlCommand = null;
            try
            {
                using (System.IO.TextReader reader = new System.IO.StreamReader(migrationScriptPath))
                {
                    lineNumber = 0;
                    using (UbiSqlConnection cnx = AllocDbConnection())
                    {
                        while ((sqlCommand = reader.ReadLine()) != null)
                        {
                            lineNumber++;
                            if (lineNumber % 1000 == 0)
                            {
                                TimeSpan ellapsed = System.DateTime.Now - start;
                                UbiLog.Info(category, "Heartbeat : line = " + lineNumber + ", ellapsed time = " + ellapsed + ", command = '" + sqlCommand + "'");
                            }

                            cnx.ExecuteNonQuery(sqlCommand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UbiLog.Error(category, "Migration failed. Line number = " + lineNumber + ", last command = '" + sqlCommand + "', error = " + UbiException.GetMessage(ex) + ", elapsed time = " + (System.DateTime.Now - start));
                throw;
            }
            TimeSpan duration = System.DateTime.Now - start;
            UbiLog.Info(category, lineNumber + " lines successfully imported, elapsed time = " + duration);

            string migrationScriptDonePath = migrationScriptPath + ".imported";
            System.IO.File.Move(migrationScriptPath, migrationScriptDonePath);
            UbiLog.Info(category, "File '" + migrationScriptPath + "' was successfully renamed to '" + migrationScriptDonePath + "'");

            throw new UbiException("Script '" + migrationScriptPath + "' has been successfully imported (" + lineNumber + " lines processed, duration = " + duration + ")");
        }

        /// <summary>
        /// An abstract factory takes the maximum over its subclasses, recursively: subclasses at
        /// 120 and 75 give 120. A concrete one runs SELECT MAX on its sequence column in the
        /// prefixed table. No row or any error gives 0.
        /// </summary>
        private long GetSequenceInitialValue(UbiBaseObject.Factory factory, UbiSequenceObject.SequenceContext sequenceContext)
        {
            if (factory.IsAbstract)
            {
                long maxSequenceValue = 0;
                foreach (UbiBaseObject.Factory subClass in factory.Subclasses)
                {
                    maxSequenceValue = Math.Max(maxSequenceValue, GetSequenceInitialValue(subClass, sequenceContext));
                }
                return maxSequenceValue;
            }
            string tableName = this.GetTableName(factory, true);
            string columnName = factory.GetSequenceProperty(sequenceContext).ColumnName;

            using (UbiSqlConnection cnx = AllocDbConnection())
            {

                try
                {
                    // The FROM clause is built by the dialect, which also receives the distributed
                    // cache flag.
                    using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT MAX(" + this.ConnectionInfo.Dialect.BracketName(columnName) +
                        ") FROM " + ConnectionInfo.Dialect.GetSqlFromClause(UseDistributedCache, ConnectionInfo.Dialect.BracketName(tableName))))
                    {
                        return rs.MoveNext() ? this.ConnectionInfo.Dialect.GetLong(rs, 0) : 0;
                    }
                }
                catch (Exception)
                {
                    return 0; // Should occur once at migration from old kernel
                }
            }
        }

        /// <summary>
		/// Indicates whether the database schema verification can be skipped.
		/// </summary>
		/// <param name="connection">DB connection</param>
		/// <param name="world">the valdera system</param>
		/// <returns>true if database schema is already up to date</returns>
		internal bool ShouldSkipSchemaVerification(UbiSqlConnection connection, UbiBaseWorld world)
		{
			// Skipping needs both the configuration flag and the stored meta model version equal
			// to the world's.
			if ((SbfCacheConfigContainer.SkipVerificationFromBizlogVersion) && this.InformationManager.GetInformation(world).BizlogMetaModelVersion == world.BizlogMetaModelVersion)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// For each concrete class and each of its sequence contexts: reuse the stored sequence,
		/// create it from the database maximum, or fix an uninitialized one. Every sequence is
		/// attached to its class map, and only created or fixed ones are committed.
		/// </summary>
		private void InitializeSequences(UbiSqlConnection cnx)
		{
			UbiArrayList cl = _world.Classes;
			UbiArrayList modifiedSequences = new UbiArrayList();
			foreach (UbiBaseObject.Factory f in cl)
			{
				if (!f.IsAbstract)
				{
					foreach (UbiSequenceObject.SequenceContext context in f.SequenceContexts)
					{
						UbiSequenceObject seq = _sequenceManager.GetSequenceByName(context.Name);
						if (seq == null)
						{
							seq = _sequenceManager.CreateSequence(context,
								GetSequenceInitialValue(f, context));
							modifiedSequences.Add(seq);
						}
						else if (seq.IsNotInitialized)
						{
							seq.FixInitialValue(GetSequenceInitialValue(f, context));
							modifiedSequences.Add(seq);
						}
						// Attached even when unchanged, since the class map needs every sequence.
						UbiClassMap map = GetClassMap(f);
						map.AddSequence(seq);
					}
				}
			}
			// With no caller connection, a pooled one is opened just for the commit.
			if (cnx != null)
				_sequenceManager.CommitModifiedSequences(cnx, modifiedSequences);
			else
			{
				using (cnx = this.AllocDbConnection())
				{
					_sequenceManager.CommitModifiedSequences(cnx, modifiedSequences);
				}
			}
		}
        #endregion
    }
}
