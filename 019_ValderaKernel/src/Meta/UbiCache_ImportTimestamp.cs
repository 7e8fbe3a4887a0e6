/*
 * Tracks transaction stamps still in use, in two parallel lists of stamp and caller name, both
 * guarded by _transactionStamps.SyncRoot. ImportTimestamp gives one second before the oldest open
 * stamp, or before the current reference time when none is open, and a full invalidation clears
 * both lists.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        /// <summary>
        /// Server side only; with an oldest open stamp of 10:00:05 the result is 10:00:04, and a
        /// collision warning names whoever holds that stamp.
        /// </summary>
        public UbiTimestamp ImportTimestamp
        {
            get
            {
                UbiCore.Assert(UbiCore.IsServerSide);
                lock (_transactionStamps.SyncRoot)
                {
                    int count = _transactionStamps.Count;
                    // Stamps are appended in allocation order, so index 0 is the oldest one still
                    // open.
                    UbiTimestamp stamp = count == 0 ? ReferenceTimestamp : (UbiTimestamp)_transactionStamps[0];

                    if (count != 0)
                    {
                        lock (_transactionStampsDebug.SyncRoot)
                        {
                            string fromDebug = (string)_transactionStampsDebug[0];
                            UbiLog.Warning("TSTAMP_COLLIDE", "timestamp collision: count=" + count + " oldest=" + stamp + " from=" + fromDebug);
                        }
                    }

                    return stamp.MinusMillis(1000);
                }
            }
        }

        /// <summary>
        /// Parallel lists: the name at each index belongs to the stamp at the same index.
        /// </summary>
        private readonly UbiArrayList _transactionStamps = new UbiArrayList();
        private readonly UbiArrayList _transactionStampsDebug = new UbiArrayList();

        public UbiTimestamp AllocTransactionStamp(string fullName)
        {
            lock (_transactionStamps.SyncRoot)
            {
                // A new ReferenceTimestamp per call, truncated to seconds, so calls in the same
                // second give equal stamps.
                UbiTimestamp stamp = ReferenceTimestamp;
                _transactionStamps.Add(stamp);
                _transactionStampsDebug.Add(fullName);

                return stamp;
            }
        }

        public void ReleaseTransactionStamp(UbiTimestamp stamp)
        {
            lock (_transactionStamps.SyncRoot)
            {
                // Removes the first stamp equal to the one given, and the name at the same index.
                int index = _transactionStamps.IndexOf(stamp);
                _transactionStamps.RemoveAt(index);
                _transactionStampsDebug.RemoveAt(index);
            }
        }

        /// <summary>
        /// Called from a full invalidation, dropping every open stamp.
        /// </summary>
        private void ClearTransactionStamps()
        {
            lock (_transactionStamps.SyncRoot)
            {
                lock (_transactionStampsDebug.SyncRoot)
                {
                    _transactionStamps.Clear();
                    _transactionStampsDebug.Clear();
                }
            }
        }
    }
}
