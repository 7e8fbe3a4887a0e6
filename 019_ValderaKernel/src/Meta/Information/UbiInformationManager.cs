/*
 * Caches, by world name, the rows of the UbiInformation table, which record the meta model version
 * each world's tables were brought to. Initialize reads the whole table into a new dictionary and
 * swaps it in under _syncRoot. GetInformation reads the table on first need and adds an unwritten
 * row for a world the table lacks. FixInformations inserts or updates the cache world's row, then
 * marks the row in memory as written. ReleaseMemory drops the dictionary, so the next
 * GetInformation reads the table again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta.Information
{
    /// <summary>
    /// Keeps the rows of the UbiInformation table of a cache: Initialize reads them, GetInformation
    /// gives a world's row (version 0 for a world the database does not know yet) and
    /// FixInformations writes the current version of the cache's world.
    /// </summary>
    public class UbiInformationManager : UbiManagerObject
    {
        /// <summary>
        /// Factory of the information manager, with the factory of the information rows.
        /// </summary>
        public sealed new class Factory : UbiManagerObject.Factory, ISbfSystemFactory
        {
            internal Factory(UbiBaseWorld world)
                : base(world, typeof(UbiInformationManager), "UbiInformationManager")
            {
                // The row factory is built for the same world as this manager's factory, so both
                // declare tables of one world.
                InformationFactory = new UbiInformationObject.Factory(world);
            }

            public UbiInformationObject.Factory InformationFactory { get; private set; }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new UbiInformationManager(this, mainManager);
            }
        }

        private readonly object _syncRoot = new object();
        /// <summary>
        /// Null means the table has not been read yet, or was released; it is read and replaced
        /// only under _syncRoot.
        /// </summary>
        private Dictionary<string, UbiInformationObject> _informations;

        private UbiInformationManager(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        private UbiInformationObject.Factory InformationFactory
        {
            // The cast holds because NewInstance of this manager's Factory is the only code shown
            // that creates this manager.
            get { return ((Factory)GetFactory()).InformationFactory; }
        }

        /// <summary>
        /// Reads the rows of the table.
        /// </summary>
        public void Initialize()
        {
            UbiCache cache = MainManager.Cache;
            UbiInformationObject.Factory factory = InformationFactory;
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            // The rows are gathered in a local dictionary and swapped in only after the query
            // finishes, so callers under the lock never see a half-filled map; if the query
            // throws, the previous dictionary stays.
            Dictionary<string, UbiInformationObject> informations = new Dictionary<string, UbiInformationObject>();
            using (UbiSqlConnection cnx = cache.AllocDbConnection())
            {
                using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT " + dialect.BracketName(factory.WorldNameProperty.ColumnName) + ", " + dialect.BracketName(factory.BizlogMetaModelVersionProperty.ColumnName)
                    + " FROM " + dialect.BracketName(cache.GetTableName(factory, true))))
                {
                    while (rs.MoveNext())
                    {
                        UbiInformationObject information = (UbiInformationObject)factory.NewInstance(MainManager);
                        information.WorldName = rs.GetString(0);
                        information.BizlogMetaModelVersion = rs.GetInt(1);
                        // Marking the row as read from the table makes FixInformations update it
                        // rather than insert a duplicate key.
                        information.IsStored = true;
                        informations[information.WorldName] = information;
                    }
                }
            }
            lock (_syncRoot)
            {
                _informations = informations;
            }
        }

        /// <summary>
        /// The row of the world; a new one, at version 0 and not yet written, when the database
        /// has none.
        /// </summary>
        public UbiInformationObject GetInformation(UbiBaseWorld world)
        {
            lock (_syncRoot)
            {
                if (_informations == null)
                {
                    // Initialize takes _syncRoot again while this thread holds it; C# locks are
                    // reentrant, so this works, but other callers wait for the whole database
                    // read.
                    Initialize();
                }
                UbiInformationObject information;
                if (!_informations.TryGetValue(world.Name, out information))
                {
                    information = (UbiInformationObject)InformationFactory.NewInstance(MainManager);
                    information.WorldName = world.Name;
                    // The new row stays in the dictionary with IsStored false, so FixInformations
                    // gets this same object and knows to INSERT it.
                    _informations[world.Name] = information;
                }
                return information;
            }
        }

        /// <summary>
        /// Records in the database that the tables of the cache's world are at the world's
        /// version.
        /// </summary>
        public void FixInformations()
        {
            UbiCache cache = MainManager.Cache;
            // This call may read the whole table first when nothing is cached.
            UbiInformationObject information = GetInformation(cache.World);
            UbiInformationObject.Factory factory = InformationFactory;
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            string tableName = dialect.BracketName(cache.GetTableName(factory, true));
            string versionColumn = dialect.BracketName(factory.BizlogMetaModelVersionProperty.ColumnName);
            string timeColumn = dialect.BracketName(factory.UpdateTimeProperty.ColumnName);
            string nameColumn = dialect.BracketName(factory.WorldNameProperty.ColumnName);
            using (UbiSqlConnection cnx = cache.AllocDbConnection())
            {
                using (IDbCommand command = cnx.CreateCommand())
                {
                    // Both statements bind @p0 to the version, @p1 to the time and @p2 to the
                    // world name, matching the order of the AddParameter calls below.
                    command.CommandText = !information.IsStored
                        ? "INSERT INTO " + tableName + " (" + versionColumn + ", " + timeColumn + ", " + nameColumn + ") VALUES (@p0, @p1, @p2)"
                        : "UPDATE " + tableName + " SET " + versionColumn + " = @p0, " + timeColumn + " = @p1 WHERE " + nameColumn + " = @p2";
                    AddParameter(command, cache.World.BizlogMetaModelVersion);
                    AddParameter(command, System.DateTime.Now);
                    AddParameter(command, information.WorldName);
                    cnx.ExecuteNonQuery(command);
                }
            }
            // The row in memory changes only after ExecuteNonQuery returns; if the write throws,
            // it keeps its old version and IsStored value.
            information.BizlogMetaModelVersion = cache.World.BizlogMetaModelVersion;
            information.IsStored = true;
        }

        internal static void AddParameter(IDbCommand command, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            // Names follow the count of parameters already added: the first call gets @p0, the
            // third gets @p2; a null value is sent as DBNull.Value.
            parameter.ParameterName = "@p" + command.Parameters.Count;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Forgets the rows read; they are read again when next needed.
        /// </summary>
        public override void ReleaseMemory()
        {
            base.ReleaseMemory();
            lock (_syncRoot)
            {
                // After this, the next GetInformation calls Initialize, so rows added in memory
                // but never written are lost.
                _informations = null;
            }
        }
    }
}
