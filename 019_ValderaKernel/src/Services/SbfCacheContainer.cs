using System;
using System.Configuration;
using System.IO;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.Drivers;

namespace Valdera.Kernel.Services
{
    /// <summary>
    /// Opens the data layer of a world for the process: in the data layer (Bizlog), the cache on
    /// its database, whose tables it creates or upgrades, and the root main manager; in another
    /// process (the "Application.DataAccessLayer" setting is "Proxy"), the relay to the agent
    /// that serves it. The main managers go to the process's ISbfMainManagerProviderService.
    /// </summary>
    public abstract class SbfCacheContainer
    {
        private string _databaseUrl;

        /// <summary>
        /// The root main manager of the world, once the data layer is open: the main manager of
        /// the cache, or in the proxy layer the relay's, seen through its world's interface.
        /// </summary>
        public object BaseMainManager { get; protected set; }

        /// <summary>
        /// The cache of the world's database; null in the proxy layer.
        /// </summary>
        public UbiCache Cache { get; private set; }

        /// <summary>
        /// The name of the dialect the settings choose ("Cache.DatabaseDialect").
        /// </summary>
        public string DbDialectName
        {
            get { return SbfCacheConfigContainer.DatabaseDialect; }
        }

        /// <summary>
        /// The URL of the world's database: the setting "{world name}.DatabaseUrl" (for SQL
        /// Server Compact, "SqlCompact:Data Source=file.sdf"), unless it is set.
        /// </summary>
        public string DatabaseUrl
        {
            get { return _databaseUrl ?? ConfigurationManager.AppSettings[GetWorld().Name + ".DatabaseUrl"]; }
            set { _databaseUrl = value; }
        }

        /// <summary>
        /// True when the process works through the agent of another process.
        /// </summary>
        public static bool IsProxy
        {
            get { return ConfigurationManager.AppSettings["Application.DataAccessLayer"] == "Proxy"; }
        }

        public abstract SbfSqlDialect GetDialect();

        public abstract SbfSqlDialect GetDialect(string dialectName);

        public abstract UbiBaseWorld GetWorld();

        protected abstract void InitBizlogDataLayer(ISbfMainManagerProviderService mainManagerProviderService);

        protected abstract void InitProxyDataLayer(ISbfMainManagerProviderService mainManagerProviderService);

        /// <summary>
        /// The host of the agent the proxy layer reaches: the setting "Proxy.ServerHostname".
        /// </summary>
        protected virtual string GetProxyServerHostname()
        {
            return ConfigurationManager.AppSettings["Proxy.ServerHostname"] ?? "127.0.0.1";
        }

        /// <summary>
        /// Opens the data layer; opened again, it leaves the database it had for the one
        /// DatabaseUrl names.
        /// </summary>
        public void Initialize()
        {
            ISbfMainManagerProviderService provider = SbfServiceContainer.Instance.GetService<ISbfMainManagerProviderService>();
            if (provider == null)
            {
                provider = new SbfMainManagerProviderService();
                SbfServiceContainer.Instance.AddService<ISbfMainManagerProviderService>(provider);
            }
            if (BaseMainManager is SbfBaseMainManager)
            {
                provider.UnRegisterMainManager((SbfBaseMainManager)BaseMainManager);
            }
            BaseMainManager = null;
            if (Cache != null)
            {
                UbiSqlConnectionPool.Instance.CloseAllConnections(Cache.ConnectionInfo);
                Cache = null;
            }
            if (IsProxy)
            {
                InitProxyDataLayer(provider);
                return;
            }
            SbfSqlDialect dialect = GetDialect();
            string url = DatabaseUrl;
            if (String.IsNullOrEmpty(url))
            {
                throw new UbiException("No database for the " + GetWorld().Name + " data layer: set " + GetWorld().Name + ".DatabaseUrl");
            }
            SbfSqlConnectionInfo connectionInfo = new SbfSqlConnectionInfo(dialect, url, null, null, null);
            dialect.ParseDatabaseUrl(url, connectionInfo);
            // A local SQL Server Compact database is a file of the application's folder when its
            // path is relative; it is created at its first opening.
            if (dialect is SbfSqlServerCompactDialect)
            {
                string file = connectionInfo.DbName;
                if (!Path.IsPathRooted(file))
                {
                    file = Path.Combine(UbiApplicationData.InstallationFolder, file);
                    connectionInfo = new SbfSqlConnectionInfo(dialect, "SqlCompact:Data Source=" + file, null, null, null);
                    connectionInfo.DbName = file;
                }
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    SbfSqlDriversManager.Instance.SqlServerCE.CreateDataBase("Data Source='" + file + "';");
                }
            }
            UbiCache cache = new UbiCache(connectionInfo, GetWorld());
            cache.InitializeTables();
            Cache = cache;
            provider.RegisterMainManager(cache.RootObject);
            InitBizlogDataLayer(provider);
        }
    }
}
