using System;
using System.Collections.Generic;
using System.Globalization;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A world: the classes (factories) of an application and its other domains. It hands them out
    /// by name, and creates and brings up to date the tables of its classes in a cache's database.
    /// Every world has the kernel's information and sequence tables.
    /// </summary>
    public class UbiBaseWorld
    {
        /// <summary>
        /// Texts of the world's messages.
        /// </summary>
        public class MessageProvider
        {
            public string BizlogMetaModelVersionMismatch(int databaseVersion, int worldVersion)
            {
                return UbiMetaStrings.BizlogMetaModelVersionMismatch(databaseVersion, worldVersion);
            }

            public string HistorizationIsDisabled
            {
                get { return UbiMetaStringsBase.HistorizationIsDisabled; }
            }
        }

        private readonly List<UbiDomain> _domains = new List<UbiDomain>();
        private readonly Dictionary<string, UbiDomain> _aliases = new Dictionary<string, UbiDomain>();
        private readonly UbiArrayList _classes = new UbiArrayList();

        /// <summary>
        /// A world named after its class, at meta model version 0.
        /// </summary>
        public UbiBaseWorld(Type type)
            : this(type.Name, "0")
        {
        }

        /// <summary>
        /// A world of that name whose meta model is at that version (an integer).
        /// </summary>
        public UbiBaseWorld(string name, string version)
        {
            Name = name;
            BizlogMetaModelVersion = Int32.Parse(version, CultureInfo.InvariantCulture);
            DetailedMessageProvider = new MessageProvider();
            ErrorMessageProvider = DetailedMessageProvider;
            CacheParameters = new List<UbiCacheParameter>();
            ModuleWorlds = new List<UbiBaseWorld>();
            InformationManagerFactory = new UbiInformationManager.Factory(this);
            SequenceManagerFactory = new UbiSequenceManagerObject.Factory(this);
        }

        public string Name { get; private set; }

        /// <summary>
        /// Version of the world's meta model; the database records the one its tables were last
        /// brought to, and refuses a world older than that.
        /// </summary>
        public int BizlogMetaModelVersion { get; protected set; }

        public MessageProvider DetailedMessageProvider { get; private set; }

        public MessageProvider ErrorMessageProvider { get; private set; }

        /// <summary>
        /// Parameters each cache of the world holds a value of (UbiCache.GetParameterValue).
        /// </summary>
        public IList<UbiCacheParameter> CacheParameters { get; private set; }

        /// <summary>
        /// Worlds whose classes the caches of this world also track.
        /// </summary>
        public IList<UbiBaseWorld> ModuleWorlds { get; private set; }

        #region Classes and domains

        /// <summary>
        /// Registers a class (or another domain) of the world; registering it again does nothing.
        /// </summary>
        public void AddClass(UbiDomain domain)
        {
            lock (_domains)
            {
                if (_domains.Contains(domain))
                {
                    return;
                }
                _domains.Add(domain);
                if (domain is UbiBaseObject.Factory)
                {
                    _classes.Add(domain);
                }
            }
        }

        /// <summary>
        /// Makes the domain known under another name too (a tag name, for example).
        /// </summary>
        public void AddAlias(UbiDomain domain, string alias)
        {
            lock (_domains)
            {
                _aliases[alias] = domain;
            }
        }

        /// <summary>
        /// The number of domains registered.
        /// </summary>
        public int DomainCount
        {
            get
            {
                lock (_domains)
                {
                    return _domains.Count;
                }
            }
        }

        /// <summary>
        /// Called once every domain is registered: checks each of them (UbiDomain.Verify).
        /// </summary>
        public void EndWorldDefinition()
        {
            UbiDomain[] domains;
            lock (_domains)
            {
                domains = _domains.ToArray();
            }
            foreach (UbiDomain domain in domains)
            {
                domain.Verify();
            }
        }

        /// <summary>
        /// The factories of the world's classes, in the order they were registered.
        /// </summary>
        public UbiArrayList Classes
        {
            get { return _classes; }
        }

        public IEnumerable<UbiDomain> Domains
        {
            get { return _domains; }
        }

        /// <summary>
        /// The factory of that name among the world's classes and those of the worlds it imports,
        /// or null.
        /// </summary>
        public UbiBaseObject.Factory FindFactory(string name)
        {
            foreach (UbiBaseObject.Factory factory in DatabaseClasses)
            {
                if (factory.Name == name)
                {
                    return factory;
                }
            }
            return null;
        }

        /// <summary>
        /// The domain of that name or alias, or null.
        /// </summary>
        public UbiDomain LookupDomain(string name)
        {
            lock (_domains)
            {
                UbiDomain domain;
                if (_aliases.TryGetValue(name, out domain))
                {
                    return domain;
                }
                return _domains.Find(d => d.Name == name);
            }
        }

        /// <summary>
        /// The class a remote key names: the factory of that name, else the first whose objects
        /// implement the interface of that name; null when none.
        /// </summary>
        public UbiDomain FindDomainByRemoteName(string remoteName)
        {
            UbiBaseObject.Factory result = FindFactory(remoteName);
            if (result != null)
            {
                return result;
            }
            foreach (UbiBaseObject.Factory factory in _classes)
            {
                if (factory.Type.GetInterface(remoteName) != null)
                {
                    return factory;
                }
            }
            return null;
        }

        #endregion

        #region Managers

        /// <summary>
        /// Factory of the root main manager of the world's caches; none by default.
        /// </summary>
        protected internal virtual SbfBaseMainManager.Factory RootFactory
        {
            get { return null; }
        }

        public UbiInformationManager.Factory InformationManagerFactory { get; private set; }

        public UbiSequenceManagerObject.Factory SequenceManagerFactory { get; private set; }

        /// <summary>
        /// Factory of the export manager; none by default.
        /// </summary>
        public virtual UbiExportManagerObject.Factory ExportManagerFactory
        {
            get { return null; }
        }

        /// <summary>
        /// Factory of the diagnostics manager; none by default.
        /// </summary>
        public virtual SbfDiagnosticsManager.Factory SbfDiagnosticsManagerFactory
        {
            get { return null; }
        }

        /// <summary>
        /// Factory of the polymorphic domain descriptors manager; none by default.
        /// </summary>
        public virtual UbiDomainDescriptorManager.Factory DomainDescriptorManagerFactory
        {
            get { return null; }
        }

        /// <summary>
        /// True when the world declares application locks, which its caches then manage.
        /// </summary>
        public virtual bool UseLockManager
        {
            get { return false; }
        }

        /// <summary>
        /// True when the database deletes the vital sub-objects of a deleted row itself.
        /// </summary>
        public virtual bool UsesSqlCascadeDelete
        {
            get { return false; }
        }

        /// <summary>
        /// True when the world's caches need the pool's dirty objects management.
        /// </summary>
        public virtual bool NeedDirtyObjectsFeature()
        {
            return false;
        }

        /// <summary>
        /// Gives the cache the values of the domain parameters (scales) of the world, then lets it
        /// serve them; the base world has none.
        /// </summary>
        public virtual void InstantiateAllScaleParametersHolders(UbiCache cache)
        {
            cache.DomainParameterValueInitialized = true;
        }

        #endregion

        #region Tables

        /// <summary>
        /// Reads the database schema the next steps compare the classes with.
        /// </summary>
        public virtual void InitSchemas(UbiSqlConnection cnx, UbiCache cache)
        {
            cache.GetDbSchema(cnx);
        }

        /// <summary>
        /// Runs the world's upgrade scripts due before the tables are created, from the version
        /// the database is at; changed tells whether they changed the schema. The base world has
        /// none.
        /// </summary>
        public virtual void ExecuteUpgradeDatabaseSQLScriptsBeforeCreateTable(UbiCache cache, int databaseVersion, UbiSqlConnection cnx, out bool changed)
        {
            changed = false;
        }

        /// <summary>
        /// Runs the world's upgrade scripts due once the tables and columns exist; the base world
        /// has none.
        /// </summary>
        public virtual void ExecuteUpgradeDatabaseSQLScriptsAfterCreateTable(UbiCache cache, int databaseVersion, UbiSqlConnection cnx, out bool changed)
        {
            changed = false;
        }

        /// <summary>
        /// The classes whose tables the world's database holds: its own, then those of the worlds
        /// it imports (ModuleWorlds).
        /// </summary>
        private IEnumerable<UbiBaseObject.Factory> DatabaseClasses
        {
            get
            {
                foreach (UbiBaseObject.Factory factory in _classes)
                {
                    yield return factory;
                }
                foreach (UbiBaseWorld moduleWorld in ModuleWorlds)
                {
                    foreach (UbiBaseObject.Factory factory in moduleWorld._classes)
                    {
                        yield return factory;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tables of the classes that have none yet.
        /// </summary>
        public void CreateTables(UbiSqlConnection cnx, UbiCache cache, SbfSqlSchemaUpgrader.CommandsLauncherDelegate commandsLauncher)
        {
            foreach (UbiBaseObject.Factory factory in DatabaseClasses)
            {
                if (factory.HasTable)
                {
                    SbfSqlSchemaUpgrader.CreateTableIfMissing(cnx, cache, factory, commandsLauncher);
                }
            }
        }

        /// <summary>
        /// Brings the table of every class up to date (a null connection means one of the
        /// cache's). The verification of existing tables is skipped when the database is known to
        /// be at the world's version.
        /// </summary>
        public void InitTables(
            UbiSqlConnection cnx,
            UbiCache cache,
            IDictionary<UbiBaseObject.Factory, List<UbiProperty>> preCreatedColumnsByFactory,
            SbfSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher,
            SbfSqlSchemaUpgrader.CommandsLauncherDelegate onLineCommandsLauncher)
        {
            if (cnx == null)
            {
                using (UbiSqlConnection ownCnx = cache.AllocDbConnection())
                {
                    InitTables(ownCnx, cache, preCreatedColumnsByFactory, offLineCommandsLauncher, onLineCommandsLauncher);
                }
                return;
            }
            bool skipVerification = cache.ShouldSkipSchemaVerification(cnx, this);
            foreach (UbiBaseObject.Factory factory in DatabaseClasses)
            {
                if (factory.HasTable)
                {
                    List<UbiProperty> preCreatedColumns;
                    preCreatedColumnsByFactory.TryGetValue(factory, out preCreatedColumns);
                    SbfSqlSchemaUpgrader.ConfigureTable(cnx, cache, factory, skipVerification, preCreatedColumns, offLineCommandsLauncher, onLineCommandsLauncher);
                }
            }
        }

        /// <summary>
        /// Creates the security items (roles, rights) the world declares; the base world has none.
        /// </summary>
        public virtual void InitializeSecurityItems(UbiCache cache)
        {
        }

        /// <summary>
        /// Fills the tables with the rows the world needs from the start; the base world needs
        /// none.
        /// </summary>
        public virtual void InitializeTables(UbiSqlConnection cnx, UbiCache cache)
        {
        }

        /// <summary>
        /// Creates the sequences the world uses besides those of its classes; the base world has
        /// none.
        /// </summary>
        public virtual void InitializeSequences(UbiCache cache)
        {
        }

        #endregion
    }
}
