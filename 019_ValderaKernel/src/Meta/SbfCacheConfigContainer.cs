using System;
using System.Configuration;
using System.Globalization;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Settings of the cache, read from the application settings ("Cache.Name" keys). A missing or
    /// unreadable value gives the default written here.
    /// </summary>
    public static class SbfCacheConfigContainer
    {
        /// <summary>
        /// Kinds of cache invalidation strategies; None when a strategy names no known type.
        /// </summary>
        public enum StrategyEnum
        {
            None,
            InvalidateObsoleteCaches,
            InvalidateOldestCache
        }

        /// <summary>
        /// A memory size read as a number of bytes, or with a KB, MB or GB suffix (e.g. "2GB").
        /// </summary>
        public sealed class MemorySize
        {
            public MemorySize(string text)
            {
                string s = text.Trim().ToUpperInvariant();
                long unit = 1;
                if (s.EndsWith("KB")) unit = 1L << 10;
                else if (s.EndsWith("MB")) unit = 1L << 20;
                else if (s.EndsWith("GB")) unit = 1L << 30;
                if (unit != 1)
                {
                    s = s.Substring(0, s.Length - 2);
                }
                ByteSize = (long)(Double.Parse(s, CultureInfo.InvariantCulture) * unit);
            }

            public long ByteSize { get; private set; }
        }

        private const string Prefix = "Cache.";
        private static string _databaseDialect = GetString("DatabaseDialect", null);

        private static string GetString(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[Prefix + name];
            return String.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            bool value;
            return Boolean.TryParse(GetString(name, null), out value) ? value : defaultValue;
        }

        private static int GetInt(string name, int defaultValue)
        {
            int value;
            return Int32.TryParse(GetString(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Name of the dialect; a value set here replaces the configured one for the whole process.
        /// </summary>
        public static string DatabaseDialect
        {
            get { return _databaseDialect; }
            set { _databaseDialect = value; }
        }

        public static string DatabaseUrl { get { return GetString("DatabaseUrl", null); } }
        public static string DatabaseLogin { get { return GetString("DatabaseLogin", null); } }
        public static string DatabasePassword { get { return GetString("DatabasePassword", null); } }
        public static string DatabaseSchema { get { return GetString("DatabaseSchema", null); } }

        /// <summary>
        /// ';'-separated names of the invalidation strategies to start; none by default.
        /// </summary>
        public static string CacheInvalidationStrategies { get { return GetString("InvalidationStrategies", null); } }

        /// <summary>
        /// Path of a migration script to replay when a cache is constructed; none by default.
        /// </summary>
        public static string ProcessMigrationScript { get { return GetString("ProcessMigrationScript", null); } }

        public static bool CacheCreateDatabaseIfNotExists { get { return GetBool("CreateDatabaseIfNotExists", false); } }
        public static bool CachePurgeReport { get { return GetBool("PurgeReport", false); } }
        public static bool ExtFixColumns { get { return GetBool("ExtFixColumns", false); } }
        public static bool FixMissingColumns { get { return GetBool("FixMissingColumns", true); } }
        public static bool FixSystemTables { get { return GetBool("FixSystemTables", true); } }
        public static bool ForceDesignMode { get { return GetBool("ForceDesignMode", false); } }
        public static bool ForceReadOnly { get { return GetBool("ForceReadOnly", false); } }
        public static bool GenerateMigrationOffLineScript { get { return GetBool("GenerateMigrationOffLineScript", false); } }
        public static bool GenerateMigrationOnLineScript { get { return GetBool("GenerateMigrationOnLineScript", false); } }
        public static bool MonitorCacheRequestsExtended { get { return GetBool("MonitorCacheRequestsExtended", false); } }
        public static bool MonitorLockRequests { get { return GetBool("MonitorLockRequests", false); } }
        public static bool MonitorPerformance { get { return GetBool("MonitorPerformance", false); } }
        public static bool SkipVerificationFromBizlogVersion { get { return GetBool("SkipVerificationFromBizlogVersion", false); } }
        public static bool UseDirtyObjects { get { return GetBool("UseDirtyObjects", false); } }
        public static bool UseDistributedCache { get { return GetBool("UseDistributedCache", false); } }
        public static bool VerifySynchronization { get { return GetBool("VerifySynchronization", false); } }
        public static bool VerifyTables { get { return GetBool("VerifyTables", true); } }

        /// <summary>
        /// Above this row count, automatic queries go to the database rather than the class map.
        /// </summary>
        public static int MaxRecordForDirectRequest { get { return GetInt("MaxRecordForDirectRequest", 1000); } }
        public static int PurgeDelayInMinutes { get { return GetInt("PurgeDelayInMinutes", 10); } }

        /// <summary>
        /// Timeout of SQL commands, in seconds.
        /// </summary>
        public static int SqlCommandTimeout { get { return GetInt("SqlCommandTimeout", 30); } }

        /// <summary>
        /// Memory the process aims at; the strategies' thresholds are percents of it.
        /// </summary>
        public static MemorySize TargetMemorySize { get { return new MemorySize(GetString("TargetMemorySize", "1GB")); } }

        /// <summary>
        /// Settings of one strategy are read under "Cache.InvalidationStrategy.Name.Setting".
        /// </summary>
        public static StrategyEnum GetStrategyType(string strategyName)
        {
            StrategyEnum type;
            return Enum.TryParse(GetString("InvalidationStrategy." + strategyName + ".Type", null), true, out type) ? type : StrategyEnum.None;
        }

        public static int GetStrategyPeriodInMinutes(string strategyName)
        {
            return GetInt("InvalidationStrategy." + strategyName + ".PeriodInMinutes", 60);
        }

        public static int GetStrategyMemoryThresholdInPercent(string strategyName)
        {
            return GetInt("InvalidationStrategy." + strategyName + ".MemoryThresholdInPercent", 80);
        }

        public static int GetStrategyMaxAgeInMinutes(string strategyName)
        {
            return GetInt("InvalidationStrategy." + strategyName + ".MaxAgeInMinutes", 120);
        }
    }
}
