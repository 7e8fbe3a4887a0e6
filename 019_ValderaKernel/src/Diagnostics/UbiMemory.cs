using System;
using System.Collections.Generic;
using System.Diagnostics;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Memory figures of the process: managed memory (after a full collection, or as a hint
    /// without one) and the working set, with their peaks.
    /// </summary>
    public static class UbiMemory
    {
        private static long _peakUsedMemory;
        private static long _peakUsedMemoryHint;

        /// <summary>
        /// Managed memory in use, measured after a full collection.
        /// </summary>
        public static long UsedMemory
        {
            get
            {
                long used = GC.GetTotalMemory(true);
                _peakUsedMemory = Math.Max(_peakUsedMemory, used);
                return used;
            }
        }

        /// <summary>
        /// Managed memory in use, without forcing a collection.
        /// </summary>
        public static long UsedMemoryHint
        {
            get
            {
                long used = GC.GetTotalMemory(false);
                _peakUsedMemoryHint = Math.Max(_peakUsedMemoryHint, used);
                return used;
            }
        }

        public static long PeakUsedMemory
        {
            get { return Math.Max(_peakUsedMemory, UsedMemory); }
        }

        public static long PeakUsedMemoryHint
        {
            get { return Math.Max(_peakUsedMemoryHint, UsedMemoryHint); }
        }

        public static long WorkingSet
        {
            get { return Process.GetCurrentProcess().WorkingSet64; }
        }

        public static long PeakWorkingSet
        {
            get { return Process.GetCurrentProcess().PeakWorkingSet64; }
        }

        public static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// What the caches hold in memory: each valid cache, and in it each class map, with the
        /// number of its instances and their estimated size.
        /// </summary>
        public static GlobalInfo GetAllocationsInfos()
        {
            GlobalInfo global = new GlobalInfo();
            foreach (UbiCache cache in UbiCache.GetValidCaches())
            {
                CacheInfo cacheInfo = new CacheInfo(cache);
                foreach (UbiClassMap classMap in cache.GetClassMaps())
                {
                    ClassMapInfo mapInfo = new ClassMapInfo(classMap);
                    cacheInfo.Add(mapInfo);
                    if (mapInfo.NumberOfInstances > 0)
                    {
                        global.NumberOfTypes++;
                    }
                }
                global.Add(cacheInfo);
            }
            return global;
        }

        /// <summary>
        /// Logs the memory figures under the title.
        /// </summary>
        public static void DisplayMemoryReport(string title)
        {
            UbiLog.Debug(title + ": working set " + WorkingSet / 1024 + " KB (peak " + PeakWorkingSet / 1024
                + " KB), managed " + UsedMemory / 1024 + " KB (peak " + PeakUsedMemory / 1024 + " KB), "
                + UbiCache.GetTotalCachedObjectsCount() + " cached objects");
        }

        /// <summary>
        /// The instances a class map holds in memory; their size is estimated from the number of
        /// their values (an object header and one reference a value).
        /// </summary>
        public sealed class ClassMapInfo
        {
            internal ClassMapInfo(UbiClassMap classMap)
            {
                ClassMap = classMap;
                NumberOfInstances = classMap.CachedInstanceCount;
                TotalSize = NumberOfInstances * (24L + 8L * classMap.Factory.Properties.Length);
            }

            public UbiClassMap ClassMap { get; private set; }

            public int NumberOfInstances { get; private set; }

            public long TotalSize { get; private set; }
        }

        /// <summary>
        /// The instances a cache holds in memory, by class map.
        /// </summary>
        public sealed class CacheInfo
        {
            private readonly List<ClassMapInfo> _classMapsInfos = new List<ClassMapInfo>();

            internal CacheInfo(UbiCache cache)
            {
                Cache = cache;
            }

            public UbiCache Cache { get; private set; }

            public IEnumerable<ClassMapInfo> ClassMapsInfos
            {
                get { return _classMapsInfos; }
            }

            public int NumberOfInstances { get; private set; }

            public long TotalSize { get; private set; }

            internal void Add(ClassMapInfo info)
            {
                _classMapsInfos.Add(info);
                NumberOfInstances += info.NumberOfInstances;
                TotalSize += info.TotalSize;
            }
        }

        /// <summary>
        /// The instances all the caches hold in memory; NumberOfTypes counts the class maps
        /// holding some.
        /// </summary>
        public sealed class GlobalInfo
        {
            private readonly List<CacheInfo> _cachesInfos = new List<CacheInfo>();

            public IEnumerable<CacheInfo> CachesInfos
            {
                get { return _cachesInfos; }
            }

            public int NumberOfInstances { get; private set; }

            public int NumberOfTypes { get; internal set; }

            public long TotalSize { get; private set; }

            internal void Add(CacheInfo info)
            {
                _cachesInfos.Add(info);
                NumberOfInstances += info.NumberOfInstances;
                TotalSize += info.TotalSize;
            }
        }

        /// <summary>
        /// Collects, then gives the unused pages of the process back to the system.
        /// </summary>
        public static void TrimWorkingSet()
        {
            Collect();
            Process process = Process.GetCurrentProcess();
            try
            {
                process.MaxWorkingSet = process.MaxWorkingSet;
            }
            catch (Exception ex)
            {
                Valdera.Kernel.Core.UbiLog.Warning("Memory", "Could not trim the working set: " + ex.Message);
            }
        }
    }
}
