using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Brings the table of a class in line with its factory: compares the factory's properties with
    /// the database schema the dialect read (UbiCache.GetDbSchema), and makes the CREATE TABLE and
    /// ALTER TABLE ADD commands that are missing. The commands go to a launcher when one is given
    /// (e.g. to write a migration script), otherwise they run on the connection. The schema in
    /// memory is updated as if they had run.
    /// </summary>
    public static class SbfSqlSchemaUpgrader
    {
        public delegate void CommandsLauncherDelegate(IEnumerable<string> commands);

        /// <summary>
        /// Creates the table if missing; otherwise, unless skipVerification, adds the missing
        /// columns (except preCreatedColumns, already added) and runs the commands the factory
        /// gives to upgrade its table from the version the database's information records. Does
        /// nothing for a factory the cache has already configured.
        /// </summary>
        public static void ConfigureTable(
            UbiSqlConnection cnx,
            UbiCache cache,
            UbiBaseObject.Factory factory,
            bool skipVerification,
            List<UbiProperty> preCreatedColumns,
            CommandsLauncherDelegate offLineCommandsLauncher,
            CommandsLauncherDelegate onLineCommandsLauncher)
        {
            if (cache.HasAlreadyBeenConfigured(factory))
            {
                return;
            }
            if (!CreateTableIfMissing(cnx, cache, factory, offLineCommandsLauncher) && !skipVerification)
            {
                AddMissingColumns(cnx, cache, factory, preCreatedColumns, offLineCommandsLauncher);
                List<string> commands = new List<string>();
                factory.AddUserDefinedSchemaPatch(cache.InformationManager.GetInformation(cache.World), cnx, cache, cache.GetTableName(factory, true), commands);
                Launch(cnx, commands, onLineCommandsLauncher);
            }
            cache.MarkAsConfigured(factory);
        }

        /// <summary>
        /// Adds the columns missing from the existing table of the class; returns their properties
        /// (none when the table does not exist).
        /// </summary>
        public static List<UbiProperty> CreateMissingColumns(UbiSqlConnection cnx, UbiCache cache, UbiBaseObject.Factory factory, CommandsLauncherDelegate commandsLauncher)
        {
            return AddMissingColumns(cnx, cache, factory, null, commandsLauncher);
        }

        /// <summary>
        /// Creates the table of the class, or adds its missing columns, on the connection.
        /// </summary>
        public static void AutoConfigureTable(UbiSqlConnection cnx, UbiCache cache, UbiBaseObject.Factory factory)
        {
            if (!CreateTableIfMissing(cnx, cache, factory, null))
            {
                AddMissingColumns(cnx, cache, factory, null, null);
            }
        }

        /// <summary>
        /// Creates the table of the class, with its primary key and indexes, when the database has
        /// none; returns whether it did.
        /// </summary>
        internal static bool CreateTableIfMissing(UbiSqlConnection cnx, UbiCache cache, UbiBaseObject.Factory factory, CommandsLauncherDelegate commandsLauncher)
        {
            if (FindTable(cnx, cache, factory) != null)
            {
                return false;
            }
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            string tableName = cache.GetTableName(factory, true);
            UbiIndex primaryKey = factory.PrimaryKey;
            SbfSqlDialect.TableSchema table = new SbfSqlDialect.TableSchema(GetSchemaTableName(cache, tableName));
            StringBuilder sql = new StringBuilder("CREATE TABLE ").Append(GetQualifiedTableName(cache, factory)).Append(" (");
            string separator = "";
            foreach (UbiProperty property in factory.ColumnProperties)
            {
                bool notNull = property.IsMandatory || (primaryKey != null && Array.IndexOf(primaryKey.Properties, property) >= 0);
                sql.Append(separator).Append(GetColumnDefinition(dialect, property, notNull));
                separator = ", ";
                table.AddColumn(NewColumnSchema(property, !notNull));
            }
            if (primaryKey != null)
            {
                sql.Append(", CONSTRAINT ").Append(dialect.BracketName("PK_" + tableName)).Append(" PRIMARY KEY (");
                for (int i = 0; i < primaryKey.Properties.Length; i++)
                {
                    sql.Append(i > 0 ? ", " : "").Append(dialect.BracketName(primaryKey.Properties[i].ColumnName));
                }
                sql.Append(')');
            }
            List<string> commands = new List<string>();
            commands.Add(sql.Append(')').ToString());
            foreach (UbiIndex index in factory.Indices)
            {
                if (index != primaryKey)
                {
                    commands.Add(index.GetSqlCreateString(dialect, cache));
                }
            }
            UbiLog.Info(UbiLog.LogDomains.DataBaseUpgrade, "TABLE_CREATE", "Table " + tableName + " is created");
            Launch(cnx, commands, commandsLauncher);
            cache.GetDbSchema(cnx).AddTable(table);
            return true;
        }

        /// <summary>
        /// Adds to the existing table the columns of the properties it lacks, as nullable columns
        /// (rows already there have no value), except those in excludedProperties.
        /// </summary>
        private static List<UbiProperty> AddMissingColumns(UbiSqlConnection cnx, UbiCache cache, UbiBaseObject.Factory factory, List<UbiProperty> excludedProperties, CommandsLauncherDelegate commandsLauncher)
        {
            List<UbiProperty> added = new List<UbiProperty>();
            SbfSqlDialect.TableSchema table = FindTable(cnx, cache, factory);
            if (table == null)
            {
                return added;
            }
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            List<string> commands = new List<string>();
            foreach (UbiProperty property in factory.ColumnProperties)
            {
                if (FindColumn(table, property.ColumnName) == null && (excludedProperties == null || !excludedProperties.Contains(property)))
                {
                    commands.Add("ALTER TABLE " + GetQualifiedTableName(cache, factory) + " ADD " + GetColumnDefinition(dialect, property, false));
                    table.AddColumn(NewColumnSchema(property, true));
                    added.Add(property);
                    UbiLog.Info(UbiLog.LogDomains.DataBaseUpgrade, "COLUMN_ADD", "Column " + table.Name + "." + property.ColumnName + " is added");
                }
            }
            Launch(cnx, commands, commandsLauncher);
            return added;
        }

        private static void Launch(UbiSqlConnection cnx, List<string> commands, CommandsLauncherDelegate commandsLauncher)
        {
            if (commands.Count == 0)
            {
                return;
            }
            if (commandsLauncher != null)
            {
                commandsLauncher(commands);
                return;
            }
            foreach (string command in commands)
            {
                cnx.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// The table name to write in SQL: bracketed, after the schema name when there is one.
        /// </summary>
        private static string GetQualifiedTableName(UbiCache cache, UbiBaseObject.Factory factory)
        {
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            string schemaName = cache.ConnectionInfo.SchemaName;
            return (schemaName == null ? "" : dialect.BracketName(schemaName) + ".") + dialect.BracketName(cache.GetTableName(factory, true));
        }

        /// <summary>
        /// The name the dialect's schema reader gives the table: "schema.table" with a schema.
        /// </summary>
        private static string GetSchemaTableName(UbiCache cache, string tableName)
        {
            string schemaName = cache.ConnectionInfo.SchemaName;
            return String.IsNullOrEmpty(schemaName) ? tableName : schemaName.Trim('[', ']') + "." + tableName;
        }

        /// <summary>
        /// The table of the class in the schema read, whether or not the reader put the schema
        /// name before the table name; null when missing.
        /// </summary>
        private static SbfSqlDialect.TableSchema FindTable(UbiSqlConnection cnx, UbiCache cache, UbiBaseObject.Factory factory)
        {
            string name = cache.GetTableName(factory, true);
            foreach (SbfSqlDialect.TableSchema table in cache.GetDbSchema(cnx).Tables)
            {
                if (String.Equals(table.Name.Substring(table.Name.LastIndexOf('.') + 1), name, StringComparison.OrdinalIgnoreCase))
                {
                    return table;
                }
            }
            return null;
        }

        private static SbfSqlDialect.ColumnSchema FindColumn(SbfSqlDialect.TableSchema table, string name)
        {
            foreach (SbfSqlDialect.ColumnSchema column in table.Columns)
            {
                if (String.Equals(column.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }

        private static string GetColumnDefinition(SbfSqlDialect dialect, UbiProperty property, bool notNull)
        {
            return dialect.BracketName(property.ColumnName) + " " + property.Domain.GetSqlTypeString(dialect) + (notNull ? " NOT NULL" : " NULL");
        }

        private static SbfSqlDialect.ColumnSchema NewColumnSchema(UbiProperty property, bool nullable)
        {
            SbfSqlDialect.ColumnSchema column = new SbfSqlDialect.ColumnSchema(property.ColumnName);
            column.IsNullable = nullable;
            column.SetDomain(property.Domain);
            return column;
        }
    }
}
