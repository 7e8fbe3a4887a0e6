using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the managers: objects that own the instances of some classes for a main manager,
    /// and that the cache tells when it has been set up. The generated managers find, create and
    /// delete their instances through the members below.
    /// </summary>
    public abstract class UbiManagerObject : UbiBaseObject, UbiManager
    {
        /// <summary>
        /// Factory of a manager class; managers have no table.
        /// </summary>
        public abstract new class Factory : UbiBaseObject.Factory
        {
            protected Factory(UbiBaseWorld world, Type type, string name)
                : base(world, type, name)
            {
                SetIsManager();
            }
        }

        private readonly List<IProcess> _processes = new List<IProcess>();

        /// <summary>
        /// The factory may be any class's: generated managers are built from their model.
        /// </summary>
        protected UbiManagerObject(UbiBaseObject.Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        /// <summary>
        /// The world of the manager's class.
        /// </summary>
        public UbiBaseWorld World
        {
            get { return GetFactory().WorldObject; }
        }

        /// <summary>
        /// Called before the cache says it is initialized; nothing to do by default.
        /// </summary>
        public virtual void BeforeCacheInitialized()
        {
        }

        /// <summary>
        /// Called once the cache is initialized: tells the registered processes.
        /// </summary>
        public virtual void CacheInitialized()
        {
            foreach (IProcess process in _processes)
            {
                process.CacheInitialized();
            }
        }

        /// <summary>
        /// Registers a process of the manager, told when the cache is initialized.
        /// </summary>
        protected void RegisterProcess(IProcess process)
        {
            _processes.Add(process);
        }

        #region Instances

        protected UbiCollection GetAllInstances(UbiProperty collectionProperty)
        {
            return GetAllInstances(null, collectionProperty, null, null, null);
        }

        protected UbiCollection GetAllInstances(SbfQueryContext queryContext, UbiProperty collectionProperty)
        {
            return GetAllInstances(queryContext, collectionProperty, null, null, null);
        }

        protected UbiCollection GetAllInstances(UbiProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
        {
            return GetAllInstances(null, collectionProperty, suchThat, distinctOn, sortedBy);
        }

        /// <summary>
        /// The objects of the class a collection property of the manager reads, for which the
        /// condition suchThat holds (all when empty), the first of each distinct value of the
        /// distinctOn properties, sorted by sortedBy ("Name,-Date"); in the proxy layer, those
        /// the agent finds.
        /// </summary>
        protected UbiCollection GetAllInstances(SbfQueryContext queryContext, UbiProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
        {
            UbiBaseObject.Factory factory = ((UbiIndexExpression)collectionProperty.Expression.SubExpression).Index.DeclaringClass;
            if (Layer == LayerEnum.Proxy)
            {
                // The proxy layer asks the agent its relay reaches.
                return ProxyContext.Relay.QueryInstances(factory, suchThat, distinctOn, sortedBy);
            }
            return QueryInstances(MainManager, queryContext, factory, suchThat, distinctOn, sortedBy);
        }

        /// <summary>
        /// The objects of the class in the main manager's cache, as GetAllInstances reads them in
        /// the data layer (and a remote agent for the proxy layer).
        /// </summary>
        internal static UbiCollection QueryInstances(UbiMainManager mainManager, SbfQueryContext queryContext, UbiBaseObject.Factory factory, string suchThat, string distinctOn, string sortedBy)
        {
            using (SbfContext context = SbfContext.FromMainManager(mainManager))
            {
                SbfQueryContext query = (queryContext ?? context.QueryContext).SetMainManager(mainManager).SetMainFactory(factory).SetUseQueryCache(true)
                    .SetWhereExpression(String.IsNullOrEmpty(suchThat) ? null : suchThat)
                    .SetOrderByExpression(String.IsNullOrEmpty(sortedBy) ? null : sortedBy);
                return query.Query().DistinctOn(distinctOn);
            }
        }

        /// <summary>
        /// The object whose values of the unique index are values, or null; in the proxy layer,
        /// the one the agent finds.
        /// </summary>
        protected UbiBaseObject GetInstanceFromIndex(UbiIndex index, params object[] values)
        {
            if (Layer == LayerEnum.Proxy)
            {
                UbiCollection found = GetInstancesFromIndex(index, values);
                return found.Count > 0 ? (UbiBaseObject)found[0] : null;
            }
            return MainManager.Cache.BizlogLookupObject(index, PositionEnum.Equal, values);
        }

        /// <summary>
        /// The objects whose first values of the index are values; in the proxy layer, those the
        /// agent finds.
        /// </summary>
        protected UbiCollection GetInstancesFromIndex(UbiIndex index, params object[] values)
        {
            if (Layer == LayerEnum.Proxy)
            {
                return ProxyContext.Relay.LookupInstances(index, values);
            }
            return MainManager.Cache.BizlogLookupObjects(index, PositionEnum.Equal, values, -1);
        }

        /// <summary>
        /// The objects the query finds with its index and values.
        /// </summary>
        protected UbiCollection GetInstancesFromIndex(SbfQueryContext queryContext)
        {
            return queryContext.SetMainManager(MainManager).SetMainFactory(queryContext.IndexToQuery.DeclaringClass).Query();
        }

        /// <summary>
        /// The object a key path names, "Class.Index(value1,value2...)": the object of the class
        /// of the world whose values of the unique index are the values, read by the domains of
        /// the index's properties; null when there is none.
        /// </summary>
        protected UbiBaseObject GetValue(string path)
        {
            int dot = path.IndexOf('.');
            int open = path.IndexOf('(');
            int close = path.LastIndexOf(')');
            UbiBaseObject.Factory factory = dot > 0 && open > dot && close > open ? World.FindFactory(path.Substring(0, dot).Trim()) : null;
            UbiIndex index = factory == null ? null : factory.GetIndexByName(path.Substring(dot + 1, open - dot - 1).Trim());
            string[] texts = path.Substring(open + 1, Math.Max(close - open - 1, 0)).Split(',');
            if (index == null || texts.Length != index.Properties.Length)
            {
                throw new UbiException("Invalid key path " + path);
            }
            object[] values = new object[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                values[i] = index.Properties[i].Domain.ConvertValue(texts[i].Trim());
            }
            return GetInstanceFromIndex(index, values);
        }

        protected UbiBaseObject GetInstanceFromPK(UbiBaseObject.Factory factory, params object[] values)
        {
            return GetInstanceFromIndex(factory.PrimaryKey, values);
        }

        /// <summary>
        /// A new object of the class, with its default values; the transaction scope open on the
        /// thread inserts it when it commits.
        /// </summary>
        protected UbiBaseObject CreateInstance(UbiBaseObject.Factory factory)
        {
            UbiBaseObject obj = factory.NewInstance(MainManager);
            obj.BizlogContext.IsNew = true;
            obj.FillDefaultValues();
            UbiTransactionScope scope = UbiTransactionScope.Current;
            if (scope != null)
            {
                scope.Builder.Insert(obj);
            }
            return obj;
        }

        /// <summary>
        /// Deletes the object, and those that belong to it, at once; false, with the errors in
        /// the container, when it could not be deleted.
        /// </summary>
        protected bool Delete(UbiBaseObject obj, UbiErrorContainer errorContainer)
        {
            using (UbiTransactionScope scope = new UbiTransactionScope(MainManager))
            {
                obj.Delete();
                scope.Commit(errorContainer, false);
            }
            return errorContainer.IsAccepted();
        }

        #endregion
    }
}
