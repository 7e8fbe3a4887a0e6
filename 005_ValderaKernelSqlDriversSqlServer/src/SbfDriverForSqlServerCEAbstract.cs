/*
 * Driver base for SQL Server Compact databases. Four sizing settings are read from configuration
 * once, when the type is first used, and are appended as connection string keywords to connection
 * strings built by GetConnectionString and passed to CreateConnection. The class creates, repairs
 * and test-opens database files through SqlCeEngine and SqlCeConnection. Initialize copies the
 * engine's native dlls from the assembly's folder to the folder two levels above it.
 */
namespace Valdera.Kernel.Sql.Drivers.SqlServerCE.Astract
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.IO;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Sql;

    using Sage.Common.Tools.Plugins;
    using Sage.Common.Tools.Configuration;

    using Valdera.Kernel.Sql.Drivers.Interface;

    public abstract class SbfDriverForSqlServerCEAbstract : ISbfDriverForSqlServerCE
    {
        /// <summary>
        /// A setting whose value equals UbiConstants.MinusOne is left out of connection strings, so
        /// the engine's own default applies; the flush interval defaults to -1.
        /// </summary>
        public static int SqlCeDatabaseSize = SctConfiguration.GetIntValue(UbiConfigurationKeys.SqlCEDatabaseSize, 4000);

        public static int SqlCeBufferSize = SctConfiguration.GetIntValue(UbiConfigurationKeys.SqlCEBufferSize, 20000);

        public static int SqlCeAutoShrinkThresold = SctConfiguration.GetIntValue(UbiConfigurationKeys.SqlCeAutoShrinkThresold, 100);

        public static int SqlCeFlushInterval = SctConfiguration.GetIntValue(UbiConfigurationKeys.SqlCeFlushInterval, -1);

        #region ISbfDriver members

        public virtual IDbConnection CreateConnection(string connectionString)
        {
            connectionString = AppendConnectionStringWithDefaultConfiguration(connectionString);

            return new SqlCeConnection(connectionString);
        }

        public void CreateDataBase(string connectionString)
        {
            // The connection string is used as given, without the configured size keywords.
            new SqlCeEngine(connectionString).CreateDatabase();
        }

        public void RepairDataBase(string connectionString)
        {
            using (SqlCeEngine engine = new SqlCeEngine(connectionString))
            {
                // Passing null as the first argument makes the engine repair the file named in its
                // own connection string; rows that cannot be recovered are dropped.
                engine.Repair(null, RepairOption.RecoverAllPossibleRows);
            }
        }

        public int CheckConnection(string connectionString)
        {
            try
            {
                // The connection is created through the registered SqlServerCE driver rather than
                // this instance, so an override of CreateConnection in that driver is what gets
                // tested.
                using (IDbConnection connection = SbfSqlDriversManager.Instance.SqlServerCE.CreateConnection(connectionString))
                {
                    connection.Open();
                    connection.Close();
                }

                // Zero means success; any other result is the engine's native error number, and
                // exceptions other than SqlCeException propagate to the caller.
                return UbiConstants.Zero;
            }
            catch (SqlCeException ex)
            {
                return ex.NativeError;
            }
        }

        public string GetConnectionString(SbfSqlConnectionInfo connectionInfo)
        {
            // For example, DbName x and Password y give "Data Source='x'; password='y';" followed
            // by the configured keywords.
            return AppendConnectionStringWithDefaultConfiguration(string.Format("Data Source='{0}'; password='{1}';", connectionInfo.DbName, connectionInfo.Password));
        }

        #endregion

        #region IUbiDriver members

        /// <summary>
        /// The cast throws InvalidCastException for any parameter that is not a SqlCeParameter.
        /// </summary>
        public void SetDbTypeForMemo(IDbDataParameter parameter)
        {
            ((SqlCeParameter)parameter).SqlDbType = SqlDbType.NText;
        }

        #endregion

        #region ISctPlugin Members ...

        public string PluginName
        {
            get { return this.Name; }
        }

        #endregion

        #region ISbfDriver Members ...

        public string Name
        {
            get { return "SqlServerCE"; }
        }

        public bool HasSqlSupport
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Copies SQL CE dlls to Kits directory...
        /// </summary>
        public bool Initialize()
        {
            FileInfo fileInfo = new FileInfo(new Uri(this.GetType().Assembly.CodeBase).LocalPath);
            string fileDirectoryPath = fileInfo.DirectoryName;
            string kitsDirectoryPath = new DirectoryInfo(fileInfo.DirectoryName + "\\..\\..").FullName;

            string[] dlls = new string[]
            {
                "sqlceme35.dll",
                "sqlceqp35.dll",
                "sqlcese35.dll"
            };

            // The try wraps the whole loop, so the first failed copy skips the remaining dlls;
            // existing targets are overwritten.
            try
            {
                foreach (string fileName in dlls)
                {
                    File.Copy(fileDirectoryPath + "\\" + fileName, kitsDirectoryPath + "\\" + fileName, true);
                }
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                UbiLog.Error("SQL CE Driver", "Failed to copy dlls from path " + fileDirectoryPath + " to " + kitsDirectoryPath);
            }

            // The result is true even when copying failed, so failure shows up only in the log.
            return true;
        }

        private static string AppendConnectionStringWithDefaultConfiguration(string connectionString)
        {
            // With the defaults, "Max Database Size = 4000;Max Buffer Size = 20000;autoshrink
            // threshold = 100;" is appended, plus the flush interval unless -1 equals
            // UbiConstants.MinusOne.
            if (SqlCeDatabaseSize != UbiConstants.MinusOne)
            {
                connectionString += "Max Database Size = " + SqlCeDatabaseSize + ";";
            }

            if (SqlCeBufferSize != UbiConstants.MinusOne)
            {
                connectionString += "Max Buffer Size = " + SqlCeBufferSize + ";";
            }

            if (SqlCeAutoShrinkThresold != UbiConstants.MinusOne)
            {
                connectionString += "autoshrink threshold = " + SqlCeAutoShrinkThresold + ";";
            }

            if (SqlCeFlushInterval != UbiConstants.MinusOne)
            {
                connectionString += "flush interval = " + SqlCeFlushInterval + ";";
            }

            return connectionString;
        }
    }
}
