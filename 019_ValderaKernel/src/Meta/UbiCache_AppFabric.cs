/*
 * Shares the cache-level commit tick among processes through a distributed store:
 * ReadDistributedInfo and WriteDistributedInfo exchange a serializable DistributedInfo and track
 * the store's version token. Reads are throttled by a resynchronization period, and
 * ShouldSetDistributedLock throttles repeated distributed locks. The remaining members implement
 * the distributable and lockable interfaces with the cache Name as key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta.AppFabric;

namespace Valdera.Kernel.Meta
{
	public partial class UbiCache
	{
		#region Distribued cache

        /// <summary>
        /// Version token returned by the driver; null means nothing has been read yet, which sends
        /// ReadDistributedInfo down its first-read path.
        /// </summary>
        private object _currentDistributedInfoVersion;
		/// <summary>
		/// Time of the last real read, compared with the resynchronization period.
		/// </summary>
		private DateTime.UbiTimestamp _lastReadDistributedInfoDateTime;
		/// <summary>
		/// UTC time of the last distributed lock, set by OnDistributedLockAcquired.
		/// </summary>
		private System.DateTime? _lastDistributedLockDateTime;

		public bool UseDistributedCache
		{
			get { return ConnectionInfo.UseDistributedCache; }
		}

		public string DistributedKey
		{
			get { return Name; }
		}

		internal string DistributedRegionName
		{
			get { return SbfAppFabricHelper.Driver.GetRegionName(this, SbfAppFabricObjectTypeEnum.Cache); }
		}

		internal bool ShouldBeDistributed
		{
			get { return true; }
		}

		public bool IsFirstDistributedCache { get; private set; }
		
		/// <summary>
		/// Serializable payload holding the commit tick; the constructor copies the cache's local
		/// tick, which seeds the store and serves as the answer when no newer value is read.
		/// </summary>
		[Serializable]
		public class DistributedInfo : ISbfAppFabricSerializationInfo
		{
			public long LastCommitTick; // CommitTick on Cache

			internal DistributedInfo(UbiCache cache)
			{
				this.LastCommitTick = cache._lastCommitTick;
			}
		}

		/// <summary>
		/// Update the DistributedInfo (synchronously)
		/// (lock scope)
		/// </summary>
		/// <param name="infos">the infos to write</param>
		private void WriteDistributedInfo(DistributedInfo infos)
		{
			// Keeps the version token returned by Put, so the next GetIfNewer compares against
			// what this process wrote.
			this._currentDistributedInfoVersion = SbfAppFabricHelper.Driver.Put(
				SbfAppFabricHelper.Driver.GetRegionName(this, SbfAppFabricObjectTypeEnum.Cache),
				this.DistributedKey,
				infos,
				"UbiCache._writeDistributedInfo"
					);
		}

		/// <summary>
		/// Copies the maps into a list before resetting each one; clearing the token makes the next
		/// read a first read again.
		/// </summary>
		internal void ResetDistributedInfos()
		{
			UbiLog.Info(UbiLog.LogDomains.DistributedCache, "RESET", "DistributedInfo of cache '" + Name + "' has been reset.");
			_currentDistributedInfoVersion = null;
			var classMaps = new List<UbiClassMap>(_classMaps.Values);
			foreach (var classMap in classMaps)
			{
				classMap.ResetDistributedInfos();
			}
		}

		/// <summary>
		/// Read the DistributedInfo from AppFabric (synchronously) (lock scope)
		/// </summary>
		/// <param name="forceResynchronization">Force the refresh</param>
		/// <returns>The DistributedInfo</returns>
		private DistributedInfo ReadDistributedInfo(bool forceResynchronization)
		{
			DistributedInfo returnValue;

			// First read: plain Get; if the store holds nothing, the local tick is written to
			// create the entry.
			if (this._currentDistributedInfoVersion == null)
			{
				returnValue = SbfAppFabricHelper.Driver.Get<DistributedInfo>(
					SbfAppFabricHelper.Driver.GetRegionName(this, SbfAppFabricObjectTypeEnum.Cache),
					this.DistributedKey,
					out this._currentDistributedInfoVersion,
					"UbiCache._readDistributedInfo (first sync)"
					);

				if (returnValue == null) // Should occur once only
				{
					returnValue = new DistributedInfo(this);
					this.WriteDistributedInfo(returnValue); // Write to create it !!!!
				}

				this._lastReadDistributedInfoDateTime = new UbiTimestamp();
				return returnValue;
			}

			// Read a fresh version only if needed
			var now = new UbiTimestamp();

			// Not only on first sync: but on every sync cycle !
			if (forceResynchronization == false)
			{
				// With a 1000 ms period and a last read 400 ms ago, the local copy is returned
				// without contacting the store.
				long delay = now.Millis - this._lastReadDistributedInfoDateTime.Millis;
				if (delay < SbfAppFabricHelper.Driver.CacheResynchronizationPeriodInMillis)
				{
					return new DistributedInfo(this);
				}
			}

			// Timestamp taken before the remote call, so the period counts from the start of this
			// read.
			this._lastReadDistributedInfoDateTime = now;

			// get the newest version
			returnValue = SbfAppFabricHelper.Driver.GetIfNewer<DistributedInfo>(
				SbfAppFabricHelper.Driver.GetRegionName(this, SbfAppFabricObjectTypeEnum.Cache),
				this.DistributedKey,
				ref this._currentDistributedInfoVersion,
				"UbiCache._readDistributedInfo(check if newer)"
				);

			// No newer version: the local copy stands in, as it already reflects the last read or
			// write.
			if (returnValue == null)
			{
				returnValue = new DistributedInfo(this);
			}

			return returnValue;
		}

		#region ISbfAppFabricDistributable

		string ISbfAppFabricDistributable.DistributedKey { get { return this.DistributedKey; } }
		string ISbfAppFabricDistributable.DistributedRegionName { get { return this.DistributedRegionName; } }
		bool ISbfAppFabricDistributable.ShouldBeDistributed { get { return this.ShouldBeDistributed; } }

		#endregion

		#region ISbfAppFabricLockable

		string ISbfAppFabricLockable.LockCacheName { get { return this.Name; } }
		string ISbfAppFabricLockable.LockDistributedKey { get { return this.DistributedKey; } }
		/// <summary>
		/// True when no lock was ever taken or the last one is older than
		/// CacheLocksMinIntervalInMillis: with a 500 ms interval and a lock taken 200 ms ago, the
		/// answer is false.
		/// </summary>
		public bool ShouldSetDistributedLock
		{
			get
			{
				// No last date: LOCK
				if (this._lastDistributedLockDateTime.HasValue == false)
				{
					return true;
				}

				var now = System.DateTime.UtcNow;
				var delay = (now - this._lastDistributedLockDateTime.Value).TotalMilliseconds;
				if (delay > SbfAppFabricHelper.Driver.CacheLocksMinIntervalInMillis)
				{
					return true;
				}

				// Try to disable lock resntraction while lock still valid
				return false;
			}
		}
		
		void ISbfAppFabricLockable.OnDistributedLockAcquired()
		{
			this._lastDistributedLockDateTime = System.DateTime.UtcNow;
		}

		#endregion

		#endregion
	}
}
