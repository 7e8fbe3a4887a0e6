/*
 * Compares the database schema with the world: it starts from every table name in the schema and
 * removes the table name of each factory that has a table, leaving names no factory maps to.
 */
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        private void ListObsoleteTables()
        {
            // Passing null relies on a schema already cached by GetDbSchema.
            SbfSqlDialect.DbSchema schema = GetDbSchema(null);
            if (schema != null)
            {
                List<string> obsoleteTableNames = new List<string>();
                foreach (SbfSqlDialect.TableSchema table in schema.Tables)
                {
                    obsoleteTableNames.Add(table.Name);
                }
                foreach (UbiDomain domain in _world.Domains)
                {
                    UbiBaseObject.Factory factory = domain as UbiBaseObject.Factory;
                    if (factory != null && factory.HasTable)
                    {
                        obsoleteTableNames.Remove(factory.TableName);
                    }
                }
            }
        } 
    }
}
