using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The settings of a query on a class: what to read (class, index and values, conditions,
    /// order, paging), where from (cache or database) and how. The setters return the context,
    /// so a query is written as one chain ending in Query().
    /// </summary>
    public class SbfQueryContext
    {
        public enum QueryTargetEnum
        {
            Auto,
            Cache,
            Database
        }

        public enum QueryModeEnum
        {
            Query,
            Delete
        }

        private SbfContext _context;

        internal SbfQueryContext(SbfContext context)
        {
            _context = context;
            QueryTarget = QueryTargetEnum.Auto;
            QueryMode = QueryModeEnum.Query;
            MaxResultCount = -1;
            UseInstanceCache = true;
            PatchCollection = true;
            RelationsAreAllowed = true;
        }

        /// <summary>
        /// A copy of these settings for another context.
        /// </summary>
        internal SbfQueryContext CopyFor(SbfContext context)
        {
            SbfQueryContext copy = (SbfQueryContext)MemberwiseClone();
            copy._context = context;
            return copy;
        }

        public SbfContext Context
        {
            get { return _context; }
        }

        public UbiBaseObject.Factory MainFactory { get; private set; }

        public UbiMainManager MainManager { get; private set; }

        public UbiIndex IndexToQuery { get; private set; }

        public object[] ValuesForIndex { get; private set; }

        /// <summary>
        /// Values of further index columns to filter on, for database queries only.
        /// </summary>
        public object[] FilterValuesForIndex { get; private set; }

        /// <summary>
        /// The object under which the index is evaluated in memory; the main manager by default.
        /// </summary>
        public UbiBaseObject RootInstance { get; private set; }

        public QueryTargetEnum QueryTarget { get; private set; }

        public QueryModeEnum QueryMode { get; private set; }

        /// <summary>
        /// A SQL condition with its parameters, for database queries only.
        /// </summary>
        public SbfSqlParametrizedStatement SqlWhereClauseWithParam { get; private set; }

        public string SqlWhereClause
        {
            get { return SqlWhereClauseWithParam == null ? null : SqlWhereClauseWithParam.Text; }
        }

        public string SqlOrderByClause { get; private set; }

        /// <summary>
        /// A condition on the properties of MainFactory, such as "Code='X' and Size &gt; 10".
        /// </summary>
        public string WhereExpression { get; private set; }

        /// <summary>
        /// The parsed WhereExpression; null when there is none.
        /// </summary>
        public UbiExpression WhereTreeExpression
        {
            get { return String.IsNullOrEmpty(WhereExpression) ? null : UbiConditionParser.Parse(MainFactory, WhereExpression); }
        }

        /// <summary>
        /// A sort expression on the properties of MainFactory, such as "Name,-Date".
        /// </summary>
        public string OrderByExpression { get; private set; }

        public string DistinctOnExpression { get; private set; }

        public int StartResultPos { get; private set; }

        /// <summary>
        /// -1 for no limit.
        /// </summary>
        public int MaxResultCount { get; private set; }

        public bool ComputePagingTotalCount { get; private set; }

        public bool UseQueryCache { get; private set; }

        /// <summary>
        /// Objects read outside the instance cache are read only.
        /// </summary>
        public bool UseInstanceCache { get; private set; }

        public bool UseDistributedCache { get; private set; }

        /// <summary>
        /// Whether objects read from the database are replaced by the cache's instances of the
        /// same rows.
        /// </summary>
        public bool PatchCollection { get; private set; }

        public bool FactoryPatcherDisabled { get; private set; }

        /// <summary>
        /// The properties to read; null for all the persistent ones.
        /// </summary>
        public UbiProperty[] PropertiesToQuery { get; private set; }

        public bool RelationsAreAllowed { get; private set; }

        public SbfQueryContext SetMainFactory(UbiBaseObject.Factory factory)
        {
            MainFactory = factory;
            return this;
        }

        public SbfQueryContext SetMainManager(UbiMainManager mainManager)
        {
            MainManager = mainManager;
            return this;
        }

        public SbfQueryContext SetIndexToQuery(UbiIndex index)
        {
            IndexToQuery = index;
            return this;
        }

        public SbfQueryContext SetValuesForIndex(params object[] values)
        {
            ValuesForIndex = values;
            return this;
        }

        public SbfQueryContext SetRootInstance(UbiBaseObject rootInstance)
        {
            RootInstance = rootInstance;
            return this;
        }

        public SbfQueryContext SetQueryTarget(QueryTargetEnum queryTarget)
        {
            QueryTarget = queryTarget;
            return this;
        }

        public SbfQueryContext SetSqlWhereClause(SbfSqlParametrizedStatement sqlWhereClause)
        {
            SqlWhereClauseWithParam = sqlWhereClause;
            return this;
        }

        public SbfQueryContext SetWhereExpression(string whereExpression)
        {
            WhereExpression = whereExpression;
            return this;
        }

        public SbfQueryContext SetOrderByExpression(string orderByExpression)
        {
            OrderByExpression = orderByExpression;
            return this;
        }

        public SbfQueryContext SetMaxResultCount(int maxResultCount)
        {
            MaxResultCount = maxResultCount;
            return this;
        }

        public SbfQueryContext SetUseQueryCache(bool useQueryCache)
        {
            UseQueryCache = useQueryCache;
            return this;
        }

        public SbfQueryContext SetUseInstanceCache(bool useInstanceCache)
        {
            UseInstanceCache = useInstanceCache;
            return this;
        }

        public SbfQueryContext SetUseDistributedCache(bool useDistributedCache)
        {
            UseDistributedCache = useDistributedCache;
            return this;
        }

        public SbfQueryContext SetPatchCollection(bool patchCollection)
        {
            PatchCollection = patchCollection;
            return this;
        }

        /// <summary>
        /// Clears the paging, so that the whole result is read.
        /// </summary>
        public void ResetPaging()
        {
            StartResultPos = 0;
            MaxResultCount = -1;
        }

        /// <summary>
        /// Runs the query in the cache of MainManager. With UseQueryCache, a query already run
        /// with the same settings returns the same collection until its class changes; queries
        /// with a parametrized SQL condition are not kept.
        /// </summary>
        public UbiCollection Query()
        {
            UbiCache cache = MainManager.Cache;
            if (!UseQueryCache || SqlWhereClauseWithParam != null || MainFactory == null)
            {
                return cache.Query(_context);
            }
            string key = String.Join("\u0001", MainFactory.Name, IndexToQuery == null ? "" : IndexToQuery.Name,
                ValuesForIndex == null ? "" : UbiIndexMap.MakeKey(ValuesForIndex), WhereExpression, OrderByExpression,
                DistinctOnExpression, StartResultPos, MaxResultCount, QueryTarget, UseInstanceCache);
            UbiCollection result = cache.QueryCache.Get(key);
            if (result != null)
            {
                UbiCache.IncrementCollectionCacheHitCount();
                return result;
            }
            result = cache.Query(_context);
            cache.QueryCache.Add(cache.GetClassMap(MainFactory), key, result);
            return result;
        }
    }
}
