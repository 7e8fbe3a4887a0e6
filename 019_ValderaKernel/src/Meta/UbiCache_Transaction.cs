using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        /// <summary>
        /// This tick is incremented by at least one by slave and notifier at each replication cycle
        /// on the corresponding server. This prevents them to miss fast update operations.
        /// Not used on the current server, since the real cache is used instead.
        /// </summary>
		public int ReplicationTick { get; private set; }

        /// <summary>
        /// Not synchronized. The caller must serialize increments.
        /// </summary>
        public void IncrementReplicationTick()
		{
			ReplicationTick++;
		}

        // Allow to inject a different World (version) in an existing cache.
		public UbiBaseWorld World
		{
			get { return _world; }
			set { _world = value; }
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }

			// Changing the flag invalidates the whole cache first, then propagates the flag to all
			// registered managers.
			set
			{
				if (value != _isReadOnly)
				{
					_isReadOnly = value;

					// We must clean the cache for all object created before this change.
					TryToInvalidate();

					foreach (object manAsObj in _managerTable.Values)
					{
						((UbiManagerObject)manAsObj).IsReadOnly = _isReadOnly;
					}
				}
			}
		}

		public bool DisableMemoryCache
		{
			get { return _disableMemoryCache; }
			set
			{
				if (value != _disableMemoryCache)
				{
					_disableMemoryCache = value;

					// Only disabling invalidates, so memory is not kept stale. Re-enabling
					// repopulates lazily.
					if (_disableMemoryCache)
					{
						TryToInvalidate();
					}
				}
			}
		}

		public bool IsDesignMode { get; set; }

		public UbiLockManager LockManager
		{
			get
			{
				using (new SbfLocker(MemorySyncRoot))
				{
					// Allows implicite lock when World file contains neither <Locks> nor <SUBSCRIBED_LOCK> tags.
					if (!_world.UseLockManager) return null;
					if (_lockManager == null)
					{
						_lockManager = new UbiLockManager(this);
					}
					return _lockManager;
				}
			}
		}

		public SbfFatalException FatalException { get { return _fatalException; } }
		
		#region Managers

        /// <summary>
        /// Keyed by runtime type name, so a second manager of the same type replaces the first.
        /// This is no longer possible after CacheInitialized sets the table read-only.
        /// </summary>
        public void RegisterManager(UbiManager manager)
		{
			_managerTable[manager.GetType().Name] = manager;
		}

		/// <summary>
		/// Freezes the manager table, then notifies the managers and every main manager referenced
		/// from the root.
		/// </summary>
		public void CacheInitialized()
		{
			_managerTable.SetReadOnly();

			// Call CacheInitialized method for all registered non persistent managers.
			foreach (object manAsObj in _managerTable.Values)
			{
				((UbiManagerObject)manAsObj).CacheInitialized();
			}

			// Call CacheInitialized method for all main managers having a manager singleton map.
			foreach (SbfBaseMainManager mainManager in RootObject.GetAllReferencedMainManagers())
			{
				mainManager.CacheInitialized();
			}
		}

		/// <summary>
		/// Invoke BeforeCacheInitialized handlers (for non persistent managers)
		/// </summary>
		public void BeforeCacheInitialized()
		{
			// Call BeforeCacheInitialized method for all registered non persistent managers.
			foreach (object manAsObj in _managerTable.Values)
			{
				((UbiManagerObject)manAsObj).BeforeCacheInitialized();
			}

			// Call BeforeCacheInitialized method for all main managers having a manager singleton map.
			foreach (SbfBaseMainManager mainManager in RootObject.GetAllReferencedMainManagers())
			{
				mainManager.BeforeCacheInitialized();
			}
		}

        #endregion
        #region Invalidation
        public bool TryToInvalidate()
		{
			return TryToInvalidate(true);
		}

		public bool TryToInvalidate(bool closeConnections)
		{
			UbiLog.Info(UbiLog.LogDomains.CacheInvalidation, "FORCED INVALIDATION", Environment.StackTrace);
            return TryToInvalidateInternal(closeConnections);
		}

        /// <summary>
        /// Refuses, returning false, while the main manager is in a transaction. The class map list
        /// is snapshot under the memory lock and then locked through SyncTryToInvalidate.
        /// </summary>
        private bool TryToInvalidateInternal(bool closeConnections)
        {
            lock (_invalidationSyncRoot)
            {
                // Call all non persistent managers to indicate that they should be invalidated.
                if (UbiTransactionScope.IsInvolvedInTransaction(this.MainManager))
                {
                    UbiLog.Warning("CACHE", "The cache '" + DisplayString + "' could not be invalidated (it was currently involved in a transaction), stackTrace = " + Environment.StackTrace);
                    return false;
                }
                UbiClassMap sequenceClassMap = null;
                List<UbiClassMap> classMapsToInvalidate = new List<UbiClassMap>();

                using (new SbfLocker(this.MemorySyncRoot, false))
                {
                    foreach (UbiClassMap classMap in _classMaps.Values)
                    {
                        // The sequence map is held aside so it is passed separately and not
                        // invalidated with the rest.
                        if (this._sequenceManager != null && this._sequenceManager.SequenceFactory == classMap.Factory)
                        {
                            sequenceClassMap = classMap;
                        }
                        else
                        {
                            classMapsToInvalidate.Add(classMap);
                        }
                    }
                }

                SyncTryToInvalidate(classMapsToInvalidate, 0, closeConnections, sequenceClassMap);
                return true;
            }
        }

        #region Snapshot management
        public void CreateSnapShot()
		{
			// The default snapshot name is derived from the database name, for example "Sales"
			// gives "Sales_Snap01".
			CreateSnapShot(ConnectionInfo.DbName + "_Snap01");
		}

		public void CreateSnapShot(string snapName)
		{
			using (UbiSqlConnection dbCnx = this.AllocDbConnection())
			{
				CreateSnapShot(dbCnx, snapName);
			}
		}

		public static void CreateSnapShot(UbiSqlConnection cnx, string snapName)
		{
			cnx.Dialect.CreateSnapShot(cnx, snapName);
		}

		public void RestoreSnapShot()
		{
			RestoreSnapShot(ConnectionInfo.DbName + "_Snap01");
		}

		public void RestoreSnapShot(string snapName)
		{
            // Invalidates before the restore, so nothing in memory refers to pre-restore data, and
            // again after it, to drop anything loaded meanwhile. Holding _invalidationSyncRoot
            // keeps other invalidations out in between.
            lock (_invalidationSyncRoot)
            {
				TryToInvalidateInternal(true);
                using (UbiSqlConnection dbCnx = this.AllocDbConnection())
                {
                    RestoreSnapShot(dbCnx, snapName);
                }
				TryToInvalidateInternal(true);
            }
		}

		public static void RestoreSnapShot(UbiSqlConnection cnx, string snapName)
		{
			cnx.Dialect.RestoreSnapShot(cnx, snapName);
		}

		public void DropSnapShot()
		{
			DropSnapShot(ConnectionInfo.DbName + "_Snap01");
		}

		public void DropSnapShot(string snapName)
		{
			using (UbiSqlConnection dbCnx = this.AllocDbConnection())
			{
				DropSnapShot(dbCnx, snapName);
			}
		}

		public static void DropSnapShot(UbiSqlConnection cnx, string snapName)
		{
			cnx.Dialect.DropSnapShot(cnx, snapName);
		}
        #endregion

        #endregion
        #region Wakeup management

        
		#endregion

        #region Verify foreign keys

        /// <summary>
        /// Appends candidate update and delete statements for one row. Instances whose primary key
        /// is not a GUID produce nothing.
        /// </summary>
        private void GenerateInvalidForeignKeyScript(UbiBaseObject bizlogInstance, UbiProperty property, StringBuilder suggestedScript)
		{
			// Only supports GUID Primary Key !!!
			var propertyValue = bizlogInstance.BizlogContext.PrimaryKey;
			if (!(propertyValue is Guid))
			{
				return;
			}

			// N'utilise pas l'index ???
			string tableJoinColumnName = ((UbiPropertyExpression)((UbiIndexExpression)property.Expression.SubExpression).Args[0]).Property.ColumnName;
			string tableName = GetTableName(bizlogInstance.GetFactory(), true);
			string tableJoinValue = this.ConnectionInfo.Dialect.FormatGuid(propertyValue);

			suggestedScript.AppendLine("Choose update or delete ...");
			suggestedScript.AppendLine(String.Format("update {0} set {1}=null where InstanceId={2}",
				tableName, tableJoinColumnName, tableJoinValue));

			suggestedScript.AppendLine(String.Format("delete {0} where InstanceId={1}",
				tableName, tableJoinValue));

			suggestedScript.AppendLine();

		}

		/// <summary>
		/// Reports a broken reference when a key column has a value but the related object cannot
		/// be resolved. A mandatory vital relationship is instead repaired by creating sub-objects,
		/// when that is requested.
		/// </summary>
		private void VerifyForeignKey(UbiBaseObject bizlogInstance, UbiProperty property, UbiErrorContainer errorContainer, StringBuilder suggestedScript, bool withCreateVitalSubObjects)
		{
			// The referenced object was found: the foreign key is valid
			if (bizlogInstance.GetPropertyValue(property) != null)
			{
				return;
			}

			// Invalid column property values
			bool isValid = true;
			UbiIndexExpression indexExpression = (UbiIndexExpression)property.Expression.SubExpression;
			foreach (UbiPropertyExpression propertyExpression in indexExpression.Args)
			{
				// No key column value: nothing to verify
				if (bizlogInstance.GetPropertyValue(propertyExpression.Property) == null)
				{
					continue;
				}

				// Optional vital relationship: nothing to do
				if (!property.IsMandatory && property.IsVitalRelationship)
				{
					continue;
				}

				if (property.IsMandatory && property.IsVitalRelationship)
				{
					if (withCreateVitalSubObjects)
					{
						// Each repair commits in its own transaction scope.
						using (UbiTransactionScope scope = new UbiTransactionScope(bizlogInstance.MainManager))
						{
							bizlogInstance.CreateVitalSubObjects(scope.Builder, errorContainer);
							scope.Commit(errorContainer, true);
						}
					}
				}
				else
				{
					// The key column is set but the referenced object does not exist
					isValid = false;
					break;
				}
			}

			if (!isValid)
			{
				GenerateInvalidForeignKeyScript(bizlogInstance, property, suggestedScript);
				if (errorContainer != null)
				{
					errorContainer.AddError(bizlogInstance, property.Name, UbiMetaStringsBase.InvalidForeignKey);
				}
			}
		}

		/// <summary>
		/// Only persistent properties whose domain is an object factory are checked.
		/// </summary>
		private void VerifyObjectForeignKeys(UbiBaseObject bizlogInstance, UbiErrorContainer errorContainer, StringBuilder suggestedScript, bool withCreateVitalSubObjects)
		{
			// Loop over the foreign keys of the bizlog instance
			foreach (UbiProperty property in bizlogInstance.GetFactory().Properties)
			{
				if (property.IsVolatile || !(property.Domain is UbiBaseObject.Factory))
				{
					continue;
				}

				VerifyForeignKey(bizlogInstance, property, errorContainer, suggestedScript, withCreateVitalSubObjects);
			}
		}

		public string VerifyForeignKeys(UbiErrorContainer errorContainer)
		{
			return VerifyForeignKeys(errorContainer, false);
		}

		/// <summary>
		/// Loads every instance of every table-backed class, so cost grows with the total row
		/// count. Returns the suggested SQL script and fills errorContainer when it is given.
		/// </summary>
		public string VerifyForeignKeys(UbiErrorContainer errorContainer, bool withCreateVitalSubObjects)
		{
			StringBuilder suggestedScript = new StringBuilder();

			// Loop over the factories : Query all instances of factory over database, ignoring interfaces.
			foreach (UbiBaseObject.Factory factory in _world.Classes)
			{
				if (!factory.HasTable)
				{
					continue;
				}

				// Loop over the bizlog objects
				foreach (UbiBaseObject bizlogInstance in QueryInstances(factory))
				{
					VerifyObjectForeignKeys(bizlogInstance, errorContainer, suggestedScript, withCreateVitalSubObjects);
				}
			}

			return suggestedScript.ToString();
		}

		/// <summary>
		/// Uses the caller's scope and does not commit. The caller decides when to commit.
		/// </summary>
		public void FixVitalSubObjects(UbiTransactionScope scope, UbiErrorContainer errorContainer)
		{
			// Loop over the factories : Query all instances of factory over database, ignoring interfaces.
			foreach (UbiBaseObject.Factory factory in _world.Classes)
			{
				if (!factory.HasTable)
				{
					continue;
				}

				// Loop over the bizlog objects
				foreach (UbiBaseObject bizlogInstance in QueryInstances(factory))
				{
					bizlogInstance.CreateVitalSubObjects(scope.Builder, errorContainer);                
				}
			}
		}

		#endregion

        #region Transaction reusable methods

		public UbiSqlConnectionPool ConnectionPool
		{
			get { return _pool; }
		}

		public SbfSqlConnectionInfo ConnectionInfo
		{
			get { return _connectionInfo; }
			internal set { _connectionInfo = value; }
		}

		public UbiSqlConnection AllocDbConnection()
		{
			return _pool.AllocDbConnection(this.ConnectionInfo);
		}

        #endregion

    }
}
