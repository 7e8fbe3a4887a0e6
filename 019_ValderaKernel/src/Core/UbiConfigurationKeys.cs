namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Keys of the kernel's settings in the application configuration.
    /// </summary>
    public static class UbiConfigurationKeys
    {
        public const string SqlCEDatabaseSize = "SqlCEDatabaseSize";
        public const string SqlCEBufferSize = "SqlCEBufferSize";
        public const string SqlCeAutoShrinkThresold = "SqlCeAutoShrinkThresold";
        public const string SqlCeFlushInterval = "SqlCeFlushInterval";
        public const string SqlConnectionsLogsEnabled = "SqlConnectionsLogsEnabled";
    }
}
