using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Builds and runs the SQL of the kernel's queries on the table of a class.
    /// </summary>
    public static class SbfSqlBuilder
    {
        /// <summary>
        /// The objects of the query read from the database. Its SQL condition and index values
        /// select the rows; its where, sort and distinct expressions and its paging then apply to
        /// them as they do on the cache.
        /// </summary>
        public static UbiCollection QueryDatabase(SbfQueryContext query)
        {
            UbiCache cache = query.MainManager.Cache;
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            SbfSqlParametrizedStatement where = SbfSqlParametrizedStatement.CopyOf(query.SqlWhereClauseWithParam);
            if (query.IndexToQuery != null && query.ValuesForIndex != null)
            {
                UbiProperty[] properties = query.IndexToQuery.Properties;
                for (int i = 0; i < query.ValuesForIndex.Length; i++)
                {
                    string column = dialect.BracketName(properties[i].ColumnName);
                    object value = query.ValuesForIndex[i];
                    where.And(value == null ? column + " IS NULL" : column + " = " + where.AddParameter(value, properties[i].Domain));
                }
            }
            SqlCombineCacheConditions(cache, query.MainFactory, ref where);
            SqlCombineOriginalTableJoin(query.MainFactory, ref where, dialect.HasExtraColumns());

            // The kernel expressions are evaluated on the rows read, so the paging comes after them.
            // An abstract class has no table: its objects are the rows of its concrete subclasses,
            // read with the same condition, so the paging also comes after.
            bool inMemory = !String.IsNullOrEmpty(query.WhereExpression) || !String.IsNullOrEmpty(query.OrderByExpression)
                || !String.IsNullOrEmpty(query.DistinctOnExpression) || query.ComputePagingTotalCount || query.MainFactory.IsAbstract;
            UbiCollection result = query.MainFactory.NewCollection();
            IList<UbiBaseObject.Factory> factories = query.MainFactory.IsAbstract ? query.MainFactory.GetAllSubclasses() : new[] { query.MainFactory };
            foreach (UbiBaseObject.Factory factory in factories)
            {
                using (SbfContext context = SbfContext.FromSourceContext(query.Context))
                {
                    SbfQueryContext sqlQuery = context.QueryContext.SetSqlWhereClause(where).SetMainFactory(factory);
                    if (inMemory)
                    {
                        sqlQuery.ResetPaging();
                    }
                    using (UbiSqlConnection cnx = cache.AllocDbConnection())
                    using (IDbCommand command = where.CreateCommand(cnx, SqlGetQueryString(sqlQuery)))
                    {
                        cnx.FillCollection(sqlQuery, command, result);
                    }
                }
            }

            if (!String.IsNullOrEmpty(query.WhereExpression))
            {
                result = result.SuchThat(query.Context, query.WhereTreeExpression);
            }
            result = result.SortedBy(query.OrderByExpression).DistinctOn(query.DistinctOnExpression);
            int totalCount = result.Count;
            // A dialect without paging reads the rows before the first one too.
            int start = Math.Min(inMemory || !dialect.AllowPaging ? Math.Max(query.StartResultPos, 0) : 0, result.Count);
            int count = query.MaxResultCount < 0 ? result.Count - start : Math.Min(query.MaxResultCount, result.Count - start);
            if (count < result.Count)
            {
                result = result.ExtractRange(start, count);
            }
            if (query.ComputePagingTotalCount)
            {
                result.PagingTotalCount = totalCount;
            }
            return result;
        }

        /// <summary>
        /// At most max objects (all for a negative max) of the index's class whose index
        /// properties have the values (Equal, the only position).
        /// </summary>
        public static UbiCollection QueryDatabase(UbiCache cache, bool useQueryCache, UbiIndex index, UbiBaseObject.PositionEnum position, object[] values, int max)
        {
            using (SbfContext context = SbfContext.FromMainManager(cache.MainManager))
            {
                return QueryDatabase(context.QueryContext.SetMainFactory(index.DeclaringClass).SetIndexToQuery(index).SetValuesForIndex(values)
                    .SetMaxResultCount(max).SetUseQueryCache(useQueryCache).SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database)
                    .SetUseDistributedCache(cache.UseDistributedCache));
            }
        }

        /// <summary>
        /// SELECT of the query's properties (all the columns by default) from the table of its
        /// class, with its SQL condition, its order (SQL order, else the index's, else the
        /// primary key's) and its paging.
        /// </summary>
        public static string SqlGetQueryString(SbfQueryContext query)
        {
            UbiCache cache = query.MainManager.Cache;
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            UbiBaseObject.Factory factory = query.MainFactory;

            List<string> columns = new List<string>();
            foreach (UbiProperty property in query.PropertiesToQuery ?? factory.ColumnProperties)
            {
                columns.Add(dialect.BracketName(property.ColumnName));
            }

            string orderBy = query.SqlOrderByClause;
            UbiIndex order = query.IndexToQuery ?? factory.PrimaryKey;
            if (String.IsNullOrEmpty(orderBy) && order != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (UbiProperty property in order.Properties)
                {
                    sb.Append(sb.Length == 0 ? "" : ", ").Append(dialect.BracketName(property.ColumnName)).Append(order.UseAscendingSortOrder ? "" : " DESC");
                }
                orderBy = sb.ToString();
            }

            return dialect.GetSqlQueryString(String.Join(", ", columns), dialect.GetSqlFromClause(query.UseDistributedCache, factory.SqlTableName(dialect, cache)),
                query.SqlWhereClause, orderBy, query.StartResultPos, query.MaxResultCount);
        }

        /// <summary>
        /// Adds the conditions the cache puts on the rows of a class. The cache's only row
        /// setting, its history validity time, is applied by the callers that read historized
        /// versions (GetSqlHistoryRangeString), so no condition is added here.
        /// </summary>
        public static void SqlCombineCacheConditions(UbiCache cache, UbiBaseObject.Factory factory, ref SbfSqlParametrizedStatement statement)
        {
        }

        /// <summary>
        /// Adds the join with the table a class's rows come from. Every class of the kernel keeps
        /// its rows in its own table, so no join is added.
        /// </summary>
        public static void SqlCombineOriginalTableJoin(UbiBaseObject.Factory factory, ref SbfSqlParametrizedStatement statement, bool prefixed)
        {
        }

        /// <summary>
        /// The condition keeping the historized versions valid at the cache's history validity
        /// time: HISTORY_MinTime &lt;= time &lt; HISTORY_MaxTime. The time is a parameter of the
        /// statement when one is given, a SQL literal otherwise.
        /// </summary>
        public static string GetSqlHistoryRangeString(UbiCache cache, SbfSqlParametrizedStatement statement)
        {
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            string time = statement == null
                ? UbiDomain.Timestamp.FormatSqlValue(dialect, cache.HistoryValidityTime)
                : statement.AddParameter(cache.HistoryValidityTime, UbiDomain.Timestamp);
            return dialect.BracketName("HISTORY_MinTime") + " <= " + time + " AND " + dialect.BracketName("HISTORY_MaxTime") + " > " + time;
        }
    }
}
