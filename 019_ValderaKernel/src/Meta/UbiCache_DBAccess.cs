using System;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        #region QUERY

        public UbiCollection QueryInstances(SbfQueryContext query)
		{
			return query.Query();
		}

		/// <summary>
		/// Query all instances of factories
		/// with specified name from database.
		/// </summary>
		public UbiCollection QueryInstances(string factoryName)
		{
			return QueryInstances(World.FindFactory(factoryName));
		}

		/// <summary>
		/// Query instances of factories
		/// with specified name from database
		/// according to the specified selection
		/// expression. At most the specified number of
		/// instances are returned.
		/// </summary>
		 public UbiCollection QueryInstances(string factoryName, string suchThat, int max)
        {
            return QueryInstances(World.FindFactory(factoryName), suchThat, max);
        }

		/// <summary>
		/// Query all instances of factories
		/// with specified name from database
		/// according to the specified selection
		/// expression.
		/// </summary>
		public UbiCollection QueryInstances(string factoryName, string suchThat)
		{
			return QueryInstances(World.FindFactory(factoryName), suchThat);
		}

		/// <summary>
		/// Query all instances of factory over database, ignoring
		/// interfaces. If there is not any transactable for that factory in the cache,
		/// then the expensive database querying operation will be
		/// invoked.
		/// </summary>
		public UbiCollection QueryInstances(UbiBaseObject.Factory factory)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				return context.QueryContext.SetMainFactory(factory).Query();
			}
		}

		/// <summary>
		/// Query instances of factory over database, ignoring
		/// interfaces, according to the specified selection
		/// expression. Paging is done.
		/// </summary>
		public UbiCollection QueryInstances(UbiBaseObject.Factory factory, string suchThat, string orderBy, int max)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				SbfQueryContext queryContext = context.QueryContext.SetMainFactory(factory).SetUseQueryCache(true).SetUseInstanceCache(true).SetWhereExpression(suchThat).SetOrderByExpression(orderBy).SetMaxResultCount(max);
				return queryContext.Query();
			}
		}

		/// <summary>
		/// Query at most the specified number of instances of factory
		/// over database, ignoring interfaces, according to the specified selection
		/// expression.
		/// </summary>
		public UbiCollection QueryInstances(UbiBaseObject.Factory factory, string suchThat, int max)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				SbfQueryContext queryContext = context.QueryContext.SetMainFactory(factory).SetUseQueryCache(true).SetUseInstanceCache(true).SetWhereExpression(suchThat).SetMaxResultCount(max);
				return queryContext.Query();
			}
		}

		internal UbiCollection QueryInstances(UbiBaseObject.Factory factory, string suchThat, int max, UbiIndex index)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				SbfQueryContext queryContext = context.QueryContext.SetMainFactory(factory).SetUseQueryCache(true).SetUseInstanceCache(true).SetWhereExpression(suchThat).SetIndexToQuery(index).SetMaxResultCount(max);
				return queryContext.Query();
			}
		}

		/// <summary>
		/// Query instances of factory
		/// over database, ignoring
		/// interfaces, according to the specified selection
		/// expression. Deprecated !!!
		/// </summary>
		public UbiCollection QueryInstances(UbiBaseObject.Factory factory, string suchThat)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				SbfQueryContext queryContext = context.QueryContext.SetMainFactory(factory).SetUseQueryCache(true).SetUseInstanceCache(true).SetWhereExpression(suchThat);
				return queryContext.Query();
			}
		}

		public UbiCollection QueryIndex(
			UbiIndex index,
			object[] vals,
			bool unique)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
				return QueryIndex(context.QueryContext.SetIndexToQuery(index).SetValuesForIndex(vals).Context, unique);
			}
		}

		internal UbiCollection QueryIndex(SbfContext context, bool unique)
		{
			context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
			return QueryIndexImplemention(context, unique);
		}

		private UbiCollection QueryIndexImplemention(SbfContext context, bool unique)
		{
			return QueryIndexImplemention(context, unique, false);
		}
		/// <summary>
		/// With the memory cache disabled, every index query becomes a SQL query. A unique query is
		/// limited to one row.
		/// </summary>
		private UbiCollection QueryIndexImplemention(SbfContext context, bool unique, bool bypassHistoryManagement)
		{
			if (this.DisableMemoryCache)
			{
				context.QueryContext.SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database);
				using (SbfContext scontext = SbfContext.FromSourceContext(context))
				{
					SbfQueryContext queryCtx = scontext.QueryContext.SetMainFactory(scontext.QueryContext.IndexToQuery.DeclaringClass).SetPatchCollection(false);
					if (unique)
					{
						queryCtx.SetMaxResultCount(1);
					}
					return SbfSqlBuilder.QueryDatabase(queryCtx);
				}
			}

			// Fast path: a unique index that can be answered from the class map returns a
			// one-element collection without going through the index map. A miss falls through to
			// the index map.
			if (unique && context.QueryContext.IndexToQuery.CanQueryClassMap)
			{
				UbiBaseObject me = context.QueryContext.IndexToQuery.QueryClassMap(this, context.QueryContext.ValuesForIndex);
				if (me != null)
				{
					UbiCollection returnValue = me.GetFactory().NewCollection();
					returnValue.Add(me);
					returnValue.SetIndexInfo(context.QueryContext.IndexToQuery,
						context.QueryContext.IndexToQuery.Expressions,
						context.QueryContext.IndexToQuery.UseAscendingSortOrder ? 0 : -1,
						context.QueryContext.ValuesForIndex);

					return returnValue;
				}
			}

			UbiIndexMap indexMap = GetIndexMap(context.QueryContext.IndexToQuery);
			return indexMap.BizlogLookupObjects(context, bypassHistoryManagement);
		}

		internal UbiBaseObject BizlogQueryUniqueObject(UbiIndex index, object[] vals, bool disablePredictiveFeature)
		{
			if (this.DisableMemoryCache)
			{
				UbiCollection col = SbfSqlBuilder.QueryDatabase(this, false, index, UbiBaseObject.PositionEnum.Equal, vals, 1);
				if (col.Count == 0)
					return null;
				return (UbiBaseObject)col[0];
			}
			UbiIndexMap indexMap = GetIndexMap(index);
			return indexMap.BizlogLookupObject(UbiBaseObject.PositionEnum.Equal, vals, disablePredictiveFeature);
		}

		/// <summary>
		/// Empty caches list ...
		/// </summary>
		/// <param name="suchThat"></param>
		/// <param name="sortedBy"></param>
		/// <param name="distinctOn"></param>
		/// <param name="interactive"> </param>
		/// <returns></returns>
		public UbiCollection QueryInterface(string interfaceName, string suchThat, string sortedBy, string distinctOn, bool interactive)
		{
			using (SbfContext context = SbfContext.FromMainManager(this.MainManager))
			{
				UbiBaseObject.Factory factory = (UbiBaseObject.Factory)World.FindDomainByRemoteName(interfaceName);
				// -1 means no limit. Distinct and sort are applied in memory after the query.
				SbfQueryContext queryCtx = context.QueryContext.SetMainFactory(factory).SetMaxResultCount(-1).SetWhereExpression(suchThat);
				UbiCollection col = queryCtx.Query();
				return (UbiCollection)col
					.DistinctOn(distinctOn)
					.SortedBy(sortedBy);
			}
		}

		/// <summary>
		/// Returns matched elements (MetaZone version)
		/// </summary>
		/// <param name="originalContext"></param>
		/// <returns></returns>
		internal UbiCollection Query(SbfContext originalContext)
		{
			using (SbfContext context = SbfContext.FromSourceContext(originalContext))
			{
				SbfQueryContext queryContext = context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
				SbfQueryContext.QueryTargetEnum queryTarget = queryContext.QueryTarget;
				if (queryContext.QueryMode == SbfQueryContext.QueryModeEnum.Query)
				{
					// Forcing query target according to cache state
					if (this.DisableMemoryCache)
					{
						queryTarget = SbfQueryContext.QueryTargetEnum.Database;
					}
					else if (queryTarget == SbfQueryContext.QueryTargetEnum.Cache)
					{
						// Explicit cache target is kept
					}
					else if (queryTarget == SbfQueryContext.QueryTargetEnum.Auto)
					{
						// si j'ai un dirver [pas de pb], je le prend en cache, si je trouve pas c'est une erreur [pas de pb]
						if (this.HasFactoryPatcher(queryContext.MainFactory))
						{
							// A class map with a factory patcher is served from the cache, unless
							// the patcher is disabled for this query.
							if (queryContext.FactoryPatcherDisabled)
							{
								queryTarget = SbfQueryContext.QueryTargetEnum.Database;
							}
							else
							{
								queryTarget = SbfQueryContext.QueryTargetEnum.Cache;
							}
						}
						else if (this.GetClassMap(queryContext.MainFactory).RowCount >
									SbfCacheConfigContainer.MaxRecordForDirectRequest)
						{
							queryTarget = SbfQueryContext.QueryTargetEnum.Database;
						}
						else
						{
							queryTarget = SbfQueryContext.QueryTargetEnum.Cache;
						}
					}
					else if (queryTarget == SbfQueryContext.QueryTargetEnum.Database &&
					        this.HasFactoryPatcher(queryContext.MainFactory) &&
					        queryContext.FactoryPatcherDisabled == false)
					{
						queryTarget = SbfQueryContext.QueryTargetEnum.Cache;
					}
				}
				else if (queryContext.QueryMode == SbfQueryContext.QueryModeEnum.Delete)
				{
					// Use fast delete queries
					using (UbiSqlConnection dbCnx = this.AllocDbConnection())
					{
						// Bug slot => autocommit = false
						dbCnx.AutoCommit = true;
						string fromClause = String.Empty;

						if (dbCnx.ConnectionInfo.SchemaName == null)
						{
							// The table name is bracketed by hand here, not through the dialect,
							// and the table prefix is applied as in the other queries.
							fromClause = String.Format("[{0}]", GetTableName(queryContext.MainFactory, dbCnx.Dialect.HasExtraColumns()));
						}
						else
						{
							fromClause = String.Format("{0}.[{1}]", dbCnx.ConnectionInfo.Dialect.BracketName(dbCnx.ConnectionInfo.SchemaName), GetTableName(queryContext.MainFactory, dbCnx.Dialect.HasExtraColumns()));
						}

						if (!String.IsNullOrEmpty(queryContext.SqlWhereClause))
						{
							string sqlCommand = String.Format("delete from {0} where {1}", fromClause, queryContext.SqlWhereClause);
							using (IDbCommand cmd = queryContext.SqlWhereClauseWithParam.CreateCommand(dbCnx, sqlCommand))
							{
								dbCnx.ExecuteNonQuery(cmd);
							}
						}
						else
						{
							dbCnx.ExecuteNonQuery(String.Format("delete from {0}", fromClause));
						}
					}
					return null;
				}

				// SQL-only options are rejected for cache targets, because they cannot be
				// evaluated in memory.
				if (queryTarget == SbfQueryContext.QueryTargetEnum.Cache)
				{
					if (!String.IsNullOrEmpty(queryContext.SqlWhereClause))
					{
						throw new UbiException("Invalid query : SqlWhereClause is used only in explicit Database Target");
					}
					if (!String.IsNullOrEmpty(queryContext.SqlOrderByClause))
					{
						throw new UbiException("Invalid query : SqlOrderByClause is used only in explicit Database Target");
					}
					if (!queryContext.UseInstanceCache && !this.DisableMemoryCache)
					{
						throw new UbiException("Invalid query : instance cache must be enabled for cache-based queries");
					}
					if (queryContext.FilterValuesForIndex != null && queryContext.FilterValuesForIndex.Length != 0)
					{
						throw new UbiException("Invalid query : FilterValuesForIndex is used only in explicit Database Target");
					}
				}

				if (queryTarget == SbfQueryContext.QueryTargetEnum.Database)
				{
					try
					{
						return SbfSqlBuilder.QueryDatabase(queryContext);
					}
					catch (Exception ex)
					{
						// Only an explicit Database request propagates the SQL error. An
						// automatically chosen Database target falls back to the in-memory path
						// below. The rethrow with "throw ex" resets the stack trace.
						if (queryContext.QueryTarget == SbfQueryContext.QueryTargetEnum.Database)
						{
							throw ex;
						}
						UbiLog.Debug(new UbiException(ex, "UbiCache: QueryDatabase throw an Exception. Execute the Query in Cache mode"));
					}
				}

				// Queries dedicated to cache tree
				// Wrong IndexToQuery is replaced by Master/PrimaryKey
				if (queryContext.IndexToQuery == null)
				{
					queryContext.SetIndexToQuery(queryContext.MainFactory.PrimaryKey);
				}
				// Wrong ValuesForIndex is replaced by empty array
				if (queryContext.ValuesForIndex == null)
				{
					queryContext.SetValuesForIndex(new object[0]);
				}
				// Wrong RootInstance is replaced by MainManager
				if (queryContext.RootInstance == null)
				{
					queryContext.SetRootInstance(queryContext.MainManager);
				}

                // The in-memory evaluation needs a unique index, so a non-unique one is extended.
                if (!queryContext.IndexToQuery.IsUnique)
                {
                    queryContext.SetIndexToQuery(queryContext.IndexToQuery.MakeUnique());
                }

				// paging
				int startResultPos = queryContext.StartResultPos;
				int maxResultCount = queryContext.MaxResultCount;
				// Paging is captured and cleared, so the full set is evaluated and then sliced
				// here, which mimics SQL paging.
				queryContext.ResetPaging();

				UbiCollection resultCollection = queryContext.IndexToQuery.EvalCollection(queryContext.Context);

				// Query drivers
                if (!String.IsNullOrEmpty(queryContext.WhereExpression))
                {
                    resultCollection = resultCollection.SuchThat(originalContext, queryContext.WhereTreeExpression);
                }

                // check that the sort order contains all declared keys
                if (!String.IsNullOrEmpty(queryContext.OrderByExpression))
                {
					// Primary key properties missing from the sort expressions are appended, so
					// the order is total and paging is stable.
					UbiArrayList sortedExpressions = new UbiArrayList();
                    int sortOrder = queryContext.MainFactory.ParseSortExpressions(queryContext.OrderByExpression, sortedExpressions);
					UbiIndex pk = queryContext.MainFactory.PrimaryKey;
					List<string> pkPropertyNames = new List<string>();
					foreach (UbiProperty prop in pk.Properties)
					{
						pkPropertyNames.Add(prop.Name);
					}
					// initialize my "keys" array
					for (int i = 0; i < sortedExpressions.Count; i++)
					{
						UbiExpression expression = (UbiExpression)sortedExpressions[i];
						UbiPropertyExpression propExpression = expression as UbiPropertyExpression;
						if (propExpression != null)
						{
							UbiProperty property = propExpression.Property;
							pkPropertyNames.Remove(property.Name);
						}
					}
					// add all missing properties
					foreach (UbiProperty prop in pk.Properties)
					{
						if (pkPropertyNames.Contains(prop.Name))
						{
							sortedExpressions.Add(new UbiPropertyExpression(prop, null));
						}
					}

                    UbiExpression[] expressions = new UbiExpression[sortedExpressions.Count];
                    sortedExpressions.CopyTo(expressions);

                    resultCollection = resultCollection.Sorted(expressions, sortOrder);
                }

				if (!String.IsNullOrEmpty(queryContext.DistinctOnExpression))
                {
                    resultCollection = resultCollection.DistinctOn(queryContext.DistinctOnExpression);
                }

				// Fake sql effect
				int firstPos = startResultPos < 0 ? 0 : startResultPos;
				// Clamps the page to what remains. For example, with 25 results, start 20 and max
				// 10, max becomes 5. If the start lies beyond the end, the page is empty.
				if (maxResultCount != -1 && (resultCollection.Count < firstPos + maxResultCount))
				{
					// Overflow
					maxResultCount = Math.Max(0, resultCollection.Count - firstPos);
					firstPos = Math.Min(firstPos, resultCollection.Count);
				}

				if (maxResultCount >= 0)
				{
					if (resultCollection.Count >= firstPos + maxResultCount)
					{
						int totalRecordCount = resultCollection.Count;
						resultCollection = resultCollection.ExtractRange(firstPos, maxResultCount);
						// Fake SQL_CALC_FOUND_ROWS
						if (originalContext.QueryContext.ComputePagingTotalCount)
						{
							resultCollection.PagingTotalCount = totalRecordCount;
						}
					}
				}
				else
				{
					// With no limit, only a positive start inside the collection slices. Otherwise
					// the whole collection is returned.
					if (startResultPos > 0 && startResultPos < resultCollection.Count)
					{
						int totalRecordCount = resultCollection.Count;
						resultCollection = resultCollection.ExtractRange(startResultPos, resultCollection.Count - startResultPos);
						// Fake SQL_CALC_FOUND_ROWS
						if (originalContext.QueryContext.ComputePagingTotalCount)
						{
							resultCollection.PagingTotalCount = totalRecordCount;
						}
					}
				}

				return resultCollection;
			}
		}

        #endregion


        #region Tracking management

        private readonly UbiLock _invalidationSyncRoot = new UbiLock();

        #endregion


        #region AppFabric
        #region Cache Version and LastCommitTick management
     	#endregion
        #endregion

        #region Log

        /// <summary>
        /// Get TableName including Cache Prefix
        /// </summary>
        public string GetTableName(UbiBaseObject.Factory factory, bool prefixed)
        {
            return factory.GetTableName(ConnectionInfo, prefixed);
        }

        public string TablePrefix
        {
            get
            {
                return _connectionInfo.TablePrefix;
            }
        }

        public string GetIndexName(UbiIndex index, bool prefixed)
        {
            string baseName = null;
            if (index.IsSecondaryKey && index.DeclaringClass != null)

            {
                // Secondary keys are named after the table, so a class with several secondary keys
                // would produce the same base name for each.
                baseName = "SK_" + index.DeclaringClass.TableName;
            }

            if (String.IsNullOrEmpty(baseName))
            {
                baseName = index.Name;
            }

            return GetIndexName(baseName, prefixed);
        }

        public string GetIndexName(string indexBaseName, bool prefixed)
        {
            if (!prefixed)
                return indexBaseName;

            // The prefix is a plain concatenation. For example, prefix "A_" and "PK_T" give
            // "A_PK_T".
            return TablePrefix + indexBaseName;
        }
        #endregion
    }
}
