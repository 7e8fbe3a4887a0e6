using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Keeps the opened database connections and hands a free one out per connection descriptor
    /// (same pool key), opening a new one when none is free. A connection taken back is rolled
    /// back and kept, unless it raised errors or was not handed out by the pool: it is then closed.
    /// </summary>
    public sealed class UbiSqlConnectionPool
    {
        public static readonly UbiSqlConnectionPool Instance = new UbiSqlConnectionPool();

        /// <summary>A free connection idle for longer is closed rather than handed out again.</summary>
        private const long MaxInactivityMillis = 10 * 60 * 1000;

        /// <summary>Connections of the pool, free or handed out.</summary>
        private readonly List<UbiSqlConnection> _connections = new List<UbiSqlConnection>();

        private int _selectCount;
        private int _insertCount;
        private int _updateCount;
        private int _deleteCount;
        private bool _dirtyObjectsManagement;

        public UbiSqlConnection AllocDbConnection(SbfSqlConnectionInfo connectionInfo)
        {
            UbiSqlConnection cnx = null;
            List<UbiSqlConnection> expired = new List<UbiSqlConnection>();
            lock (_connections)
            {
                foreach (UbiSqlConnection candidate in _connections)
                {
                    if (candidate.IsInUse || !Equals(candidate.ConnectionInfo.PoolKey, connectionInfo.PoolKey))
                        continue;
                    if (candidate.InactivityDuration.Millis > MaxInactivityMillis)
                    {
                        expired.Add(candidate);
                        continue;
                    }
                    cnx = candidate;
                    cnx.UseCounter++;
                    break;
                }
                _connections.RemoveAll(expired.Contains);
            }
            foreach (UbiSqlConnection connection in expired)
                connection.Close();

            if (cnx == null)
            {
                cnx = new UbiSqlConnection(this, connectionInfo);
                cnx.UseCounter++;
                lock (_connections)
                    _connections.Add(cnx);
            }
            else
            {
                // Same pool key: only the descriptor (schema, table prefix) is swapped.
                cnx.ConnectionInfo = connectionInfo;
            }

            if (connectionInfo.UseDistributedCache)
                cnx.OpenSnapShotForReading();
            return cnx;
        }

        /// <summary>
        /// Takes a connection back, also one built with new (which is then closed). Work not
        /// committed is rolled back.
        /// </summary>
        public void ReleaseDbConnection(UbiSqlConnection cnx)
        {
            cnx.Rollback(false);
            bool close;
            lock (_connections)
            {
                cnx.UseCounter = 0;
                close = cnx.ExceptionCount > 0 || !_connections.Contains(cnx);
                if (close)
                    _connections.Remove(cnx);
            }
            if (close)
                cnx.Close();
        }

        /// <summary>
        /// Closes the free connections of the descriptor's pool key; those handed out leave the
        /// pool and are closed when taken back.
        /// </summary>
        public void CloseAllConnections(SbfSqlConnectionInfo connectionInfo)
        {
            List<UbiSqlConnection> removed;
            lock (_connections)
            {
                removed = _connections.FindAll(c => Equals(c.ConnectionInfo.PoolKey, connectionInfo.PoolKey));
                _connections.RemoveAll(removed.Contains);
            }
            foreach (UbiSqlConnection cnx in removed)
            {
                if (!cnx.IsInUse)
                    cnx.Close();
            }
        }

        public void LogQuery(string sql)
        {
            if (UbiSqlConnection.LogsEnabled)
                UbiLog.Info("Connections", "Query", sql);
        }

        public void IncrementSelectCount()
        {
            Interlocked.Increment(ref _selectCount);
        }

        public void IncrementInsertCount()
        {
            Interlocked.Increment(ref _insertCount);
        }

        public void IncrementUpdateCount()
        {
            Interlocked.Increment(ref _updateCount);
        }

        public void IncrementDeleteCount()
        {
            Interlocked.Increment(ref _deleteCount);
        }

        /// <summary>Records that the world of a cache uses the dirty objects feature.</summary>
        public void InitDirtyObjectsManagement()
        {
            _dirtyObjectsManagement = true;
        }
    }
}
