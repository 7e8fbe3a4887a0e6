/*
 * Resets per-class-map statistics and registers monitoring items for the world's factories and
 * indices when extended request monitoring is on. It also reads the server and cache heartbeat
 * times from the distributed cache driver.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Sql.MonitorService;

namespace Valdera.Kernel.Meta
{
    public partial class UbiCache
    {
        /// <summary>
        /// A lock object of its own, separate from the memory lock.
        /// </summary>
        public UbiLock StatsSyncRoot { get; } = new UbiLock();

        internal void ResetStats()
        {
            foreach (UbiClassMap classMap in _classMaps.Values)
            {
                classMap.ResetStats();
            }
        }
        /// <summary>
        /// Only for factories that are neither managers nor system factories: the factory and each
        /// of its indices are registered with the monitor service.
        /// </summary>
        private void RegisterStatsItem(UbiBaseWorld world)
        {
            if (!SbfCacheConfigContainer.MonitorCacheRequestsExtended)
                return;
            
            foreach (UbiDomain domain in world.Domains)
            {
                if (domain is UbiBaseObject.Factory)
                {
                    UbiBaseObject.Factory factory = (UbiBaseObject.Factory)domain;
                    if (factory.IsManager == false && factory.IsSystem == false)
                    {
                        SbfCacheMonitorService.Instance.RegisterFactory(factory);
                        foreach (UbiIndex index in factory.Indices)
                        {
                            SbfCacheMonitorService.Instance.RegisterIndex(index);
                        }
                    }
                }
            }
        }


        #region AppFabric
        /// <summary>
        /// Both heartbeat times are UTC values from the driver; null is passed through as returned.
        /// </summary>
        public System.DateTime? GetLastServerHeartBeat()
        {
            return SbfAppFabricHelper.Driver.GetServerLastHeartbeatUTCDateTime();
        }
        
        public System.DateTime? GetLastCacheHeartBeat()
        {
            return SbfAppFabricHelper.Driver.GetCacheLastHeartbeatUTCDateTime(this);
        }
        #endregion
    }
}
