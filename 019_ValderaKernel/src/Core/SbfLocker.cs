/*
 * Gives a block of code a lock scope. Constructing an SbfLocker enters a Monitor on a UbiLock and,
 * when the lockable object asks for it, also takes a lock through SbfAppFabricHelper.Driver;
 * Dispose releases both, the distributed lock first. User locks map a string id to a UbiLock held
 * in static tables, so threads that ask for the same id at the same time block on the same object,
 * and the id entry is dropped when its last hold is released. The nested DistributedLocker owns
 * the distributed handle and records it on the UbiLock, so a nested locker reuses an enclosing
 * locker's lock instead of taking it twice. Static configuration flags drive optional logging,
 * per-thread lock-level stacks and timing samples for SbfLockerMonitorService.
 */
#region Imports
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Core.MonitorService;
#endregion

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// The debugger shows the locker through _labelForDebug, which returns ToString().
    /// </summary>
    [DebuggerDisplay("{_labelForDebug}")]
    public sealed class SbfLocker : IDisposable
    {
        #region Public properties / methods
        // Create user lock
        public static SbfLocker CreateUserLock(string id)
        {
            // Local-only user lock: no main manager and no distributed lock.
            return CreateUserLock(id, null, false);
        }

        /// <summary>
        /// Returns a locker that has already entered its lock, and the caller must Dispose it to
        /// release. An entry made by GetSyncRoot for the id takes precedence; otherwise the
        /// per-hold table supplies the lock other holders use, or a new one is made. With
        /// acquireDistributedLock true the locker also locks the key "User-" + id, and the same
        /// flag is passed on as forceDistributedLock.
        /// </summary>
        public static SbfLocker CreateUserLock(string id, UbiMainManager mainManager, bool acquireDistributedLock)
        {
            UbiLock syncRoot = null;
            // Only _syncRootById is consulted here; this class never removes its entries, so once
            // GetSyncRoot has run for an id, that object is used for the id from then on.
            lock (_syncRootById)
            {
                _syncRootById.TryGetValue(id, out syncRoot);
            }
            // The hold is counted as soon as the lock object is taken, under the same lock as the
            // release that drops the id, so every waiting or holding thread keeps the same object.
            // A list, not a set, is used because the same lock may be entered several times.
            // Each entry is one acquisition that has not yet been released.
            lock (_acquiredLocalUserLocks)
            {
                if (syncRoot == null)
                {
                    // The locks are taken in the order _acquiredLocalUserLocks, then
                    // _localUserLocksById, which is the same order ReleaseLocalLock uses, so the
                    // two paths cannot deadlock on these tables.
                    lock (_localUserLocksById)
                    {
                        // Get-or-create keyed by id: a second caller while the id is still held
                        // receives the same UbiLock instead of a new one.
                        if (!_localUserLocksById.TryGetValue(id, out syncRoot))
                        {
                            syncRoot = new UbiLock("user lock # " + id);
                            _localUserLocksById[id] = syncRoot;
                        }
                    }
                }
                // The hold is added before the Monitor is entered in the constructor, so a thread
                // that is still waiting keeps the id alive. Example: A holds "42" and B waits, so
                // the list is [L, L]. When A releases, [L] remains, and B and any later caller
                // still share L.
                _acquiredLocalUserLocks.Add(syncRoot);
            }

            UserAppFabricLockable distributedLockable;
            if (acquireDistributedLock)
            {
                // A null mainManager gives the lockable a null cache.
                distributedLockable = new UserAppFabricLockable(mainManager, "User-" + id);
            }
            else
            {
                distributedLockable = null;
            }
            // The constructor blocks until the local lock is entered. The id becomes UserLockId,
            // which turns on timing and the per-id cleanup at release.
            return new SbfLocker(syncRoot, distributedLockable
                                    , acquireDistributedLock
                                    , id);
        }

        /// <summary>
        /// Get-or-create of a UbiLock per id in a table separate from the per-hold one. The label
        /// format matches CreateUserLock, but the object stored here is never removed by this
        /// class.
        /// </summary>
        public static UbiLock GetSyncRoot(string id)
        {
            lock (_syncRootById)
            {
                UbiLock syncRoot = null;
                if (!_syncRootById.TryGetValue(id, out syncRoot))
                {
                    syncRoot = new UbiLock("user lock # " + id);
                    _syncRootById[id] = syncRoot;
                }
                return syncRoot;
            }
        }
        #endregion

        /// <summary>
        /// Locks the UbiLock locally. If the lock's Parent implements ISbfAppFabricLockable, that
        /// parent is also considered for a distributed lock, without forcing it.
        /// </summary>
        internal SbfLocker(UbiLock syncObject)
            : this(syncObject, syncObject.Parent as ISbfAppFabricLockable, false, null)
        {

        }

        /// <summary>
        /// Same as the three-argument form with forceDistributedLock false.
        /// </summary>
        internal SbfLocker(UbiLock syncObject, bool handleDistributedLocks)
            : this(syncObject, handleDistributedLocks, false)
        {

        }
        /// <summary>
        /// With handleDistributedLocks false there is no distributed object, so only the Monitor is
        /// taken. With true, the Parent is used as in the single-argument constructor.
        /// </summary>
        internal SbfLocker(UbiLock syncObject, bool handleDistributedLocks, bool forceDistributedLock)
            : this(syncObject, handleDistributedLocks ? syncObject.Parent as ISbfAppFabricLockable : null, forceDistributedLock, null)
        {
        }

        #region Constructor / dispose
        /// <summary>
        /// All acquisition happens here: the local lock first, then the distributed lock. A
        /// constructed SbfLocker therefore holds its local lock, or the constructor threw.
        /// userLockId is null for lockers that were not made by CreateUserLock.
        /// </summary>
        private SbfLocker(UbiLock syncObjectForLocalLock, ISbfAppFabricLockable syncObjectForDistributedLock, bool forceDistributedLock, string userLockId)
        {
            // Both thread ids are captured at construction, and _threadId is the one written to
            // the logs.
            _threadId = UbiCurrentThread.ThreadId;
            _managedThreadId = Thread.CurrentThread.ManagedThreadId;

            UserLockId = userLockId;

            // Valide les objets de verrounillage
            _localSyncObject = syncObjectForLocalLock;
            _distributedSyncObject = syncObjectForDistributedLock;

            // Logging
            if (SbfCoreConfigContainer.LogLocks)
            {
                // _lockObject serialises the increment of the static counter, so each logged
                // locker gets its own _logId; when logging is off, _logId stays 0.
                lock (_lockObject)
                {
                    _lastLogId++;
                    _logId = _lastLogId;

                    UbiLog.Info(UbiLog.LogDomains.Locks, "ctor#" + _logId, "Name = '" + _localSyncObject.Name + "', thread = " + _threadId);

                    if (SbfCoreConfigContainer.LogLocksStacktrace == true)
                    {
                        // Capturing file and line info is expensive, so it is done only under the
                        // separate stack trace flag.
                        _stackTrace = new StackTrace(true);
                        UbiLog.DataLog(UbiLog.LogDomains.Locks, "*****" + _stackTrace);
                    }
                }
            }

            // Indique si le lock distribué doit être créé après l'avoir acquis pour accélérer le temps de lock
            // NB : l'économie n'est pas toujours significative => c'est pourquoi on cherche à savoir si il faut créer le lock
            bool acquireDistributedLockIntent = syncObjectForDistributedLock != null
                                                && syncObjectForDistributedLock.UseDistributedCache
                                                && syncObjectForDistributedLock.ShouldBeDistributed;

            // Acquire la section critique locale
            AcquireLocalLock();

            // Acquire la section critique distribuée
            if (acquireDistributedLockIntent)
            {
                // Demande l'acquisition du verrou distribué si celui-ci doit être réeellement être acquis
                try
                {
                    // Stores the new DistributedLocker in _distributedLocker, which Dispose
                    // releases.
                    CreateDistributedLocker(forceDistributedLock);
                }
                catch
                {
                    // Rollback sur le verrou local
                    try
                    {
                        // If the rollback fails, it is only logged, so the exception from the
                        // distributed step is the one propagated.
                        ReleaseLocalLock();
                    }
                    catch (Exception ex)
                    {
                        UbiLog.Error(UbiLog.LogDomains.Locks, "ctor", "Could not release local lock for '" + ToString() + "', reason = " + ex);
                    }

                    // A bare throw keeps the original exception and its stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Errors from either release are logged rather than thrown, so the local lock is still
        /// released when the distributed release fails.
        /// </summary>
        public void Dispose()
        {
            // Relache le lock distribué (doit se faire avant le local pour empêcher la double acquisition de la section critique distribuée sur le même thread
            if (_distributedLocker != null)
            {
                try
                {
                    _distributedLocker.Dispose();
                }
                catch (Exception ex)
                {
                    UbiLog.Error(UbiLog.LogDomains.Locks, "Dispose", "Could not release distributed lock '" + ToString() + "', reason = " + ex);
                    UbiLog.Exception(UbiLog.LogDomains.Locks, ex);
                }
            }

            // Relache le lock local
            try
            {
                ReleaseLocalLock();
            }
            catch (Exception ex)
            {
                UbiLog.Error(UbiLog.LogDomains.Locks, "Dispose", "Could not release local lock '" + ToString() + "', reason = " + ex);
                UbiLog.Exception(UbiLog.LogDomains.Locks, ex);
            }
        }

        #endregion

        #region Monitoring
        /// <summary>
        /// MonitorLockRequests is read on the first call only. The result, which may be null, is
        /// then kept for the process, so later changes to the flag have no effect. Callers treat
        /// null as monitoring being off.
        /// </summary>
        private static SbfLockerMonitorService GetMonitorService()
        {
            // Alloue le monitor service
            if (_monitorServiceInitialized == false)
            {
                if (SbfCacheConfigContainer.MonitorLockRequests)
                {
                    _monitorService = SbfServiceContainer.Instance.GetService<SbfLockerMonitorService>();
                }
                _monitorServiceInitialized = true;
            }
            return _monitorService;
        }
        #endregion
        

        #region Local lock

        private readonly UbiLock _localSyncObject;
        /// <summary>
        /// Not readonly because CreateDistributedLocker can fill it from the UbiLock's Parent.
        /// </summary>
        private ISbfAppFabricLockable _distributedSyncObject;
        /// <summary>
        /// Becomes true only once the Monitor is actually held; ReleaseLocalLock checks it to
        /// decide whether to Exit.
        /// </summary>
        private bool _localLockAcquired;
        /// <summary>
        /// Set at the start of acquisition, so durations measured from it include the time spent
        /// waiting for the lock.
        /// </summary>
        private System.DateTime? _localCriticalSectionStart;
        private static SbfLockerMonitorService _monitorService;
        private static bool _monitorServiceInitialized;
        /// <summary>
        /// Stays null when no distributed lock was requested.
        /// </summary>
        private DistributedLocker _distributedLocker;

        private static readonly object _lockObject = new object();
        /// <summary>
        /// For each thread, keyed by UbiCurrentThread.ThreadId, a stack of the level-tagged
        /// UbiLocks it has entered and not yet released. It is filled only while CheckLockLevels is
        /// on.
        /// </summary>
        private readonly static Dictionary<long, Stack<UbiLock>> _locksByThreadId = new Dictionary<long, Stack<UbiLock>>();

        private void AcquireLocalLock()
        {
            // The timestamp is taken whenever monitoring, logging or a user lock needs a duration.
            // The finally block below relies on it being set whenever GetMonitorService is
            // non-null, which holds because that result is cached.
            if (GetMonitorService() != null || SbfCoreConfigContainer.LogLocks || !string.IsNullOrEmpty(UserLockId))
            {
                _localCriticalSectionStart = System.DateTime.UtcNow;
            }

            // Consigne le niveau de verrou
            if (SbfCoreConfigContainer.CheckLockLevels && _localSyncObject.LockLevel != 0)
            {
                // The push happens before Monitor.Enter, so a thread still blocked on the lock
                // already shows it on its stack. Release pops the top entry, which matches only
                // when locks are released in reverse order of acquisition.
                lock (_locksByThreadId)
                {
                    Stack<UbiLock> locks;
                    long threadId = UbiCurrentThread.ThreadId;
                    if (!_locksByThreadId.TryGetValue(threadId, out locks))
                    {
                        locks = new Stack<UbiLock>();
                        _locksByThreadId[threadId] = locks;
                    }
                    if (locks.Count > 0 && !locks.Contains(_localSyncObject))
                    {
                        UbiLock previousUbiLock = locks.Peek();
                    }
                    locks.Push(_localSyncObject);
                }
            }

            // Acquiert le verrou
            try
            {
                // This overload sets _localLockAcquired to true only when the lock is taken, so an
                // exception cannot leave it true without ownership.
                Monitor.Enter(_localSyncObject, ref _localLockAcquired);
                if (SbfCoreConfigContainer.LogLocks)
                {
                    UbiLog.Info(UbiLog.LogDomains.Locks, "lock#" + _logId, "Acquired");
                }
            }
            catch (Exception ex)
            {
                // Forces the flag back to false on failure, so ReleaseLocalLock would do nothing
                // for this locker.
                _localLockAcquired = false;

                if (SbfCoreConfigContainer.LogLocks || !string.IsNullOrEmpty(UserLockId))
                {
                    UbiLog.Error(UbiLog.LogDomains.Locks, "lock#" + _logId, "Could not acquire local lock '" + ToString() + "', reason = " + UbiException.GetFullMessage(ex));
                }
                // The wrapped exception leaves the constructor; no release follows because nothing
                // was acquired.
                throw new UbiException(ex, "Could not acquire a local lock");
            }
            finally
            {
                // Every attempt adds its wait time in milliseconds to LocalLock, and also to
                // either the success series or the failure series.
                if (GetMonitorService() != null)
                {
                    double tempsSurVerou = (System.DateTime.UtcNow - _localCriticalSectionStart.Value).TotalMilliseconds;
                    GetMonitorService().LocalLock.AddStep(tempsSurVerou);
                    if (_localLockAcquired)
                    {
                        GetMonitorService().SuccessfullLocalLock.AddStep(tempsSurVerou);
                    }
                    else
                    {
                        GetMonitorService().FailedLocalLock.AddStep(tempsSurVerou);
                    }
                }
            }
        }

        private void ReleaseLocalLock()
        {
            // If the Monitor was never entered, there is nothing to Exit; the call is only logged.
            if (!_localLockAcquired)
            {
                if (SbfCoreConfigContainer.LogLocks)
                {
                    UbiLog.Info(UbiLog.LogDomains.Locks, "unlock#" + _logId, "Local lock was not acquired : " + ToString());
                }
                return;
            }

            // Taken before Exit, so the LocalUnlock sample measures only the release work.
            System.DateTime? endLockCriticalSectionBefore = null;
            if (GetMonitorService() != null)
            {
                endLockCriticalSectionBefore = System.DateTime.UtcNow;
            }
            Exception exception = null;
            try
            {
                // Décrémente le niveau de verrou
                if (SbfCoreConfigContainer.CheckLockLevels && _localSyncObject.LockLevel != 0)
                {
                    lock (_locksByThreadId)
                    {
                        Stack<UbiLock> locks;
                        long threadId = UbiCurrentThread.ThreadId;
                        // Pops whatever is on top of this thread's stack rather than searching for
                        // this particular lock.
                        if (_locksByThreadId.TryGetValue(threadId, out locks))
                        {
                            UbiLock previousUbiLock = locks.Pop();
                        }
                    }
                }

                // Libère le verrou
                Monitor.Exit(_localSyncObject);

                // Libère le stockage pour les shared objects
                if (!string.IsNullOrEmpty(UserLockId))
                {
                    // The same lock order as CreateUserLock, so the hold count and the id table
                    // change together under one lock.
                    lock (_acquiredLocalUserLocks)
                    {
                        // List.Remove drops a single occurrence, which is one hold of this object.
                        // Example: for "42" held twice the list is [L, L]. The first release
                        // leaves [L] and keeps the id. The second leaves [] and removes "42", so
                        // the next CreateUserLock("42") creates a new UbiLock.
                        _acquiredLocalUserLocks.Remove(_localSyncObject);

                        // Le retrait du dictionaire des user locks doit correspondre à l'annulation du dernier lock sur un meme objet d'un même thread
                        // NB ; il faut garder ce dictionaire pour éviter la multiplication des locks
                        if (!_acquiredLocalUserLocks.Contains(_localSyncObject))
                        {
                            lock (_localUserLocksById)
                            {
                                _localUserLocksById.Remove(UserLockId);
                            }
                        }
                    }
                }
            }
            catch (SynchronizationLockException ex)
            {
                exception = ex;
                throw new UbiException(ex, "Could not release the local lock, was not previously locked");
            }
            catch (Exception ex)
            {
                exception = ex;
                throw new UbiException(ex, "Could not release the local lock");
            }
            finally
            {
                // Runs on both success and failure; exception selects the series and the log line.
                // The duration spans from the start of acquisition. Example: waiting starts at t,
                // the lock is entered at t+5 ms and released at t+50 ms, giving 50 ms.
                if (_localCriticalSectionStart.HasValue)
                {
                    System.DateTime now = System.DateTime.UtcNow;
                    double lockContentionDuration = (now - _localCriticalSectionStart.Value).TotalMilliseconds;
                    if (GetMonitorService() != null)
                    {
                        // endLockCriticalSectionBefore is set whenever the monitor is non-null,
                        // which is the same cached condition tested here.
                        double lockTime = (now - endLockCriticalSectionBefore.Value).TotalMilliseconds;
                        GetMonitorService().LocalUnlock.AddStep(lockTime);
                        if (exception == null)
                        {
                            GetMonitorService().SuccessfullLocalUnlock.AddStep(lockTime);
                        }
                        else
                        {
                            GetMonitorService().FailedLocalUnlock.AddStep(lockTime);
                        }
                        GetMonitorService().LocalCriticalSectionDuration.AddStep(lockContentionDuration);
                    }
                    if (SbfCoreConfigContainer.LogLocks)
                    {
                        if (exception == null)
                        {
                            UbiLog.Info(UbiLog.LogDomains.Locks, "unlock#" + _logId, "Released, contention duration = " + lockContentionDuration + " ms");
                        }
                        else
                        {
                            UbiLog.Error(UbiLog.LogDomains.Locks, "unlock#" + _logId, "Could not release local lock, contention duration = " + lockContentionDuration + " ms, reason = " + UbiException.GetFullMessage(exception));
                        }
                    }
                }
            }
        }

        private string GetShortStackTraceForLogs(StackTrace stackTrace)
        {
            StackFrame[] frames = stackTrace.GetFrames();
            int i = 0;
            for (; i < frames.Length; i++)
            {
                if (frames[i].GetMethod().DeclaringType != typeof(SbfLocker))
                {
                    break;
                }
            }

            string result = frames[i].GetMethod().DeclaringType.Name + "." + frames[i].GetMethod().Name + "#" + frames[i].GetFileLineNumber();
            if (i < frames.Length - 1)
            {
                result += " <= " + frames[i + 1].GetMethod().DeclaringType.Name + "." + frames[i + 1].GetMethod().Name + "#" + frames[i + 1].GetFileLineNumber();
            }

            return result;
        }
        #endregion

        #region User lock
        /// <summary>
        /// Permet de stocker les locks.
        /// Quand un objet est locké par un user lock, il est consigné dans ce dictionnaire, pour permettre
        /// ensuite de partager ce lock en fonction d'un ID utilisateur, en cas de multi threading
        /// </summary>
        private readonly static Dictionary<string, UbiLock> _localUserLocksById = new Dictionary<string, UbiLock>();
        private readonly static List<UbiLock> _acquiredLocalUserLocks = new List<UbiLock>();

        private readonly static Dictionary<string, UbiLock> _syncRootById = new Dictionary<string, UbiLock>();

        internal string UserLockId { get; }
        #endregion

        #region Locks distribué
        /// <summary>
        /// Takes the distributed lock in its constructor and releases it in Dispose. Instances are
        /// created only by CreateDistributedLocker, which stores them on the owning SbfLocker.
        /// </summary>
        private class DistributedLocker : IDisposable
        {
            internal DistributedLocker(SbfLocker locker, UbiLock localSyncObject, ISbfAppFabricLockable distributedSyncObject, bool forceDistributedLock)
            {
                _locker = locker;
                _localSyncObject = localSyncObject;
                _distributedSyncObject = distributedSyncObject;

                AcquireDistributedLock(forceDistributedLock);
            }

            public void Dispose()
            {
                ReleaseDistributedLock();
                // Cleared after a successful release, so a second Dispose finds no handle and
                // returns at once.
                _distributedLockHandle = null;
            }

            /// <summary>
            /// Null when this locker took no lock, including when an enclosing context already held
            /// it; ReleaseDistributedLock then does nothing.
            /// </summary>
            private object _distributedLockHandle;
            private readonly ISbfAppFabricLockable _distributedSyncObject;
            private System.DateTime? _distributedCriticalSectionStart;
            private readonly SbfLocker _locker;
            private readonly UbiLock _localSyncObject;

            /// <summary>
            /// Returns without locking in three cases: the object is never distributed, the lock is
            /// neither forced nor wanted, or the UbiLock already carries a handle from an enclosing
            /// locker.
            /// </summary>
            private void AcquireDistributedLock(bool forceDistributedLock)
            {
                if (_distributedSyncObject.ShouldBeDistributed == false)
                {
                    return;     // Si l'objet n'est jamais cacheable, ne fait pas la distinction forceLock
                }

                if (forceDistributedLock == false && _distributedSyncObject.ShouldSetDistributedLock == false)
                {
                    return;         // Si le lock ne doit pas être acquis alors ne le fait pas
                }

                // the DistLockHandle may already be set if the SbfLocker is supposed to cover an entire 
                // object transaction, and a distributed lock for that UbiObject was already acquired
                if (_localSyncObject != null && _localSyncObject.DistributedLockHandle != null)
                {
                    if (SbfCoreConfigContainer.LogLocks)
                    {
                        UbiLog.Info(UbiLog.LogDomains.Locks, "dist_lock#" + _locker._logId, "The distributed lock was already set in a parent context : " + _locker);
                    }
                    return;
                }

                if (_distributedLockHandle != null)
                {
                    throw new UbiException("A distributed lock has already been acquired for the object " + _localSyncObject);
                }

                UserAppFabricLockable distributedSyncObjectForUserLocker = _distributedSyncObject as UserAppFabricLockable;
                // The same rule as the local timestamp: it is set whenever the monitor, logging or
                // a user lock will read it below.
                if (GetMonitorService() != null || SbfCoreConfigContainer.LogLocks || distributedSyncObjectForUserLocker != null)
                {
                    _distributedCriticalSectionStart = System.DateTime.UtcNow;
                }

                Exception exception = null;
                object intentHandle = null;
                // Gestion du lock intention (permet d'optimiser le distributed lock)
                // Le lock intention doit empêcher un autre thread de l'instance d'acquérir le lock distribué
                try
                {
                    // The intent is taken with the flag true, then the real lock with false, and
                    // the intent is always released in the finally block. If taking the intent
                    // fails, nothing is held and the method throws before the real lock is
                    // attempted.
                    intentHandle = SbfAppFabricHelper.Driver.Lock(_distributedSyncObject, true, "SbfLocker.AcquireIntent");
                }
                catch (Exception ex)
                {
                    throw new UbiException(ex, "Could not acquire an intent for distributed lock");
                }

                try
                {
                    _distributedLockHandle = SbfAppFabricHelper.Driver.Lock(_distributedSyncObject, false, "SbfLocker.AcquireDistributedLock");
                    // The lockable's callback runs only after Lock has returned a handle.
                    _distributedSyncObject.OnDistributedLockAcquired();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    throw new UbiException(ex, "Could not acquire a distributed lock");
                }
                finally
                {
                    // Rollback quoiqu'il arrive du verrou "Intention"
                    try
                    {
                        SbfAppFabricHelper.Driver.Unlock(_distributedSyncObject, intentHandle, true, "SbfLocker.ReleaseIntent");
                    }
                    catch (Exception ex)
                    {
                        throw new UbiException(ex, "Could not release the intent for distributed lock");
                    }

                    if (_localSyncObject != null)
                    {
                        // Publishing the handle on the UbiLock lets a nested locker on the same
                        // object see it and return early. After a failed lock this stores null.
                        _localSyncObject.DistributedLockHandle = _distributedLockHandle;
                    }

                    // Monitor le lock
                    if (GetMonitorService() != null)
                    {
                        System.DateTime now = System.DateTime.UtcNow;
                        // _distributedCriticalSectionStart is set whenever the monitor is
                        // non-null, so .Value is safe here.
                        double lockContentionDuration = (now - _distributedCriticalSectionStart.Value).TotalMilliseconds;
                        GetMonitorService().DistributedLock.AddStep(lockContentionDuration);
                        if (exception == null)
                        {
                            GetMonitorService().SuccessfullDistributedLock.AddStep(lockContentionDuration);
                        }
                        else
                        {
                            GetMonitorService().FailedDistributedLock.AddStep(lockContentionDuration);
                        }
                    }

                    // Log
                    if (SbfCoreConfigContainer.LogLocks || distributedSyncObjectForUserLocker != null)
                    {
                        if (exception == null)
                        {
                            UbiLog.Info(UbiLog.LogDomains.Locks, "dist_lock#" + _locker._logId, "Acquired");
                        }
                        else
                        {
                            UbiLog.Error(UbiLog.LogDomains.Locks, "dist_lock#" + _locker._logId, "Dist. lock could not be acquired, reason = " + UbiException.GetFullMessage(exception));
                        }
                    }

                    // After a successful user lock, the cache's distributed info is reset; this is
                    // skipped when the lockable was built without a cache.
                    if (distributedSyncObjectForUserLocker != null && exception == null && distributedSyncObjectForUserLocker.Cache != null)
                    {
                        distributedSyncObjectForUserLocker.Cache.ResetDistributedInfos();
                    }
                }
            }

            private void ReleaseDistributedLock()
            {
                // No handle means this locker took nothing, so an enclosing context's lock is left
                // for that context to release.
                if (_distributedLockHandle == null)
                {
                    return;
                }

                System.DateTime? beforeReleaseDistributedLock = null;
                if (GetMonitorService() != null)
                {
                    beforeReleaseDistributedLock = System.DateTime.UtcNow;
                }

                bool distributedSyncObjectisUser = (_distributedSyncObject is UserAppFabricLockable);
                Exception exception = null;
                try
                {
                    SbfAppFabricHelper.Driver.Unlock(_distributedSyncObject, _distributedLockHandle, false, "SbfLocker._releaseDistributedLock");
                    // Clearing the handle on the UbiLock lets the next locker on this object take
                    // the lock itself instead of treating it as inherited.
                    _localSyncObject.DistributedLockHandle = null;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    throw new UbiException(ex, "Could not release the distributed lock for " + _distributedSyncObject.LockDistributedKey);
                }
                finally
                {
                    if (_distributedCriticalSectionStart.HasValue)
                    {
                        System.DateTime now = System.DateTime.UtcNow;
                        // Measured from the start of acquisition, so it covers both the wait and
                        // the hold.
                        double lockContentionDuration = (now - _distributedCriticalSectionStart.Value).TotalMilliseconds;
                        if (GetMonitorService() != null)
                        {
                            double lockTime = (now - beforeReleaseDistributedLock.Value).TotalMilliseconds;
                            GetMonitorService().DistributedUnlock.AddStep(lockTime);
                            if (exception == null)
                            {
                                GetMonitorService().SuccessfullDistributedUnlock.AddStep(lockTime);
                            }
                            else
                            {
                                GetMonitorService().FailedDistributedUnlock.AddStep(lockTime);
                            }
                            GetMonitorService().DistributedCriticalSectionDuration.AddStep(lockContentionDuration);
                        }
                        if (SbfCoreConfigContainer.LogLocks)
                        {
                            if (exception == null)
                            {
                                UbiLog.Info(UbiLog.LogDomains.Locks, "dist_unlock#" + _locker._logId, "Released, contention = " + lockContentionDuration + " ms");
                            }
                            else
                            {
                                UbiLog.Error(UbiLog.LogDomains.Locks, "dist_unlock#" + _locker._logId, "Could not release distributed lock '" + _locker + "', contention = " + lockContentionDuration + " ms, reason = " + UbiException.GetFullMessage(exception));
                            }
                        }
                    }
                }
            }
        }

        internal IDisposable CreateDistributedLocker(bool forceDistributedLock)
        {
            // Only one DistributedLocker is allowed per SbfLocker.
            UbiCore.Assert(_distributedLocker == null);
            if (_distributedSyncObject == null)
            {
                // With no distributed object given, falls back to the UbiLock's Parent, and throws
                // if that parent is not lockable.
                _distributedSyncObject = _localSyncObject.Parent as ISbfAppFabricLockable;
                if (_distributedSyncObject == null)
                {
                    throw new UbiException("This object can't be locked over the distributed cache");
                }
            }
            // The new locker acquires during construction. The returned object is the same one
            // SbfLocker.Dispose releases.
            _distributedLocker = new DistributedLocker(this, _localSyncObject, _distributedSyncObject, forceDistributedLock);
            return _distributedLocker;
        }


        #endregion

        #region SbfLocker
        /// <summary>
        /// 0 unless lock logging was on at construction; it tags the log entries, as in "lock#3".
        /// </summary>
        private readonly long _logId;
        private static long _lastLogId;      // helps identifying lock contention issues
        private readonly long _threadId;
        private readonly long _managedThreadId;
        /// <summary>
        /// Null unless stack trace logging was on at construction.
        /// </summary>
        private readonly StackTrace _stackTrace;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _labelForDebug { get { return ToString(); } }

        #endregion

        #region Distributed user lockers
        /// <summary>
        /// Adapter that lets a bare user id be locked through the driver. The key is the id as
        /// given, and the region is the driver's UserLocks region for the cache. Every should-lock
        /// flag returns true, so the lock is always wanted.
        /// </summary>
        private class UserAppFabricLockable : ISbfAppFabricUserLockable, ISbfAppFabricLockable, ISbfAppFabricDistributable
        {
            internal UserAppFabricLockable(UbiMainManager mainManager, string id)
            {
                // A null manager leaves the cache null, which makes AcquireDistributedLock skip
                // the cache reset.
                if (mainManager == null)
                {
                    _cache = null;
                }
                else
                {
                    _cache = mainManager.Cache;
                }

                _id = id;
            }

            internal UbiCache Cache => _cache;
            internal string Id => _id;

            #region Implements ISbfAppFabricLockable

            public string LockCacheName
            {
                get => ((ISbfAppFabricLockable)_cache).LockCacheName;
            }

            public string LockDistributedKey
            {
                get => DistributedKey;
            }

            public bool ShouldSetDistributedLock
            {
                get => true;
            }

            public bool UseDistributedCache => true;

            /// <summary>
            /// Nothing to do here; the cache reset for user locks happens in AcquireDistributedLock
            /// instead.
            /// </summary>
            public void OnDistributedLockAcquired()
            {

            }
            #endregion

            #region ISbfAppFabricUserLockable
            public string DistributedKey => _id;

            public string DistributedRegionName => SbfAppFabricHelper.Driver.GetRegionName(_cache, SbfAppFabricObjectTypeEnum.UserLocks);

            public bool ShouldBeDistributed => true;
            #endregion

            private readonly string _id;
            private readonly UbiCache _cache;
        }
        #endregion

    }

    /// <summary>
    /// Static view of the environment mode stored in SbfCoreConfigContainer. The setter writes into
    /// that shared configuration, so every later read of IsProduction sees the change.
    /// </summary>
    public static class SbfExecutionEnvironement
    {
        public static bool IsProduction => SbfCoreConfigContainer.Environement == Mode.Production;

        public static Mode Environement
        {
            get => SbfCoreConfigContainer.Environement;
            set => SbfCoreConfigContainer.Environement = value;
        }

        /// <summary>
        /// The values are explicit, so reordering the members does not change their numbers.
        /// </summary>
        public enum Mode
        {
            Development = 0,
            DevelopmentServer = 1,
            ContinueIntegration = 2,
            Staging = 3,
            Production = 4
        }
    }
}
