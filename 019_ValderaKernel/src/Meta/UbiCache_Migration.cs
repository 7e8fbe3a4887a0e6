using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        internal bool HasAlreadyBeenConfigured(UbiBaseObject.Factory factory)
        {
            if (_configuredFactories == null)
            {
                _configuredFactories = new List<string>();
            }

            string tableName = GetTableName(factory, ConnectionInfo.Dialect.HasExtraColumns());

            return _configuredFactories.Contains(tableName);
        }

        internal void MarkAsConfigured(UbiBaseObject.Factory factory)
        {
            if (_configuredFactories == null)
            {
                _configuredFactories = new List<string>();
            }

            string tableName = GetTableName(factory, ConnectionInfo.Dialect.HasExtraColumns());
            if (!_configuredFactories.Contains(tableName))
            {
                _configuredFactories.Add(tableName);
            }
        }

        /// <summary>
        /// Runs the database upgrade scripts that must be executed before the tables are created.
        /// </summary>
        /// <param name="cnx">The connection used</param>
        private void CallBeforeCreateDatabaseSQLScriptsBeforeCreateTable(UbiSqlConnection cnx, UbiCache cache, ref bool reloadSchema)
        {
            // read db bizlog version
            int bizlogMetaModelVersionInDb;
            if (cnx.HasTable(cache.GetTableName(this.World.InformationManagerFactory.InformationFactory, cnx.ConnectionInfo.Dialect.HasExtraColumns())))
            {
                bizlogMetaModelVersionInDb = cnx.Dialect.ReadBizlogMetaVersionFromDb(cache, cnx);

                if (bizlogMetaModelVersionInDb > _world.BizlogMetaModelVersion)
                {
                    throw new UbiException(this.World.DetailedMessageProvider.BizlogMetaModelVersionMismatch(bizlogMetaModelVersionInDb, _world.BizlogMetaModelVersion));
                }
            }
            else
            {
                bizlogMetaModelVersionInDb = 0;
            }
            cnx.ResetTableNames();

            // Launch the db schema scripts, as all the scripts need to be launched, we must assign the return value multiple times.
            bool hasCreatedNewDbSchema;
            _world.ExecuteUpgradeDatabaseSQLScriptsBeforeCreateTable(this, bizlogMetaModelVersionInDb, cnx, out hasCreatedNewDbSchema);

            reloadSchema = reloadSchema || hasCreatedNewDbSchema;
        }

        /// <summary>
        /// Runs the database upgrade scripts that must be executed after the tables are created.
        /// </summary>
        /// <param name="cnx">The connection used</param>
        private void CallUpgradeDatabaseSQLScriptsAfterCreateTable(UbiSqlConnection cnx, UbiCache cache, ref bool reloadSchema)
        {
            // Check again if the Bizlog version in db is lower or equal to the Bizlog kernel version
            int bizlogMetaModelVersionInDb = cnx.Dialect.ReadBizlogMetaVersionFromDb(cache, cnx);
            if (bizlogMetaModelVersionInDb > _world.BizlogMetaModelVersion)
            {
                throw new UbiException(this.World.DetailedMessageProvider.BizlogMetaModelVersionMismatch(bizlogMetaModelVersionInDb, _world.BizlogMetaModelVersion));
            }

            // Launch the db schema scripts
            bool hasCreatedNewDbSchema;
            _world.ExecuteUpgradeDatabaseSQLScriptsAfterCreateTable(this, bizlogMetaModelVersionInDb, cnx, out hasCreatedNewDbSchema);

            reloadSchema = reloadSchema || hasCreatedNewDbSchema;
        }
    }
}
