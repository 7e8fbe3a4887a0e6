/*
 * Checks SbfLocker's per-id user locks across threads. A holder blocks other threads on the same
 * id, and nested holds on one thread keep the lock until the last release. Holding an id's sync
 * root blocks that id's user lock but not the lock of another id. Once nobody holds an id, its
 * entry leaves the private table that IsKnown reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Valdera.Kernel.Core;
using Xunit;

namespace Backend.Tests
{
    /// <summary>User locks shared by id across threads (019 SbfLocker).</summary>
    public class SbfLockerTests
    {
        /// <summary>
        /// Runs a second thread that takes the user lock of the id; the returned event is set once
        /// it holds it, and the thread releases it at once.
        /// </summary>
        private static ManualResetEventSlim TakeOnOtherThread(string id, out Thread thread)
        {
            // Set by the other thread only once it is inside the user lock, so the caller can wait
            // on it to see whether that thread got through.
            ManualResetEventSlim acquired = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                using (SbfLocker.CreateUserLock(id))
                {
                    acquired.Set();
                }
            });
            // A background thread still blocked when a test fails does not keep the test process
            // alive.
            thread.IsBackground = true;
            thread.Start();
            return acquired;
        }

        private static bool IsKnown(string id)
        {
            // Reads the private static field by reflection; if the field is renamed in SbfLocker,
            // GetField returns null and this line throws.
            var locks = (Dictionary<string, UbiLock>)typeof(SbfLocker).GetField("_localUserLocksById", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (locks)
            {
                return locks.ContainsKey(id);
            }
        }

        [Fact]
        public void SecondThreadWaitsUntilTheFirstReleasesTheUserLock()
        {
            string id = Guid.NewGuid().ToString();
            Thread other;
            ManualResetEventSlim acquired;
            using (SbfLocker.CreateUserLock(id))
            {
                acquired = TakeOnOtherThread(id, out other);
                // The 300 ms wait must time out, which shows the other thread is blocked while
                // this thread holds the lock.
                Assert.False(acquired.Wait(300));
            }
            Assert.True(acquired.Wait(5000));
            Assert.True(other.Join(5000));
        }

        [Fact]
        public void NestedHoldsKeepTheLockUntilTheLastReleaseThenItIsDropped()
        {
            string id = Guid.NewGuid().ToString();
            Thread other;
            ManualResetEventSlim acquired;
            using (SbfLocker.CreateUserLock(id))
            {
                using (SbfLocker.CreateUserLock(id))
                {
                    acquired = TakeOnOtherThread(id, out other);
                }
                // Releasing the inner hold alone does not free the lock: the other thread still
                // waits and the id's entry is still present.
                Assert.False(acquired.Wait(300));
                Assert.True(IsKnown(id));
            }
            Assert.True(acquired.Wait(5000));
            Assert.True(other.Join(5000));
            // After the outer release and the other thread's own release, nobody holds the id and
            // its entry is removed.
            Assert.False(IsKnown(id));
        }

        [Fact]
        public void SyncRootOfTheIdGuardsItsUserLockButNotOtherIds()
        {
            string id = Guid.NewGuid().ToString();
            Thread sameId, otherId;
            ManualResetEventSlim sameAcquired, otherAcquired;
            // Holding the id's sync root is enough to block another thread's CreateUserLock for
            // that id.
            lock (SbfLocker.GetSyncRoot(id))
            {
                sameAcquired = TakeOnOtherThread(id, out sameId);
                otherAcquired = TakeOnOtherThread(id + "-other", out otherId);
                // The other id's thread must get through first; only after that is the same-id
                // thread shown to be blocked.
                Assert.True(otherAcquired.Wait(5000));
                Assert.False(sameAcquired.Wait(300));
            }
            Assert.True(sameAcquired.Wait(5000));
            Assert.True(sameId.Join(5000) && otherId.Join(5000));
        }

        [Fact]
        public void ThreadsContendingForOneIdNeverHoldItTogether()
        {
            string id = Guid.NewGuid().ToString();
            // Each thread counts itself into holders while inside the lock; any increment that
            // finds another holder counts an overlap. Four threads doing 20000 iterations each
            // make 80000 acquisitions.
            int holders = 0, overlaps = 0;
            Thread[] threads = new Thread[4];
            for (int t = 0; t < threads.Length; t++)
            {
                threads[t] = new Thread(() =>
                {
                    for (int i = 0; i < 20000; i++)
                    {
                        using (SbfLocker.CreateUserLock(id))
                        {
                            if (Interlocked.Increment(ref holders) > 1) Interlocked.Increment(ref overlaps);
                            Interlocked.Decrement(ref holders);
                        }
                    }
                });
                threads[t].Start();
            }
            foreach (Thread thread in threads) Assert.True(thread.Join(60000));
            Assert.Equal(0, overlaps);
            // Once all threads are done, the contended id leaves no entry behind.
            Assert.False(IsKnown(id));
        }
    }
}
