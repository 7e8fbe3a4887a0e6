using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Settings of the SQL layer, read from the application configuration.
    /// </summary>
    public static class SbfSqlConfigContainer
    {
        /// <summary>
        /// When set, SQL Server string columns are created with, and checked against, the
        /// default collation.
        /// </summary>
        public static bool SqlServerForceDefaultCollation
        {
            get { return SctConfiguration.GetBooleanValue("SqlServerForceDefaultCollation", false); }
        }
    }
}
