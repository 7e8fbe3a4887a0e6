using System.Data;
using System.Data.Common;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql.Drivers;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// SQL Server Compact: a database in a local .sdf file, reached through the SQL CE driver
    /// ("SqlCompact:Data Source=file.sdf" URLs). It has Unicode text types only, NTEXT for long
    /// texts and IMAGE for binaries, and no locking hints.
    /// </summary>
    public class SbfSqlServerCompactDialect : SbfMicrosoftSqlDialect
    {
        /// <summary>Longest text an NVARCHAR column or parameter takes.</summary>
        private const int MaxNVarCharLength = 4000;

        protected internal SbfSqlServerCompactDialect(string name, bool isSource)
            : base(name)
        {
        }

        /// <summary>SQL CE commands take no timeout other than 0.</summary>
        public override bool SupportsTimeoutSettings
        {
            get { return false; }
        }

        public override string TextTypeString
        {
            get { return "NTEXT"; }
        }

        public override string MemoTypeString
        {
            get { return "NTEXT"; }
        }

        public override string ByteArrayTypeString
        {
            get { return "IMAGE"; }
        }

        /// <summary>SQL CE has no VARCHAR: every text column is Unicode.</summary>
        public override string GetStringTypeString(int maxLength)
        {
            return "NVARCHAR(" + maxLength + ")";
        }

        /// <summary>A text longer than an NVARCHAR is typed by the driver as a memo (NTEXT).</summary>
        protected internal override void FillStringParameter(IDbDataParameter parameter, UbiString.Domain domain)
        {
            base.FillStringParameter(parameter, domain);
            if (domain.StorageSize > MaxNVarCharLength)
            {
                SbfSqlDriversManager.Instance.SqlServerCE.SetDbTypeForMemo(parameter);
            }
        }

        /// <summary>The database name is the file the URL's Data Source names.</summary>
        public override void ParseDatabaseUrl(string databaseUrl, SbfSqlConnectionInfo connectionInfo)
        {
            DbConnectionStringBuilder settings = new DbConnectionStringBuilder { ConnectionString = databaseUrl.Substring(databaseUrl.IndexOf(':') + 1) };
            object dataSource;
            if (settings.TryGetValue("Data Source", out dataSource))
            {
                connectionInfo.DbName = (string)dataSource;
            }
        }
    }
}
