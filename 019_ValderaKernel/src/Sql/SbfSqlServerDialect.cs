using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Text;
using System.Xml;
using System.IO;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Sql
{

    /// <summary>
    /// Overrides the SbfMicrosoftSqlDialect hooks with SQL Server catalog queries, type names and
    /// administration commands; the nested schema classes below are private to it and are produced
    /// by CreateEmptyDatabaseSchema.
    /// </summary>
    public class SbfSqlServerDialect : SbfMicrosoftSqlDialect
    {
        /// <summary>
        /// Holds the object returned by Instance; it stays null until Instance is first read.
        /// </summary>
        private static SbfSqlServerDialect _instance;

        #region Constructor and Singleton

        /// <summary>
        /// Serves as the fallback when the database collation cannot be read, as the COLLATE target
        /// of the string type strings when SqlServerForceDefaultCollation is set, and as the value
        /// string columns are compared with in VerifyColumnType.
        /// </summary>
        internal const string DefaultCollation = "Latin1_General_CI_AS";


        /// <summary>
        /// Both constructors only pass the name to the base class; being protected internal, they
        /// let Instance and derived dialects create objects while outside code goes through
        /// Instance.
        /// </summary>
        protected internal SbfSqlServerDialect(string name)
            : base(name) { }

        protected internal SbfSqlServerDialect(string name, bool isSource)
            : base(name) { }

        /// <summary>
        /// Reports to the base dialect that several statements may be sent together in one batch on
        /// this server.
        /// </summary>
        public override bool BatchSupport
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the dialect named "SqlServer" on the first read and returns that same object on
        /// later reads, so callers share one dialect and the state it keeps.
        /// </summary>
        public static SbfSqlServerDialect Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SbfSqlServerDialect("SqlServer");
                }

                return _instance;
            }
        }
        #endregion

        #region UbiSqlConnection member and Schemes

        /// <summary>
        /// Lists user tables (xtype 'U') and views (xtype 'V') of one schema by joining sysobjects
        /// to sys.schemas. With no schema name it uses the caller's default schema through
        /// SCHEMA_NAME() and returns bare names; with a schema it returns qualified names, e.g.
        /// schemaName "[sales]" and table Orders give "sales.Orders".
        /// </summary>
        public override string[] GetTableNames(UbiSqlConnection cnx, string schemaName)
        {
            UbiArrayList tableNames = new UbiArrayList();

            string sql = null;
            // Null and empty both select the default-schema query, and they also leave the prefix
            // below empty.
            if (String.IsNullOrEmpty(schemaName))
            {
                sql = @"
SELECT sysobjects.name
FROM 
	sysobjects with(nolock) inner join [sys].[schemas] 
	on sysobjects.uid = [sys].[schemas].schema_id 
WHERE [sys].[schemas].name = SCHEMA_NAME() and (xtype='U' or xtype='V')";
            }
            else
            {
                // Substring(1, Length - 2) removes the first and the last character, so "[dbo]"
                // becomes "dbo"; the check only looks at the opening bracket.
                if (schemaName[0] == '[')
                {
                    // Remove brackets
                    schemaName = schemaName.Substring(1, schemaName.Length-2);
                }

                // The schema name is placed inside a quoted literal, so its quotes are doubled
                // first by EscapeSqlLiteral.
                sql = string.Format(@"
SELECT sysobjects.name
FROM 
sysobjects with(nolock) inner join [sys].[schemas] 
on sysobjects.uid = [sys].[schemas].schema_id 
WHERE [sys].[schemas].name = '{0}' and (xtype='U' or xtype='V')", EscapeSqlLiteral(schemaName));
            }

            using (IDataReader reader = cnx.ExecuteReader(sql))
            {
                // Uses the schema name after the brackets were removed above, so results read
                // "dbo.Table" rather than "[dbo].Table".
                var prefix = String.IsNullOrEmpty(schemaName) ? String.Empty : schemaName + ".";
                while (reader.Read())
                {
                    var tableName = prefix + reader.GetString(0);
                    tableNames.Add(tableName);
                }
            }
            // The names collected in read order are copied into a plain string array for the
            // caller.
            return UbiString.Array(tableNames);
        }

        #endregion

        #region Sql Creation

        /// <summary>
        /// Appends the statement that creates the model index to sqlCommands. If the database
        /// already has an index of that name (sqlIndex not null) that the table update did not
        /// already drop, WITH DROP_EXISTING is added so SQL Server replaces the old index in the
        /// same statement instead of rejecting a duplicate name; otherwise a plain create is
        /// emitted.
        /// </summary>
        internal override void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, UbiIndex index, UbiCache cache, IList<string> sqlCommands)
        {
            // Create or modify the index to make it unique as expected
            String str = index.GetSqlCreateString(this, cache);
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
            {
                str += " WITH DROP_EXISTING";
            }

            sqlCommands.Add(str);
        }
        #endregion

        #region Type management

        /// <summary>
        /// The argument is ignored: any real type is stored as FLOAT(53), the 8-byte floating point
        /// column that matches the Double type the schema reader maps float columns to.
        /// </summary>
        public override String GetRealTypeString(Type javaType)
        {
            return "FLOAT(53)";
        }

        /// <summary>
        /// Binary parameters are sized for VARBINARY(max), the type ByteArrayTypeString declares,
        /// so no length limit applies on the parameter.
        /// </summary>
        public override void FillBytesParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Binary;
            parameter.Size = -1; //-1 stands for max
        }

        public override String ByteArrayTypeString
        {
            get
            {
                return "VARBINARY(max)";
            }
        }

        public override String XmlTypeString
        {
            get
            {
                return "XML";
            }
        }

        /// <summary>
        /// The domain is ignored: every string parameter is sent as DbType.String, the Unicode
        /// type, with unlimited size, whatever length the column was declared with.
        /// </summary>
        protected internal override void FillStringParameter(IDbDataParameter parameter, UbiString.Domain domain)
        {
            parameter.DbType = DbType.String;
            parameter.Size = -1; //-1 stands for max
        }

        /// <summary>
        /// Text and Memo both map to NVARCHAR(max), so either domain creates the same unlimited
        /// Unicode column.
        /// </summary>
        public override String TextTypeString
        {
            get
            {
                return "NVARCHAR(max)";
            }
        }

        public override String MemoTypeString
        {
            get
            {
                return "NVARCHAR(max)";
            }
        }

        #region DbSchema Reading

        /// <summary>
        /// Reads the live database structure in four ordered passes: tables and default-constraint
        /// names, then columns, then indexes, then the columns of each index. Each pass reuses the
        /// WHERE clause built in the first and looks up objects created by earlier passes, so
        /// reordering the passes leaves columns or indexes without their owner.
        /// </summary>
        sealed class SqlServerDbSchema : DbSchema
        {
            internal override void InitFromDb(UbiSqlConnection cnx, string schemaName, string filter)
            {
                // tables maps the sysobjects id of each accepted table or view to its schema
                // object; constraintsById maps each default constraint's object id to its name so
                // columns can later find the constraint they reference.
                Dictionary<int, SqlServerTableSchema> tables = new Dictionary<int, SqlServerTableSchema>();
                Dictionary<int, string> constraintsById = new Dictionary<int, string>();

                // Kept if the collation query returns no row.
                string defaultCollation = SbfSqlServerDialect.DefaultCollation;

                // The database collation is read so that columns reporting no collation of their
                // own are recorded with the one they actually inherit.
                using (UbiSqlResultSet reader = cnx.ExecuteQuery("SELECT collation_name FROM sys.databases where name = DB_NAME()"))
                {
                    if (reader.MoveNext())
                    {
                        defaultCollation = reader.GetString(0);
                    }
                }

                // The same query returns tables ('U'), views ('V') and default constraints ('D'),
                // so constraint names are known before columns are read.
                String sqlTables = "SELECT so.xtype, so.name, so.id FROM sysobjects so";

                String whereClause = " WHERE so.xtype IN ('U', 'V', 'D')";

                // A schema name restricts by schema id; only when no schema is given does the
                // connection's table prefix apply, so the two filters never combine.
                if (!String.IsNullOrEmpty(schemaName))
                {

                    if (schemaName[0] == '[')
                    {
                        // Remove brackets
                        schemaName = schemaName.Substring(1, schemaName.Length - 2);
                    }

                    //use the schema name to retrieve the schedma id
                    String sqlSchema = string.Format(@"select schema_id from [sys].[schemas] where name='{0}'", EscapeSqlLiteral(schemaName));

                    // Stays -1 when the schema lookup returns no row, and -1 is then written into
                    // the uid filter.
                    int schemaId = -1;

                    using (UbiSqlResultSet reader = cnx.ExecuteQuery(sqlSchema))
                    {
                        if (reader.MoveNext())
                        {
                            schemaId = reader.GetInt(0);
                        }
                    }

                    // whereClause is appended verbatim to the column, index and index-column
                    // queries below, so the alias "so" and the restrictions built here apply to
                    // all four passes.
                    whereClause += String.Format (" AND so.uid = {0}", schemaId);
                }
                else if (!String.IsNullOrEmpty(cnx.ConnectionInfo.TablePrefix))
                {
                    // Keeps only objects whose name starts with the prefix, e.g. prefix "APP"
                    // gives LIKE ('APP%').
                    whereClause += " AND so.name LIKE ('" + EscapeSqlLiteral(cnx.ConnectionInfo.TablePrefix) + "%')";
                }

                sqlTables = sqlTables + whereClause;

                using (UbiSqlResultSet reader = cnx.ExecuteQuery(sqlTables))
                {
                    while (reader.MoveNext())
                    {
                        // sysobjects.xtype is a fixed-width char column, so values come back
                        // padded ('U ') and are trimmed before the comparisons.
                        String type = reader.GetString(0).Trim();
                        if (type == "D") // D for Default Value configuration
                        {
                            // Default constraints are stored by id only; they are not subject to
                            // the name filter and never become tables.
                            constraintsById[reader.GetInt(2)] = reader.GetString(1);
                        }
                        else
                        {
                            String tableName = reader.GetString(1);

                            // filter is a case-sensitive substring test on the bare object name,
                            // done before the schema prefix is added; a null filter keeps every
                            // object.
                            if (filter == null || tableName.Contains(filter))
                            {

                                if (!String.IsNullOrEmpty(schemaName))
                                {
                                    // The stored name is qualified as "schema.table", matching the
                                    // form GetTableNames returns.
                                    tableName = schemaName + "." + tableName;
                                }

                                SqlServerTableSchema table = new SqlServerTableSchema(reader.GetInt(2), tableName);
                                AddTable(table);
                                // Indexed by catalog id so the column and index passes, which
                                // return ids and not names, can find the table.
                                tables[table.TableId] = table;
                            }
                        }
                    }
                }

                // Columns whose type id matches no branch below are queued here and resolved only
                // after this reader has been disposed.
                List<SqlServerColumnSchema> unresolvedColumns = new List<SqlServerColumnSchema>();
                SqlServerTableSchema currentTable = null;
                // ORDER BY sc.id keeps each table's columns together, so the table lookup below
                // runs once per table instead of once per row; the column positions read later (0
                // to 10) follow this select list.
                string sql = @"SELECT sc.id, sc.name, sc.colid, sc.isnullable, sc.xtype, sc.length, sc.xprec, sc.xscale, sc.cdefault, sc.collation, sc.iscomputed FROM syscolumns sc, sysobjects so " + whereClause + " AND so.id=sc.id ORDER BY sc.id";
                using (UbiSqlResultSet reader = cnx.ExecuteQuery(sql))
                {
                    while (reader.MoveNext())
                    {
                        int id = reader.GetInt(0);

                        // Looks up the table only when the id changes; ids of objects rejected by
                        // the name filter resolve to null, and their columns are skipped.
                        if (currentTable == null || currentTable.TableId != id)
                        {
                            if (!tables.TryGetValue(id, out currentTable))
                            {
                                // The table has not been defined by previous filtered request !
                                currentTable = null;
                            }
                        }

                        if (currentTable != null)
                        {
                            SqlServerColumnSchema column = new SqlServerColumnSchema(reader.GetString(1), reader.GetInt(2));

                            // cdefault holds the object id of the column's default constraint, or
                            // 0 when it has none; a nonzero id found in constraintsById gives the
                            // name HasDefaultValue and AddSqlCommandDeleteDefaultValue rely on,
                            // while an unknown id is only logged.
                            int constraintId = reader.GetInt(8);
                            if (constraintId != 0)
                            {
                                string defaultValueConstraintName;
                                if (constraintsById.TryGetValue(constraintId, out defaultValueConstraintName))
                                {
                                    column.NameOfDefaultConstraint = defaultValueConstraintName;
                                }
                                else
                                {
                                    UbiLog.Warning("READ_DB_SCHEMA", "Could not retrieve default value for column '" + currentTable.Name + "'.'" + column.Name + "', constraintId = " + constraintId);
                                }
                            }

                            // Columns of non-character types and columns without an explicit
                            // collation give an empty value and fall back to the database
                            // collation read at the start.
                            String col = reader.GetString(9);

                            // choose db defined collation
                            column.Collation = (String.IsNullOrEmpty(col) ? defaultCollation : col);

                            // iscomputed is 1 for computed columns.
                            column.IsComputed = reader.GetInt(10) == 1;

                            // Any nonzero isnullable value marks the column nullable.
                            column.IsNullable = (reader.GetInt(3) != 0);
                            // The column joins its table before its type is resolved, so columns
                            // queued as unresolved are still present in the table.
                            currentTable.AddColumn(column);

                            // The raw xtype is kept on the column for later checks in
                            // VerifyColumnType; the chain below derives DataType, domain and, for
                            // sized types, the length or precision and scale.
                            int typeId = reader.GetInt(4);
                            column.TypeId = typeId;

                            if (typeId == 34)
                            {
                                // image
                                column.DataType = typeof(Byte[]);
                                column.SetDomain(UbiDomain.Blob);
                            }
                            else if (typeId == 35)
                            {
                                // text
                                column.DataType = typeof(String);
                                column.SetDomain(UbiDomain.Memo);
                            }
                            else if (typeId == 36)
                            {
                                // uniqueidentifier
                                column.DataType = typeof(Guid);
                                column.SetDomain(UbiDomain.Guid);
                            }
                            else if (typeId == 48)
                            {
                                // tinyint
                                column.DataType = typeof(Byte);
                                column.SetDomain(UbiDomain.Int);
                            }
                            else if (typeId == 52)
                            {
                                // smallint
                                column.DataType = typeof(Int16);
                                column.SetDomain(UbiDomain.Int);
                            }
                            else if (typeId == 56)
                            {
                                // int
                                column.DataType = typeof(Int32);
                                column.SetDomain(UbiDomain.Int);
                            }
                            else if (typeId == 61)
                            {
                                // datetime
                                column.DataType = typeof(System.DateTime);
                                column.SetDomain(UbiDomain.Timestamp);
                            }
                            else if (typeId == 62 || typeId == 59)
                            {
                                // real
                                column.DataType = typeof(Double);
                                // Both ids 62 and 59 become Double, keeping the precision and
                                // scale the catalog reports.
                                column.DecimalPrecision = reader.GetInt(6);
                                column.DecimalScale = reader.GetInt(7);
                                column.SetDomain(UbiDomain.Double);
                            }
                            else if (typeId == 104)
                            {
                                // bit
                                column.DataType = typeof(Boolean);
                                column.SetDomain(UbiDomain.Boolean);
                            }
                            else if (typeId == 106 || typeId == 108)
                            {
                                // decimal/numeric
                                column.DataType = typeof(Decimal);
                                column.DecimalPrecision = reader.GetInt(6);
                                column.DecimalScale = reader.GetInt(7);
                                column.SetDomain(UbiDomain.Double);
                            }
                            else if (typeId == 127)
                            {
                                // bigint
                                column.DataType = typeof(Int64);
                                column.SetDomain(UbiDomain.Int);
                            }
                            else if (typeId == 165)
                            {
                                // varbinary
                                column.DataType = typeof(Byte[]);
                                column.SetDomain(UbiDomain.Blob);
                            }
                            else if (typeId == 167)
                            {
                                // varchar
                                column.DataType = typeof(String);
                                // For these single-byte character types the catalog length is
                                // stored unchanged as the character count.
                                column.MaxLength = reader.GetInt(5);
                                column.SetDomain(UbiDomain.String);
                            }
                            else if (typeId == 175)
                            {
                                // char
                                column.DataType = typeof(String);
                                column.MaxLength = reader.GetInt(5);
                                column.SetDomain(UbiDomain.String);
                            }
                            else if (typeId == 231)
                            {
                                // nvarchar/sysname
                                column.DataType = typeof(String);
                                column.MaxLength = reader.GetInt(5);
                                
                                // A length of -1 marks an unlimited column; it keeps the String
                                // domain and MaxLength -1, which VerifyColumnType treats as having
                                // no size to compare.
                                if (column.MaxLength == -1)
                                {
                                    column.SetDomain(UbiDomain.String);
                                }
                                else
                                {
                                    column.SetDomain(UbiDomain.UnicodeString);
                                    // The catalog reports the length in bytes and each Unicode
                                    // character takes two, so an NVARCHAR(50) column reports 100
                                    // and is stored as MaxLength 50.
                                    column.MaxLength = column.MaxLength / 2;
                                }
                            }
                            else if (typeId == 241)
                            {
                                // xml
                                column.DataType = typeof(String);
                                // XML has no declared length, so MaxLength is set to -1 like an
                                // unlimited string.
                                column.MaxLength = -1;
                                column.SetDomain(UbiDomain.XmlDocument); 
                            }
                            else
                            {
                                // The column stays in its table with no DataType until it is
                                // resolved after the read loop.
                                UbiLog.Error("READ_DB_SCHEMA", "Type of column '" + column.Table.Name + "'.'" + column.Name + "' could not be resolved, will try long method");
                                unresolvedColumns.Add(column);
                            }
                        }
                    }
                }

                // Each queued column is passed with the connection to OldColumnDataTypeRetrieval,
                // now that no reader is open on it.
                foreach (SqlServerColumnSchema column in unresolvedColumns)
                {
                    OldColumnDataTypeRetrieval(cnx, column);
                }

                // Cleared so the index pass starts its own table lookup from scratch.
                currentTable = null;

                // Keys have the form "objectId/indexId", e.g. "1234/2", the same form the
                // index-column pass builds from its rows, which links those rows to the index
                // objects created here.
                Dictionary<string, SqlServerIndexSchema> indexByTableIdIndexId = new Dictionary<string, SqlServerIndexSchema>();
                
                // ORDER BY si.object_id groups indexes by table for the same once-per-table lookup
                // as the column pass.
                sql = @"SELECT si.object_id, si.index_id, si.name, si.is_unique, si.is_primary_key FROM sys.indexes si, sysobjects so " + whereClause + " AND so.id=si.object_id ORDER BY si.object_id";
                using (UbiSqlResultSet reader = cnx.ExecuteQuery(sql))
                {
                    while (reader.MoveNext())
                    {
                        int id = reader.GetInt(0);
                        if (currentTable==null || currentTable.TableId != id)
                        {
                            if (! tables.TryGetValue (id, out currentTable))
                            {
                                // The table has not been defined by previous filtered request !
                                currentTable = null;
                            }
                        }
                        
                        if (currentTable != null)
                        {
                            string indexName = reader.GetString(2);
                            // index_id is read as a short because SqlServerIndexSchema stores it
                            // as Int16, and that value forms the second half of the dictionary
                            // key.
                            short indexId = reader.GetShort(1);
                            bool isUnique = reader.GetBoolean(3);

                            bool isPrimary = reader.GetBoolean(4);

                            // Rows without a name, rows named after the table, rows with the
                            // '_WA_' prefix and index id 255 create no index object, and their
                            // index-column rows are skipped later because no key is registered for
                            // them.
                            if (indexName != null && !String.IsNullOrEmpty(indexName) && !indexName.Equals(currentTable.Name) && !indexName.StartsWith("_WA_") && indexId != 255)
                            {
                                // '_WA_*' are internal names addded by sql server and not real index names
                                SqlServerIndexSchema indexSchema = new SqlServerIndexSchema(indexId, indexName, isUnique);
                                // The primary key becomes the table's PrimaryKey instead of
                                // entering the index list, but it is still registered in the
                                // dictionary below so its key columns are filled in.
                                if (isPrimary)
                                {
                                    currentTable.PrimaryKey = indexSchema;
                                }
                                else
                                {
                                    currentTable.AddIndex(indexSchema);
                                }

                                // Add it to the local indexByTableIdIndexId to read column definitions afterwards (indexByTableIdIndexId is not destroyed between 2 iterations)
                                indexByTableIdIndexId[id + "/" + indexSchema.Id] = indexSchema;
                            }
                        }
                    }
                }
                
                // Caches the index of the previous row; the key string is compared so the
                // dictionary is searched only when a new index starts.
                SqlServerIndexSchema currentIndex = null;
                string currentIndexKey = null;
                // Rows are ordered by table, index and key_ordinal, so each index's columns arrive
                // together and are added in key order.
                sql = @"SELECT sik.object_id, sik.index_id, sik.column_id FROM sys.index_columns sik, sysobjects so " + whereClause + " AND so.id=sik.object_id ORDER BY sik.object_id, sik.index_id,sik.key_ordinal";
                using (UbiSqlResultSet reader = cnx.ExecuteQuery(sql))
                {
                    while (reader.MoveNext())
                    {
                        int objectId = reader.GetInt(0);
                        int indexid = reader.GetInt(1);
                        string key = objectId + "/" + indexid;
                   
                        // On a key change the dictionary decides: an unknown key skips the row
                        // without updating currentIndexKey, so each row of an unregistered index
                        // is looked up and skipped in turn.
                        if (currentIndexKey == null || currentIndexKey != key)
                        {
                            if (!indexByTableIdIndexId.TryGetValue(key, out currentIndex))
                            {
                                // The table/index has not been defined
                                continue;
                            }
                            else
                            {
                                currentIndexKey = key;
                            }
                        }
                        
                        // column_id is matched against the colid each column was created with in
                        // the column pass, found by a linear scan of the owning table's columns.
                        short id = reader.GetShort(2);
                        SqlServerColumnSchema colSchema = (SqlServerColumnSchema)(((SqlServerTableSchema)currentIndex.Table)[id]);
                        currentIndex.AddColumn(colSchema);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the catalog object id to the generic table schema; the id is what the column and
        /// index passes use to find the table.
        /// </summary>
        sealed class SqlServerTableSchema : TableSchema
        {
            internal SqlServerTableSchema(int tableId, string name)
                : base(name)
            {
                TableId = tableId;
            }


            /// <summary>
            /// Set once at construction from sysobjects.id and read-only afterwards, so it stays
            /// valid as a dictionary key.
            /// </summary>
            internal int TableId
            {
                get;
                private set;
            }

            /// <summary>
            /// Scans Columns in order and returns the first column whose Id equals columnId, or
            /// null when none matches; each lookup costs time proportional to the table's column
            /// count.
            /// </summary>
            internal ColumnSchema this[Int16 columnId]
            {
                get
                {
                    foreach (SqlServerColumnSchema column in Columns)
                    {
                        if (column.Id == columnId)
                            return column;
                    }
                    return null;
                }
            }

        }

        /// <summary>
        /// Extends the generic column with what only the SQL Server catalog provides: column id,
        /// raw type id, collation and the name of its default constraint.
        /// </summary>
        sealed class SqlServerColumnSchema : ColumnSchema
        {
            internal SqlServerColumnSchema(string name, int id)
                : base(name)
            {
                Id = id;
            }

            /// <summary>
            /// Holds syscolumns.colid, the value sys.index_columns.column_id is matched against
            /// when index columns are resolved.
            /// </summary>
            public int Id
            {
                get;
                private set;
            }

            /// <summary>
            /// True only when the schema reader recorded a default constraint name; columns whose
            /// constraint id could not be matched report false.
            /// </summary>
            public override bool HasDefaultValue
            {
                get { return !String.IsNullOrEmpty(NameOfDefaultConstraint); }
            }

            /// <summary>
            /// Needed because SQL Server removes a default only by dropping its named constraint,
            /// which AddSqlCommandDeleteDefaultValue does with this name.
            /// </summary>
            public string NameOfDefaultConstraint
            {
                get;
                internal set;
            }

            /// <summary>
            /// Raw syscolumns.xtype; VerifyColumnType checks it for 35 to warn about old-style text
            /// columns.
            /// </summary>
            public int TypeId
            {
                get;
                internal set;
            }

            /// <summary>
            /// Either the column's own collation or the database default, never empty once the
            /// reader has set it; VerifyColumnType compares it with DefaultCollation.
            /// </summary>
            public string Collation
            {
                get;
                set;
            }

            public override string ToString()
            {
                return base.ToString () + ", id = " + Id;
            }
        }

        /// <summary>
        /// Adds sys.indexes.index_id to the generic index so the index-column pass can build its
        /// "objectId/indexId" key.
        /// </summary>
        sealed class SqlServerIndexSchema : IndexSchema
        {
            internal SqlServerIndexSchema(Int16 id, string name, bool isUnique)
                : base(name, isUnique)
            {
                Id = id;
            }

            internal Int16 Id
            {
                get;
                private set;
            }

            public override string ToString()
            {
                return base.ToString() + ", id = " + Id;
            }
        }
        #endregion
        #endregion
       
        #region SmartUpgrading ...
        /// <summary>
        /// Returns true when an existing column can hold the property's domain and false when it
        /// needs changing. The column must come from SqlServerDbSchema because it is cast to
        /// SqlServerColumnSchema. The order is: unwrap nullable types, apply the optional collation
        /// check, accept an exact CLR type match (with size and precision checks when ExtFixColumns
        /// is set), then accept a fixed list of compatible type pairs; any other pair is a
        /// mismatch.
        /// </summary>
        protected internal override bool VerifyColumnType(SbfSqlDialect.ColumnSchema dataColumn, UbiDomain propDomain, bool forceFix)
        {
            SbfSqlServerDialect.SqlServerColumnSchema sqls = (SbfSqlServerDialect.SqlServerColumnSchema)dataColumn;
            Type dataType = dataColumn.DataType;
            Type propType = propDomain.Type;

            // A nullable domain such as Nullable<Int32> is compared through its underlying Int32,
            // since the column's DataType carries no nullability.
            if (propDomain.IsNullable && propType.IsGenericType)
            {
                propType = propType.GetGenericArguments()[0];
            }

            // With forced collation, a string-domain column whose collation differs (compared
            // ignoring case) fails here even when its type matches; e.g. a French_CI_AS column
            // against Latin1_General_CI_AS returns false.
            if (SbfSqlConfigContainer.SqlServerForceDefaultCollation && propDomain is UbiString.Domain)
            {
                // Test collation
                if (String.Compare(sqls.Collation, DefaultCollation, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
            }

            if (dataType == propType)
            {
                // Without ExtFixColumns a matching type is enough; lengths and precision are
                // compared only when this setting is on.
                if (SbfCacheConfigContainer.ExtFixColumns)
                {

                    // Check string size
                    if (dataType == typeof(string) && propType == typeof(string))
                    {
                        // Unlimited (-1) and unknown lengths skip the check. Otherwise lengths
                        // must be equal, e.g. a column of 100 characters against a StorageSize of
                        // 255 fails; NVARCHAR lengths were already halved to characters by the
                        // reader, so the units agree.
                        if (dataColumn.MaxLength != null && dataColumn.MaxLength.Value != -1)
                        {
                            if (dataColumn.MaxLength.Value != propDomain.StorageSize)
                            {
                                return false;
                            }
                        }
                        else if (sqls.TypeId == 35)
                        {
                            UbiLog.Warning(UbiLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "The column '" + dataColumn.Table.Name + "." + dataColumn.Name + " is declared as ntext but should be changed to nvarchar(max)");
                        }
                    }

                    // Check DECIMAL precision and scale
                    if (dataType == typeof(decimal) && propType == typeof(decimal))
                    {
                        int? precision = dataColumn.DecimalPrecision;
                        int? scale = dataColumn.DecimalScale;

                        // A decimal property is assumed to use UbiDecimal.Domain; the cast throws
                        // for any other domain type.
                        UbiDecimal.Domain domain = (UbiDecimal.Domain)propDomain;

                        // Each value is compared only if the catalog supplied it; e.g. a
                        // DECIMAL(18,2) column against a domain of precision 18 and scale 4 fails
                        // on the scale.
                        if ((scale != null && scale.Value != domain.Scale) || (precision != null && precision.Value != domain.Precision))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            // From here on the types differ, and each check accepts one stored form: UbiDate and
            // UbiTimestamp in datetime columns, UbiTime in int, UbiDuration in int or bigint.
            if (propType == typeof(UbiDate) || propType == typeof(UbiTimestamp))
            {
                if (dataType == typeof(System.DateTime))
                {
                    return true;
                }
            }

            if (propType == typeof(UbiTime) && dataType == typeof(int))
            {
                return true;
            }

            if (propType == typeof(UbiDuration) && (dataType == typeof(int) || dataType == typeof(long)))
            {
                return true;
            }

            // Small signed integers fit in an Int32 column, so such a column is accepted as is.
            if (propType == typeof(Int16) || propType == typeof(SByte))
            {
                if (dataType == typeof(Int32))
                {
                    return true;
                }
            }
            
            // Under the older integer mapping an Int32 column also accepts Byte properties; Int16
            // and SByte were already accepted above.
            if (!SupportNewIntMapping)
            {
                if (propType == typeof(Int16) || propType == typeof(Byte) || propType == typeof(SByte))
                {
                    if (dataType == typeof(Int32))
                    {
                        return true;
                    }
                }
            }

            // The remaining pairs accept Boolean in Int16, float in double, SByte in Byte, and
            // Guid and XmlDocument in string columns.
            if (propType == typeof(Boolean) && dataType == typeof(Int16))
            {
                return true;
            }

            if (propType == typeof(float) && dataType == typeof(double))
            {
                return true;
            }
            
            if (propType == typeof(SByte) && dataType == typeof(Byte))
            {
                return true;
            }

            if (propType == typeof(Guid) && dataType == typeof(string))
            {
                return true;
            }

            if (propType == typeof(XmlDocument) && dataType == typeof(string))
            {
                return true;
            }

            // Any type pair not listed above counts as a mismatch.
            return false;
        }
        #endregion

        /// <summary>
        /// "SqlClient" is the prefix of this dialect's database URLs, as in the
        /// "SqlClient:server=...; database=..." strings built by the methods below.
        /// </summary>
        internal override string GetPrefixForUrl()
        {
            return "SqlClient";
        }

        /// <summary>
        /// Reads the server and database names from a ';'-separated URL. Each option is split on
        /// '=' with empty parts dropped, and only options with exactly two parts are used; a key
        /// prefix up to the first ':' is removed, so "SqlClient:server=db01; database=Sales" yields
        /// DbServer "db01" and DbName "Sales". Keys are trimmed and compared ignoring case; other
        /// keys are ignored.
        /// </summary>
        public override void ParseDatabaseUrl(String databaseUrl, SbfSqlConnectionInfo connectionInfo)
        {
            foreach (var option in databaseUrl.Split(';'))
            {
                var values = option.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                if (values.Length == 2)
                {
                    int i = values[0].IndexOf(":");

                    if (i >= 0) values[0] = values[0].Substring(i + 1);

                    if (values[0].Trim().Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    {
                        connectionInfo.DbName = values[1].Trim();
                        // Skips the server check, since a key that matched "database" cannot also
                        // match "server".
                        continue;
                    }

                    if (values[0].Trim().Equals("server", StringComparison.InvariantCultureIgnoreCase))
                    {
                        connectionInfo.DbServer = values[1].Trim();
                    }

                }
            }

            // Missing parts are only logged; the fields keep whatever they held before, and the
            // caller gets no exception.
            if (string.IsNullOrEmpty(connectionInfo.DbServer))
            {
                UbiLog.Warning("DATABASE_CONFIG", "Could not extract the server name from dbUrl '" + databaseUrl + "' (SqlServer)");
            }

            if (string.IsNullOrEmpty(connectionInfo.DbName))
            {
                UbiLog.Warning("DATABASE_CONFIG", "Could not extract the database name from dbUrl '" + databaseUrl + "' (SqlServer)");
            }
        }

        /// <summary>
        /// Parses the URL only when server or database is still unknown, then concatenates them
        /// with the login and password into a connection string, e.g. "Data Source=db01;Persist
        /// Security Info=True;Password=...;User ID=...;Initial Catalog=Sales".
        /// </summary>
        public override ConnectionStringSettings BuildConnectionStringSettings(string name, SbfSqlConnectionInfo connectionInfo)
        {
            if (string.IsNullOrEmpty(connectionInfo.DbServer) || string.IsNullOrEmpty(connectionInfo.DbName))
            {
                ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
            }

            var cnxString = new ConnectionStringSettings(
                name,
                "Data Source=" + connectionInfo.DbServer
                    + ";Persist Security Info=True;Password=" + connectionInfo.Password + ";User ID=" + connectionInfo.Login
                    + ";Initial Catalog=" + connectionInfo.DbName);

            cnxString.ProviderName = "System.Data.SqlClient.SqlConnection, System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

            return cnxString;
        }

        /// <summary>
        /// Taken from the cache configuration at each read; GetSqlFromClause receives it as
        /// useDistributedCache to drop the nolock hint.
        /// </summary>
        protected internal override bool UseDistributedCache
        {
            get
            {
                return SbfCacheConfigContainer.UseDistributedCache;
            }
        }

        /// <summary>
        /// The returned schema is empty; its InitFromDb performs the catalog reading described
        /// above.
        /// </summary>
        protected internal override SbfSqlDialect.DbSchema CreateEmptyDatabaseSchema()
        {
            return new SqlServerDbSchema();
        }

        /// <summary>
        /// Yields e.g. "TOP 10 " for a limit of 10; the trailing space lets the caller append the
        /// select list directly.
        /// </summary>
        protected internal override string GetSelectLimitClause(long limit)
        {
            return "TOP " + limit + " ";
        }

        /// <summary>
        /// A small read from sysobjects is enough to prove the connection works; whatever the base
        /// helper reports for it is returned.
        /// </summary>
        protected internal override Exception TestConnection(UbiSqlConnection connection)
        {
            return TestConnection(connection, "SELECT TOP 10 * FROM sysobjects");
        }

        protected internal override bool AllowPaging
        {
            get { return true; }
        }
        #region HELPER METHODS using query paging

        /// <summary>
        /// Builds a paged query with ROW_NUMBER(), since the result must skip firstRow rows.
        /// firstRow counts rows to skip and row numbers start at 1, so firstRow 20 with maxRows 10
        /// keeps sortRow 21 through 30; a negative maxRows keeps every row after firstRow. A
        /// firstRow of zero or less goes to the base implementation instead.
        /// </summary>
        internal override String GetSqlQueryString(String selectClause, String fromClause, String whereClause, String orderByClause, long firstRow, long maxRows)
        {
            if (firstRow <= 0)
            {
                return base.GetSqlQueryString(selectClause, fromClause, whereClause, orderByClause, firstRow, maxRows);
            }

            // ROW_NUMBER() requires an ORDER BY inside OVER, so paging without one is refused with
            // an exception.
            if (String.IsNullOrEmpty(orderByClause))
            {
                throw new UbiException("Clause OrderBy is mandatory to request sql with paging");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ");
            // The outer SELECT repeats selectClause over the derived table named query, so the
            // helper sortRow column is not part of the result.
            sb.Append(selectClause);
            sb.Append(" FROM ");

            // Use window ROW_NUMBER() method 
            sb.Append("(SELECT ");
            sb.Append(selectClause);
            sb.Append(", ROW_NUMBER() OVER (");
            sb.Append("ORDER BY ");
            sb.Append(orderByClause);
            sb.Append(") as sortRow");
            sb.Append(" FROM ");
            sb.Append(fromClause);

            if (!String.IsNullOrEmpty(whereClause))
            {
                sb.Append(" WHERE ");
                sb.Append(whereClause);
            }
            sb.Append(") as query");

            // if position_end_exclusive not supplied then kick back everything
            // from position,end
            sb.Append(" WHERE ");
            sb.Append("(query.sortRow >= " + (firstRow + 1)); // Query start at 1

            if (maxRows >= 0)
            {
                sb.Append(" and query.sortRow < " + (firstRow + 1 + maxRows)); // Query end at firstRow + maxRows
            }
            // Rows leaving a derived table have no guaranteed order, so the outer ORDER BY repeats
            // orderByClause to return the page in sort order.
            sb.Append(") ");

            // Reorder data to final order
            sb.Append("ORDER BY ");
            sb.Append(orderByClause);

            return sb.ToString();
        }

        #endregion

        #region GetFromClause

        /// <summary>
        /// Returns the table name, followed by " with(nolock)" only when locking is not requested
        /// and the distributed cache is off; e.g. ("Orders", withlock false, no cache) gives
        /// "Orders with(nolock)", and with the cache on it gives "Orders".
        /// </summary>
        internal override String GetSqlFromClause(bool useDistributedCache, String tableName, bool withlock)
        {
            // Distributed cache (SnapShot isolation) does not support nolock hints
            // so we default withlock parameter to true

            if (useDistributedCache)
                withlock = true;

            return tableName + (withlock ? "" : " with(nolock)");
        }

        #endregion

        /// <summary>
        /// Looks for a server-level login of that name in sys.server_principals; any row returned
        /// means it exists.
        /// </summary>
        protected override bool DoesDbUserExist(UbiSqlConnection adminCnx, string userName)
        {
            using(UbiSqlResultSet rs = adminCnx.ExecuteQuery("SELECT name FROM sys.server_principals where name = '" + EscapeSqlLiteral(userName) + "'"))
            {
                if (rs.MoveNext())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// After the base setup, TEXTSIZE is raised to the largest int value so large values
        /// returned by SELECT on this connection are not cut to the session's default size.
        /// </summary>
        public override void InitConnection(UbiSqlConnection cnx)
        {
            base.InitConnection(cnx);
            cnx.ExecuteSpecial("SET TEXTSIZE 2147483647");
        }

        // Specific ...

        public override string GetStringTypeString(int maxLength)
        {
            // E.g. maxLength 50 gives "VARCHAR(50)", or "VARCHAR(50) COLLATE Latin1_General_CI_AS"
            // when the default collation is forced.
            return (!SbfSqlConfigContainer.SqlServerForceDefaultCollation)
                    ? "VARCHAR(" + maxLength + ")"
                    : "VARCHAR(" + maxLength + ") COLLATE " + DefaultCollation;
        }

        /// <summary>
        /// Same rule as GetStringTypeString for Unicode columns, e.g. "NVARCHAR(50)".
        /// </summary>
        internal override string GetUnicodeStringTypeString(int maxLength)
        {
            return (!SbfSqlConfigContainer.SqlServerForceDefaultCollation)
                    ? "NVARCHAR(" + maxLength + ")"
                    : "NVARCHAR(" + maxLength + ") COLLATE " + DefaultCollation;
        }

        /// <summary>
        /// Drops the named default constraint the schema reader recorded; the column must be a
        /// SqlServerColumnSchema, and table and constraint names are bracketed.
        /// </summary>
        internal override void AddSqlCommandDeleteDefaultValue(String tableName, UbiProperty property, SbfSqlDialect.ColumnSchema existingColumn, IList<String> sqlCommands)
        {
            SbfSqlServerDialect.SqlServerColumnSchema sqls = (SbfSqlServerDialect.SqlServerColumnSchema)existingColumn;
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " DROP CONSTRAINT " + BracketName(sqls.NameOfDefaultConstraint));
        }

        /// <summary>
        /// Returns null for any factory and table, so this dialect supplies no optimized count
        /// statement.
        /// </summary>
        internal override string GetOptimizedCount(UbiBaseObject.Factory factory, string tableName)
        {
            return null;
        }

        #region Database Management

        /// <summary>
        /// Tries creation with the given admin credentials. If that throws and escalated privileges
        /// are supported (always true in this class), the ISbfCacheEventService is asked for
        /// privileged credentials and creation is tried once more; if that second attempt fails or
        /// no service is registered, the first exception is rethrown, so callers see the original
        /// failure.
        /// </summary>
        public override String CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            try
            {
                return CreateSqlDataBase(serverName, dbName, adminLogin, adminPwd, errorIfExists);
            }
            catch (Exception ex)
            {
                if (SupportEscalatedPrivileged)
                {
                    // Second attempt
                    UbiLog.Warning("CACHE", "Create Database failed, give one more try with escalated privileged");
                    ISbfCacheEventService service =
                        SbfServiceContainer.Instance.GetService<ISbfCacheEventService>();
                    if (service != null)
                    {
                        String escAdminLogin, escAdminPassword;
                        service.NeedPrivilegedDbCredentials(out escAdminLogin, out escAdminPassword);

                        try
                        {
                            return CreateSqlDataBase(serverName, dbName, escAdminLogin, escAdminPassword, errorIfExists);
                        }
                        catch (Exception)
                        {
                            throw ex;
                        }
                    }
                    else
                    {
                        throw ex;
                    }
                }
                else
                {
                    throw ex;
                }
            }

        }

        // True if db exists, false if database identified could be created
        public override bool IsDataBaseExists(String serverName, String dbName, String adminLogin, String adminPwd)
        {
            // Pauses 2 seconds, connects to master with the admin credentials, and counts
            // sys.databases rows with that name; a count above zero means the database exists.
            // Connection or query failures are logged and rethrown as UbiException.
            try
            {
                string LoggingDomain = "SqlServer_DataBaseExists";

                //use different connection without pooling
                String urlConnectionMaster = "SqlClient:server=" + serverName + "; database=master";

                string dbRequestScheme = string.Format(@"SELECT count(database_id) FROM sys.databases WHERE Name = '{0}';", EscapeSqlLiteral(dbName));


                System.Threading.Thread.Sleep(2000);

                UbiLog.Info(LoggingDomain, "Verify if database exists'" + dbName + "'");

                try
                {
                    using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnectionMaster, adminLogin, adminPwd, null)))
                    {
                        UbiSqlResultSet rs = cnx.ExecuteQuery(dbRequestScheme);
                        rs.MoveNext();

                        if (rs.GetInt(0) > 0)
                        {
                            return true;
                        }
                    }

                    return false;
                }
                catch (Exception e)
                {
                    UbiLog.Exception(e);
                  throw new UbiException(e, "Database name verification failed");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Appended after the COLLATE clause of CREATE DATABASE; empty here, so derived dialects
        /// can add creation options by overriding it.
        /// </summary>
        public virtual string DbOptions
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Gates the login creation, grant and role steps of CreateSqlDataBase; with false, only
        /// the database itself is created.
        /// </summary>
        public virtual bool DialectSupportCreateDbConnection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the database from a master connection and waits until it reports ONLINE. When a
        /// separate application Login is configured, it then makes sure the server login exists,
        /// grants it access to the new database and adds it to db_owner, each in its own
        /// connection. Last, it retries connecting to the new database until that succeeds and
        /// returns that database's URL.
        /// </summary>
        private string CreateSqlDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            string LoggingDomain = "SqlServerCreateSqlDataBase";

            UbiLog.Info(LoggingDomain, "CreateDataBase invoked (serverName = '" + serverName + "', dbName = '" + dbName + "', adminLogin = '" + adminLogin + "'");

            //use different connection without pooling
            String urlConnectionMaster = "SqlClient:server=" + serverName + "; database=master";
            // The returned URL has the "SqlClient:server=...; database=..." form that
            // ParseDatabaseUrl reads back.
            String urlConnection = "SqlClient:server=" + serverName + "; database=" + dbName;


            // The collation here is written out and equals the DefaultCollation value; DbOptions
            // follows it.
            string ddbsScheme = "CREATE DATABASE " + dbName + " COLLATE Latin1_General_CI_AS " + DbOptions;


            System.Threading.Thread.Sleep(2000);

            UbiLog.Info(LoggingDomain, "Creating the database '" + dbName + "'");

            int c = 0;

            try
            {
                using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnectionMaster, adminLogin, adminPwd, null)))
                {
                    cnx.ExecuteNonQuery(ddbsScheme);

                    // Polls once a second; c passes 35 after the 36th wait, so the database has
                    // about 36 seconds to come online. That exception is thrown inside the try and
                    // rewrapped by the catch below as "Database creation failed".
                    while (CheckIsOnline(cnx, dbName) == false)
                    {
                        System.Threading.Thread.Sleep(1000);
                        c++;

                        if (c > 35)
                            throw new UbiException("Database creation failed, status stait offline");
                    }
                }
            }
            catch (Exception e)
            {
                UbiLog.Exception(e);
              throw new UbiException(e, "Database creation failed");
            }


            //then create login if required 

            if (!string.IsNullOrEmpty(Login) && adminLogin != Login && DialectSupportCreateDbConnection)
            {

                // Reached only when Login is set, differs from the admin login and
                // DialectSupportCreateDbConnection allows it; otherwise the admin account remains
                // the only one set up.
                UbiLog.Info(LoggingDomain, "Creating the connection '" + Login + "'");

                try
                {
                    // Logins are server-level objects, so this step runs on the master connection.
                    using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnectionMaster, adminLogin, adminPwd, null)))
                    {
                        CreateDbConnectionIfNeeded(LoggingDomain, cnx);
                    }
                }
                catch (Exception e)
                {
                    UbiLog.Exception(e);
                  //If creation failed - database will be adopted
                  throw new UbiException(e, "Database creation failed - could not create the connection");
                }

                UbiLog.Info(LoggingDomain, "Defining user grants");


                try
                {
                    // sp_grantdbaccess creates a user for the login in the current database, so
                    // this connection targets the new database, not master.
                    using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnection, adminLogin, adminPwd, null)))
                    {
                        SqlParameterCollection sqlParameterCollection;
                        SqlParameter sqlParam;

                        using (SqlCommand sqlComB = new SqlCommand("sp_grantdbaccess", (SqlConnection)cnx.Connection))
                        {
                            sqlComB.CommandType = CommandType.StoredProcedure;
                            sqlParameterCollection = sqlComB.Parameters;

                            sqlParam = sqlParameterCollection.Add("@loginame", System.Data.SqlDbType.VarChar, 30);
                            sqlParam.Direction = System.Data.ParameterDirection.Input;
                            sqlParam.Value = Login;
                            sqlComB.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    UbiLog.Exception(e);
                  //If creation failed - database will be adopted
                  throw new UbiException(e, "Database creation failed - 'sp_grantdbaccess' store procedure call");
                }


                try
                {
                    // Adding the login's user to db_owner gives it full rights inside the new
                    // database only.
                    using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnection, adminLogin, adminPwd, null)))
                    {
                        using (SqlCommand sqlComC = new SqlCommand("sp_addrolemember", (SqlConnection)cnx.Connection))
                        {
                            sqlComC.CommandType = CommandType.StoredProcedure;
                            SqlParameterCollection sqlParameterCollection = sqlComC.Parameters;

                            SqlParameter sqlParam = sqlParameterCollection.Add("@rolename", System.Data.SqlDbType.VarChar, 30);
                            sqlParam.Direction = System.Data.ParameterDirection.Input;
                            sqlParam.Value = "db_owner";

                            SqlParameter sqlParam2 = sqlParameterCollection.Add("@membername", System.Data.SqlDbType.VarChar, 30);
                            sqlParam2.Direction = System.Data.ParameterDirection.Input;
                            sqlParam2.Value = Login;

                            UbiLog.Info(LoggingDomain, "Defining user's role");
                            sqlComC.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    UbiLog.Exception(e);
                  //If creation failed - database will be adopted
                  throw new UbiException(e, "Database creation failed - 'sp_addrolemember' store procedure call");
                }
            }

            // Opens and disposes a connection to the new database until one succeeds. After each
            // failure it waits 1 second; the sixth failure (c becomes 6) throws with the last
            // exception as inner exception.
            c = 0;
            bool isOkConnection = false;

            while (!isOkConnection)
            {
                Exception cex = null;

                try
                {
                    // Set before the attempt and cleared in the catch, so the loop ends only when
                    // creating and disposing the connection raised nothing.
                    isOkConnection = true;

                    using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnection, adminLogin, adminPwd, null)))
                    {
                    }
                }
                catch (Exception ex)
                {
                    cex = ex;
                    isOkConnection = false;
                }


                if (!isOkConnection)
                {
                    System.Threading.Thread.Sleep(1000);
                    c++;

                    if (c > 5)
                        throw new UbiException(cex, "Database creation failed, status stait offline");
                }
            }

            UbiLog.Info(LoggingDomain, "Creation is over - connectionUrl = '" + urlConnection + "'");
            return urlConnection;
        }

        /// <summary>
        /// Checks sys.server_principals for Login and calls sp_addlogin with Login and Password
        /// only if it is absent, so running creation again for an existing login does not fail
        /// here. Failures are wrapped and left for the caller to log.
        /// </summary>
        void CreateDbConnectionIfNeeded(string LoggingDomain, UbiSqlConnection adminCnx)
        {
            if (DoesDbUserExist(adminCnx, Login))
            {
                UbiLog.Info(LoggingDomain, "Creation of the connection '" + Login + "' has been skipped - was already existing");
            }
            else
            {
                SqlParameterCollection sqlParameterCollection;

                try
                {
                    using (SqlCommand sqlComA = new SqlCommand("sp_addlogin", (SqlConnection)adminCnx.Connection))
                    {
                        sqlComA.CommandType = CommandType.StoredProcedure;
                        sqlParameterCollection = sqlComA.Parameters;

                        SqlParameter sqlParam = sqlParameterCollection.Add("@loginame", System.Data.SqlDbType.VarChar, 30);
                        sqlParam.Direction = System.Data.ParameterDirection.Input;
                        sqlParam.Value = Login;

                        SqlParameter sqlParam2 = sqlParameterCollection.Add("@passwd", System.Data.SqlDbType.VarChar, 30);
                        sqlParam2.Direction = System.Data.ParameterDirection.Input;
                        sqlParam2.Value = Password;

                        sqlComA.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                  throw new UbiException(e, "Database creation failed - 'sp_addlogin' store procedure call");
                }
            }
        }

        #region SNAPSHOT "BACKUP AND RESTORE" MANAGEMENT

        /// <summary>
        /// Finds the database's data file among sysfiles as the entry whose path contains ".mdf"
        /// (the last one if several match) and creates a snapshot database whose sparse file sits
        /// in the same directory. E.g. datafile "D:\Data\App.mdf" and snapName "snap1" give
        /// FILENAME='D:\Data\snap1.ss' AS SNAPSHOT OF the connection's database.
        /// </summary>
        internal override void CreateSnapShot(UbiSqlConnection cnx, string snapName)
        {
            string datafile = null;
            string dataname = null;
            using (UbiSqlResultSet rs = cnx.ExecuteQuery("select name, fileName from sysfiles"))
            {
                while (rs.MoveNext())
                {
                    string name = rs.GetString(0);
                    string filename = rs.GetString(1);
                    if (filename.IndexOf(".mdf") >= 0)
                    {
                        dataname = name;
                        datafile = filename;
                    }
                }
            }

            // Without the logical name and path of the data file the snapshot statement cannot be
            // built, so the method throws instead.
            if (dataname == null || datafile == null)
            {
                throw new UbiException("Can't create snapshot, unable to identify mdf file");
            }

            string directory = (new FileInfo(datafile)).Directory.FullName;

            StringBuilder schemaBuilder = new StringBuilder(500);
            schemaBuilder.Append("CREATE DATABASE ");
            schemaBuilder.Append(snapName);
            schemaBuilder.Append(" ON ( NAME= " + dataname + ",");
            schemaBuilder.Append("FILENAME='" + directory + "\\" + snapName + ".ss')");
            schemaBuilder.Append(" AS SNAPSHOT OF " + cnx.ConnectionInfo.DbName);


            cnx.ExecuteSpecial(schemaBuilder.ToString());
        }

        /// <summary>
        /// A database cannot be restored while the session is using it, so the batch switches to
        /// master, reverts the connection's database to the snapshot, and switches back so the
        /// connection keeps working on the restored database.
        /// </summary>
        internal override void RestoreSnapShot(UbiSqlConnection cnx, string snapName)
        {
            StringBuilder schemaBuilder = new StringBuilder(500);
            schemaBuilder.Append("use master;");
            schemaBuilder.Append("RESTORE DATABASE ");
            schemaBuilder.Append(cnx.ConnectionInfo.DbName);
            schemaBuilder.Append(" FROM DATABASE_SNAPSHOT='" + EscapeSqlLiteral(snapName) + "';");
            schemaBuilder.Append("use " + cnx.ConnectionInfo.DbName + ";");

            cnx.ExecuteSpecial(schemaBuilder.ToString());
        }

        /// <summary>
        /// A snapshot is a database of its own, so DROP DATABASE with its name removes it and its
        /// sparse file.
        /// </summary>
        internal override void DropSnapShot(UbiSqlConnection cnx, string snapName)
        {
            StringBuilder schemaBuilder = new StringBuilder(500);
            schemaBuilder.Append("DROP DATABASE ");
            schemaBuilder.Append(snapName);

            cnx.ExecuteSpecial(schemaBuilder.ToString());
        }
        #endregion
        
        /// <summary>
        /// Enables the second attempt with privileged credentials in CreateDataBase.
        /// </summary>
        protected internal override bool SupportEscalatedPrivileged
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns 0 for any connection and database name; this dialect does not compute a total
        /// size.
        /// </summary>
        public override long GetTotalSpace(UbiSqlConnection connection, string dbName)
        {
            return 0;
        }

        /// <summary>
        /// Switches to dbName in the same batch and returns megabytes, since each page is 8 KB:
        /// pages * 8 / 1024, so 1280 pages give 10. Without a schema it sums the sizes of all files
        /// of the current database in sys.master_files; with one it sums reserved pages of that
        /// schema's objects from sys.dm_db_partition_stats. Only the first row is read, and 0 is
        /// returned when there is none.
        /// </summary>
        public override long GetUsedSpace(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            String request = null;

            if (String.IsNullOrEmpty(schemaName))
            {
                // Version without schema support 
                request = "use " + dbName + "\r\n";

                request += @"SELECT CAST(SUM(size) * 8. / 1024 AS DECIMAL(8,2))
                            FROM sys.master_files 
                            WHERE database_id = DB_ID()";
            }
            else
            {
                //Version with schema
                request = "use " + dbName + "\r\n";

                request += @"select sum(reserved_page_count) * 8.0 / 1024
                        from    
                          (sys.dm_db_partition_stats inner join sys.objects
	                        on (sys.dm_db_partition_stats.object_id = sys.objects.object_id))
	                      inner join sys.schemas on (sys.objects.schema_id = sys.schemas.schema_id)
	                      where sys.schemas.name='" + EscapeSqlLiteral(schemaName) + "'";
            }

            long databaseSize = 0;
            using (UbiSqlResultSet rs = cnx.ExecuteQuery(request))
            {
                while (rs.MoveNext())
                {
                    databaseSize = rs.GetLong(0);
                    break;
                }
            }
            return databaseSize;
        }

        /// <summary>
        /// Lists the name of every database row in sys.databases on the server, read through a
        /// master connection with the admin credentials.
        /// </summary>
        public override ICollection<string> GetAllDbNames(String serverName,String adminLogin, String adminPwd)
        {
            //use different connection without pooling
            String urlConnectionMaster = "SqlClient:server=" + serverName + "; database=master";
            using (UbiSqlConnection cnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, urlConnectionMaster, adminLogin, adminPwd, null)))
            {
                List<string> results = new List<string>();
                using (UbiSqlResultSet rs = cnx.ExecuteQuery("select name FROM sys.databases"))
                {
                    while (rs.MoveNext())
                    {
                        results.Add(rs.GetString(0));
                    }
                }
                return results;
            }
        }

      /// <summary>
      /// Returns true only when exactly one database with that name is in the ONLINE state; the
      /// creation loop calls it until it does.
      /// </summary>
      public bool CheckIsOnline(UbiSqlConnection cnx, string databaseName)
      {
         string queryString = "SELECT count(*) FROM sys.databases where name='" + EscapeSqlLiteral(databaseName) + "' and state_desc = 'ONLINE'";

         using (UbiSqlResultSet rs = cnx.ExecuteQuery(queryString))
         {
            rs.MoveNext();

            if (rs.GetInt(0) == 1)
            {
               return true;
            }
         }
         return false;
      }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. it's becomes
        /// it''s; null stays null. It escapes literals only, not bracketed identifiers.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Tells the base dialect that collation clauses such as the ones below are accepted.
        /// </summary>
        public override bool CollationInfoSupport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the COLLATE clause for case-insensitive comparison: true gives "COLLATE
        /// Latin1_General_CI_AI", which also ignores accents, and false gives the accent-sensitive
        /// Latin1_General_CI_AS.
        /// </summary>
        public override String GetDefaultCollationFilter(bool accentInsensitive)
        {
            return accentInsensitive ? "COLLATE Latin1_General_CI_AI" : "COLLATE Latin1_General_CI_AS";
        }
    }

}
