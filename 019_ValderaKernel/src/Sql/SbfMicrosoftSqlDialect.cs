using System.Collections.Generic;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// What the Microsoft database systems (SQL Server, SQL Server Compact) share.
    /// </summary>
    public abstract class SbfMicrosoftSqlDialect : SbfSqlDialect
    {
        protected SbfMicrosoftSqlDialect(string name)
            : base(name)
        {
        }

        /// <summary>
        /// T-SQL names the index with its table: "DROP INDEX table.index".
        /// </summary>
        internal override void AddSqlCommandDropIndex(string tableName, IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            sqlCommands.Add("DROP INDEX " + tableName + "." + sqlIndex.Name);
        }
    }
}
