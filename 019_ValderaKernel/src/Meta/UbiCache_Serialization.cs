/*
 * Builds the remote change summary: it walks the change tracker list, collects per-class changes
 * newer than a given tick, and returns them with the current tick, id and session. It also stores
 * and reads cache parameter values by parameter index.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        #region Serialization
        /// <summary>
        /// The walk stops at the head or at the first tracker whose Tick is not above startTick, so
        /// the list is expected newest first: with startTick 10 and trackers at 15, 12, 9, only 15
        /// and 12 are asked.
        /// </summary>
        public UbiRemotingChangeInfo GetChangeInfo(long startTick)
        {
            UbiCore.Assert(_trackerHead != null);

            List<UbiRemotingChangeInfo.ClassInfo> list = new List<UbiRemotingChangeInfo.ClassInfo>();

            using (new SbfLocker(MemorySyncRoot, this.ShouldSetDistributedLock))
            {
                for (UbiClassChangeTracker changeTracker = _trackerHead.Next;
                     changeTracker != _trackerHead && changeTracker.Tick > startTick;
                     changeTracker = changeTracker.Next)
                {
                    UbiRemotingChangeInfo.ClassInfo info = changeTracker.GetChangeInfo(startTick);
                    if (info != null)
                    {
                        list.Add(info);
                    }
                }
                UbiRemotingChangeInfo.ClassInfo[] classInfos = list.ToArray();
                
                // SessionId lets the receiver see that a full invalidation happened since its last
                // read.
                return new UbiRemotingChangeInfo(_lastCommitTick, classInfos, _id, SessionId);
            }
        }

        #endregion
        #region Cache parameters parameter support
        /// <summary>
        /// Indexed by the parameter's Index in the array sized from the world's cache parameter
        /// count.
        /// </summary>
        public object GetParameterValue(UbiCacheParameter parameter)
        {
            return _parameterValues[parameter.Index];
        }

        public void SetParameterValue(UbiCacheParameter parameter, object val)
        {
            _parameterValues[parameter.Index] = val;
        }
        #endregion
    }
}
