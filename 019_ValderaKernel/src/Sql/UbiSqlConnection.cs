using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.Interface;
using Valdera.Kernel.Sql.MonitorService;

namespace Valdera.Kernel.Sql
{
    /// <summary> Connection Wrapper to access a Database
	/// defined by a SbfDatabaseDefinition object
	///
	/// </summary>
    public sealed class UbiSqlConnection : UbiObject, IDisposable
    {
        private IDbTransaction _transaction;
        private SbfSqlConnectionInfo _connectionInfo;
        private static int _nextId;
        internal int Id;
        private UbiTimestamp _lastUsageDate = new UbiTimestamp();

        internal UbiSqlConnection(UbiSqlConnectionPool pool, SbfSqlConnectionInfo connectionInfo, bool initConnection)
        {
            // The pool is set before Init so that a failed connection still has an owner.
            this.SqlConnectionPool = pool;
            if (initConnection)
                this.Init(connectionInfo);
            // The Id comes from a shared static counter with no locking. It is assigned after
            // Init, so Init's logs cannot show it.
            this.Id = UbiSqlConnection._nextId++;
            if (UbiSqlConnection.LogsEnabled)
                UbiLog.Info("Connections", "Connection", "ctor(1) #" + this.Id + ", init = " + initConnection.ToString());
        }

        /// <summary> Constructor that directly establishes the connection to the database server</summary>
        public UbiSqlConnection(UbiSqlConnectionPool pool, SbfSqlConnectionInfo connectionInfo)
          : this(pool, connectionInfo, true)
        {
        }

        internal UbiSqlConnection(SbfSqlConnectionInfo connectionInfo, bool initConnection)
          : this(UbiSqlConnectionPool.Instance, connectionInfo, initConnection)
        {
        }

        /// <summary> Constructor that directly establishes the connection to the database server</summary>
        public UbiSqlConnection(SbfSqlConnectionInfo connectionInfo)
          : this(UbiSqlConnectionPool.Instance, connectionInfo)
        {
        }

        /// <summary> Constructor that directly establishes the connection to the database server</summary>
        public UbiSqlConnection(SbfSqlDialect dialect, string serverName, string databaseName, string login, string password)
          : this(new SbfSqlConnectionInfo(dialect, dialect.GetUrl(serverName, databaseName), login, password, (string) null))
        {
        }

        /// <summary>
        /// Every occurrence of the dialect password in the text becomes "&lt;Masked&gt;". Nothing
        /// is replaced when either string is empty.
        /// </summary>
        private string MaskPassword(string originalMessage)
        {
            if (!string.IsNullOrEmpty(originalMessage) && !string.IsNullOrEmpty(this.Dialect.Password))
                return originalMessage.Replace(this.Dialect.Password, "<Masked>");
            return originalMessage;
        }

        /// <summary> Generate new exception. Adds the database symbolic name to the</summary>
        /// <param name="message">usual database exception information
        /// message
        /// </param>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        /// </exception>
        private UbiException NewSqlException(string message)
        {
            // The connection string is masked before it goes into the message, so the password
            // never appears in exception text.
            return new UbiException("[" + this.Dialect.Name + ":" + this.MaskPassword(this.Connection.ConnectionString) + "] " + message);
        }

        /// <summary> Generate new exception. Adds the database symbolic name to the
        /// usual database exception information
        /// </summary>
        /// <param name="ex">
        /// Original exception
        /// </param>
        /// <param name="message">
        /// message
        /// </param>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        /// </exception>
        private UbiException NewSqlException(Exception ex, string message)
        {
            string fullMessage = "[" + this.Dialect.Name + ":" + this.MaskPassword(this.Connection.ConnectionString) + "] " + message;
            // SQL Server error numbers are appended so callers can tell driver errors apart from
            // the message text alone.
            if (ex is SqlException)
                fullMessage = fullMessage + ", sql error = " + ((SqlException) ex).Number;
            return new UbiException(ex, fullMessage);
        }

        /// <summary> Returns the underlying database connection object (advanced users only)</summary>
        public IDbConnection Connection { get; private set; }

        /// <summary> Returns the current database descriptor</summary>
        public SbfSqlDialect Dialect
        {
            get { return this._connectionInfo.Dialect; }
        }

        /// <summary> Returns the current database descriptor</summary>
        public SbfSqlConnectionInfo ConnectionInfo
        {
            get { return this._connectionInfo; }
            set { this.Init(value); }
        }

        /// <summary> Returns the current ConnectionExtender</summary>
        public ISbfConnectionExtender ConnectionExtender { get; private set; }

        /// <summary> Test if the connection is used in the getConnection loop or not</summary>
        internal bool IsInUse
        {
            // Greater than zero means at least one holder. The pool raises and lowers UseCounter.
            get { return this.UseCounter > 0; }
        }

        /// <summary>
        /// Maintained by the pool when the connection is handed out and taken back.
        /// </summary>
        internal int UseCounter { get; set; }

        /// <summary> Counter for exceptions encountered during retrieval operations on this
        /// connection. This is used to eventually discard the connection blindly
        /// avoiding pool overload..
        /// </summary>
        public int ExceptionCount { get; internal set; }

        /// <summary> Counter of total usage (i.e. "get" calls) since last return to the pool</summary>
        public int UsageCount { get; private set; }

        public void IncrementUsageCount()
        {
            ++this.UsageCount;
        }

        /// <summary> Specifies manual or autocommit. When off, commit and/or rollback operations should be handled
        /// by the client. It is particularly the case for the main sql connections. A setting of false provokes
        /// a call to BeginTransaction. There is no natural commit or rollback at the end of a connection </summary>
        public bool AutoCommit
        {
            set
            {
                // Switching mode disposes any pending transaction without committing it.
                // Uncommitted work is not kept when AutoCommit is set again.
                if (this._transaction != null)
                    this._transaction.Dispose();
                if (value)
                {
                    this._transaction = (IDbTransaction) null;
                }
                else
                {
                    // Snapshot isolation is used when the dialect uses the distributed cache.
                    // Otherwise the provider's default isolation level applies.
                    if (this.Dialect.UseDistributedCache)
                        this._transaction = this.Connection.BeginTransaction(IsolationLevel.Snapshot);
                    else
                        this._transaction = this.Connection.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// A failure to open the snapshot is logged and swallowed. The caller then continues
        /// without a transaction, and _transaction keeps whatever value it had before.
        /// </summary>
        internal void OpenSnapShotForReading()
        {
            if (UbiSqlConnection.LogsEnabled)
                UbiLog.Info("Connections", "Connection", "OpenSnapShotForReading #" + this.Id);
            try
            {
                this._transaction = this.Connection.BeginTransaction(IsolationLevel.Snapshot);
            }
            catch (Exception ex)
            {
                if (UbiSqlConnection.LogsEnabled)
                    UbiLog.Error("Connections", "Connection", "OpenSnapShotForReading #" + this.Id + " failed : " + UbiException.GetFullMessage(ex));
                else
                    UbiLog.Error("Connection", "OpenSnapShotForReading #" + this.Id + " failed : " + UbiException.GetFullMessage(ex));
                UbiLog.Exception(ex);
            }
        }

        /// <summary> Commit the current transaction </summary>
        public void Commit()
        {
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlCommit");
            // Commit requires an open transaction. _transaction is cleared only after a successful
            // commit, so after a failure the transaction is still held for a later Rollback.
            this._transaction.Commit();
            this._transaction.Dispose();
            this._transaction = (IDbTransaction) null;
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlCommit");
        }

        /// <summary> Rollback the current transaction if any</summary>
        public void Rollback()
        {
            this.Rollback(true);
        }

        /// <summary>
        /// updateStatistics only controls the performance counters. The rollback itself always
        /// runs.
        /// </summary>
        internal void Rollback(bool updateStatistics)
        {
            if (this._transaction == null)
            {
                if (UbiSqlConnection.LogsEnabled)
                    UbiLog.Info("Connections", "Connection", "Rollback #" + this.Id + " : no transaction");
            }
            else
            {
                if (UbiSqlConnection.LogsEnabled)
                    UbiLog.Info("Connections", "Connection", "Rollback #" + this.Id);
                if (updateStatistics)
                    UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlRollback");
                try
                {
                    // A failed rollback is only logged, never rethrown, so Close and the pool can
                    // always go on.
                    this._transaction.Rollback();
                }
                catch (Exception ex)
                {
                    if (UbiSqlConnection.LogsEnabled)
                        UbiLog.Error("Connections", "Connection", "Rollback #" + this.Id + " failed : " + ex.Message);
                }
                // Disposal and clearing happen even after a failed rollback, so the connection
                // never keeps a dead transaction.
                this._transaction.Dispose();
                this._transaction = (IDbTransaction) null;
                if (updateStatistics)
                    UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlRollback");
                if (!UbiSqlConnection.LogsEnabled)
                    return;
                UbiLog.Info("Connections", "Connection", "Rollback #" + this.Id + " done");
            }
        }

        /// <summary> Releases the SQL connection  held by the current LogiObject. Even if this call is not mandatory
        /// it is strongly recommended to call this method once the connection is no more in use by the client
        /// code.
        /// </summary>
        public void Release()
        {
            this.SqlConnectionPool.ReleaseDbConnection(this);
        }

        /// <summary> A connection can be discarded, when the client code knows it has
        /// become untrustworthy. The requested connection will be discarded later on when released.
        /// </summary>
        public void Discard()
        {
            // Raising ExceptionCount before release marks the connection for discarding when the
            // pool takes it back.
            ++this.ExceptionCount;
            this.SqlConnectionPool.ReleaseDbConnection(this);
        }

        /// <summary>
        /// Increments the select count.
        /// </summary>
        private void IncrementSelectCount()
        {
            // A connection without a pool still works; only the statistics are skipped.
            if (this.SqlConnectionPool == null)
                return;
            this.SqlConnectionPool.IncrementSelectCount();
        }

        /// <summary>
        /// Increments the count of inserts
        /// </summary>
        private void IncrementInsertCount()
        {
            if (this.SqlConnectionPool == null)
                return;
            this.SqlConnectionPool.IncrementInsertCount();
        }

        /// <summary>
        /// Increments the count of updates
        /// </summary>
        private void IncrementUpdateCount()
        {
            if (this.SqlConnectionPool == null)
                return;
            this.SqlConnectionPool.IncrementUpdateCount();
        }

        /// <summary>
        /// Increments the count of deletes
        /// </summary>
        private void IncrementDeleteCount()
        {
            if (this.SqlConnectionPool == null)
                return;
            this.SqlConnectionPool.IncrementDeleteCount();
        }

        /// <summary>
        /// Gets the SQL connection pool creator.
        /// </summary>
        /// <value>The SQL database manager creator.</value>
        internal UbiSqlConnectionPool SqlConnectionPool { get; private set; }

        internal void Close()
        {
            if (UbiSqlConnection.LogsEnabled)
                UbiLog.Info("Connections", "Connection", "Close #" + this.Id);
            try
            {
                // Close rolls back first, so any uncommitted work is lost when the pool closes the
                // connection.
                this.Rollback();
                if (this.Connection == null)
                    return;
                if (UbiSqlConnection.LogsEnabled)
                    UbiLog.Info("Connections", "Connection", "Dispose #" + this.Id);
                this.Connection.Dispose();
                this.Connection = (IDbConnection) null;
            }
            catch (Exception ex)
            {
                // Close never throws. Errors are logged and Connection may stay non-null when
                // disposal fails.
                UbiLog.Exception(ex);
            }
        }

        /// <summary>
        /// Disposing only hands the connection back to the pool. It does not close the database
        /// connection.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.SqlConnectionPool.ReleaseDbConnection(this);
        }

        /// <summary> Executes a SQL string without returning any information. Catches exception and logs them.
        /// Add a database information line to the exception. A failed request can generate an exception or not
        /// depending on the underlying database allowing or not Statement.executeQuery() when no data have been
        /// retrieved.
        ///
        /// </summary> <param name="sqlStr">sql string to execute
        /// </param>
        /// <returns>
        /// The number of affected rows.
        /// </returns>
        private int SqlExecuteNonQuery(string sqlStr, CommandType commandType)
        {
            this.SqlConnectionPool.LogQuery(sqlStr);
            this.UpdateLastUsageDate();
            // Statements starting with "##SPECIAL" are handled by the dialect, not sent as SQL.
            // Success always reports 1 affected row, so ExecuteSingle accepts them.
            if (sqlStr.StartsWith("##SPECIAL"))
            {
                try
                {
                    this.Dialect.ExecuteSpecialCommand(this, sqlStr);
                    return 1;
                }
                catch (Exception ex)
                {
                    // Counted failures feed ExceptionCount, which the pool uses to discard this
                    // connection.
                    ++this.ExceptionCount;
                    throw this.NewSqlException(ex, "Special SQL Command failed: " + sqlStr);
                }
            }
            else
            {
                using (IDbCommand command = this.Connection.CreateCommand())
                {
                    bool retry = true;
                    // Each failure is handed to the dialect. A non-null exception from the dialect
                    // ends the loop with an error. Otherwise its out flag decides whether to try
                    // again, up to MaxRequestRetry attempts.
                    for (int index = 0; retry && index < this.Dialect.MaxRequestRetry; ++index)
                    {
                        try
                        {
                            // Text, type, transaction and timeout are set again on every attempt.
                            // The dialect may have reset the connection or the transaction between
                            // tries.
                            command.CommandText = sqlStr;
                            command.CommandType = commandType;
                            command.Transaction = this._transaction;
                            if (this.Dialect.SupportsTimeoutSettings)
                                command.CommandTimeout = SbfCacheConfigContainer.SqlCommandTimeout;
                            return command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            bool flag;
                            Exception exception = this.Dialect.ProcessConnectionException(this, ex, sqlStr, index, out flag);
                            if (exception != null)
                            {
                                UbiLog.Log(UbiLog.SeverityEnum.Exception, "ExecuteQuery " + sqlStr, ex.Message);
                                ++this.ExceptionCount;
                                throw this.NewSqlException(exception, "SQL Query failed (" + index + ") : " + sqlStr);
                            }
                            retry = flag;
                        }
                    }
                }
                // Reached when MaxRequestRetry is zero, the attempts run out, or the dialect asks
                // for no retry without giving an exception. The inner exception is then null.
                throw this.NewSqlException((Exception) null, "The request failed : " + sqlStr);
            }
        }

        private int SqlExecuteNonQuery(string sqlStr)
        {
            return this.SqlExecuteNonQuery(sqlStr, CommandType.Text);
        }

        public void ExecuteSpecial(string sqlStr)
        {
            this.SqlExecuteNonQuery(sqlStr);
        }

        public void ExecuteStoredProcedure(string sqlStr)
        {
            this.SqlExecuteNonQuery(sqlStr, CommandType.StoredProcedure);
        }

        private void ExecuteSingle(string sqlStr)
        {
            int num = this.SqlExecuteNonQuery(sqlStr);
            if (num != 1)
            {
                // Exactly one affected row is the normal case. Zero rows always fails. More than
                // one row is accepted only when the dialect allows external triggers, which may
                // touch extra rows.
                if (num <= 1 || !this.Dialect.AllowsExternalTriggers)
                    throw this.NewSqlException(UbiSqlStrings.StatementUpdateCountError(sqlStr, num, 1));
            }
        }

        /// <summary> Typically used to validate a sql statement. Catches exception and logs them</summary>
        /// <param name="sqlStr">sql string to execute
        /// </param>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        ///
        /// Thrown when the number of modified rows is different from 1. Supported in order to validate statement in
        /// Gescodat.sql
        /// </exception>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        ///
        /// If execution fails
        /// </exception>
        public void ExecuteSingleRow(string sqlStr)
        {
            this.ExecuteSingle(sqlStr);
        }
        /// <summary> Typically used to validate a sql statement. Catches exception and logs them</summary>
        /// <param name="sqlStr">sql string to execute
        /// </param>
	    /// <returns>
        /// The number of affected rows.
        /// </returns>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        ///
        /// If execution fails
        /// </exception>
        public int ExecuteNonQuery(string sqlStr)
        {
            return this.SqlExecuteNonQuery(sqlStr);
        }
        /// <summary> Typically used to validate a sql statement. Catches exception and logs them</summary>
        /// <param name="command">command to execute
        /// </param>
	    /// <returns>
        /// The number of affected rows.
        /// </returns>
        /// <exception cref="Valdera.Kernel.Core.UbiException">
        ///
        /// If execution fails
        /// </exception>
        public int ExecuteNonQuery(IDbCommand command)
        {
            return this.SqlExecuteNonQuery(command);
        }

        /// <summary> Returns command information used to log an exception when dealing with IDbCommand instead
        /// of a plain string</summary>
        private static string FormatCommand(IDbCommand command)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(command.CommandText);
            // Parameter values are appended as their string form, so logged command text can
            // include the values that were bound.
            IDataParameterCollection parameters = command.Parameters;
            if (parameters != null && parameters.Count > 0)
            {
                stringBuilder.Append(", parameters=[");
                for (int index = 0; index < parameters.Count; ++index)
                {
                    if (index > 0)
                        stringBuilder.Append(", ");
                    // Parameters are accessed through IList, which the data provider collections
                    // implement.
                    IDataParameter dataParameter = (IDataParameter) ((IList) parameters)[index];
                    stringBuilder.Append(dataParameter.ParameterName);
                    stringBuilder.Append("=");
                    stringBuilder.Append(dataParameter.Value);
                }
                stringBuilder.Append("]");
            }
            return stringBuilder.ToString();
        }

        private void UpdateLastUsageDate()
        {
            // Updated on every execute, so the pool can measure idle time.
            this._lastUsageDate = new UbiTimestamp();
        }

        private int SqlExecuteNonQuery(IDbCommand command)
        {
            this.UpdateLastUsageDate();
            try
            {
                this.SqlConnectionPool.LogQuery(command.CommandText);
                return command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ++this.ExceptionCount;
                throw this.NewSqlException(ex, "SQL command failed: " + UbiSqlConnection.FormatCommand(command));
            }
        }

        private void ExecuteSingle(IDbCommand command)
        {
            int num = this.SqlExecuteNonQuery(command);
            if (num != 1)
            {
                // Same row-count rule as the string overload. The command and its parameter values
                // are formatted into the error text.
                if (num <= 1 || !this.Dialect.AllowsExternalTriggers)
                    throw this.NewSqlException(UbiSqlStrings.StatementUpdateCountError(UbiSqlConnection.FormatCommand(command), num, 1));
            }
        }

        public IDataReader ExecuteReader(string sqlStr)
        {
            this.UpdateLastUsageDate();
            try
            {
                // The command is disposed on return, but the reader stays open. The caller must
                // close it before running another reader on this connection.
                using (IDbCommand dbCommand = this.Connection.CreateCommand())
                {
                    dbCommand.CommandText = sqlStr;
                    dbCommand.Transaction = this._transaction;
                    if (this.Dialect.SupportsTimeoutSettings)
                        dbCommand.CommandTimeout = SbfCacheConfigContainer.SqlCommandTimeout;
                    IDataReader dataReader = dbCommand.ExecuteReader();
                    this.IncrementSelectCount();
                    return dataReader;
                }
            }
            catch (Exception ex)
            {
                ++this.ExceptionCount;
                throw this.NewSqlException(ex, "SQL command failed: " + sqlStr);
            }
        }

        /// <summary> Executes a sql string and return the first element of the query</summary>
        /// <returns>
        /// Returns a data reader positioned at the beginning of the output
        /// of the query.
        /// </returns>
        public UbiSqlResultSet ExecuteQuery(string sqlStr)
        {
            // Disposing the command does not close the reader already handed to UbiSqlResultSet.
            // The caller owns the result set and must dispose it.
            using (IDbCommand command = this.CreateCommand())
            {
                command.CommandText = sqlStr;
                return this.ExecuteQuery(command);
            }
        }

        public UbiSqlResultSet ExecuteQuery(IDbCommand command)
        {
            this.UpdateLastUsageDate();
            this.SqlConnectionPool.LogQuery(command.CommandText);
            bool flag = true;
            // Same retry protocol as SqlExecuteNonQuery. Only ExecuteReader is retried; the
            // command text and transaction are not reassigned between attempts.
            for (int index = 0; flag && index < this.Dialect.MaxRequestRetry; ++index)
            {
                try
                {
                    IDataReader dataReader = command.ExecuteReader();
                    this.IncrementSelectCount();
                    return new UbiSqlResultSet(dataReader, command.CommandText);
                }
                catch (Exception ex)
                {
                    bool retryConnexion;
                    Exception exception = this.Dialect.ProcessConnectionException(this, ex, command.CommandText, index, out retryConnexion);
                    if (exception != null)
                    {
                        UbiLog.Log(UbiLog.SeverityEnum.Exception, "ExecuteQuery " + command.CommandText, ex.Message);
                        ++this.ExceptionCount;
                        throw this.NewSqlException(exception, "SQL Query failed (" + index + ") #" + this.Id + " : " + command.CommandText);
                    }
                    flag = retryConnexion;
                }
            }
            // Thrown when no attempt succeeded and the dialect produced no exception to report.
            throw this.NewSqlException((Exception) null, "The request failed : " + command.CommandText);
        }

        /// <summary> Creates a database entry for a business object.
        /// </summary>
        /// <param name="bizlogInstance"> Object to be created
        /// </param>
        public void Insert(UbiBaseObject bizlogInstance)
        {
            this.Insert(bizlogInstance, (IDbCommand) null);
        }

        /// <summary> Creates a database entry for a business object.
        /// </summary>
        /// <param name="bizlogInstance"> Object to be created
        /// </param>
        public void Insert(UbiBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            using (SbfContext context = SbfContext.FromMainManager(bizlogInstance.MainManager))
            {
                UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlInsert");
                this.Insert(context, bizlogInstance, preparedCommand);
                UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlInsert");
            }
        }

        /// <summary> Creates a database entry for a business object.
        /// </summary>
        /// <param name="bizlogInstance"> Object to be created
        /// </param>.
        internal void Insert(SbfContext context, UbiBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlInsert");
            this.Insert(context, bizlogInstance, (IDbCommand) null);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlInsert");
        }

        /// <summary> Saves an already existing object.</summary>
        public void Update(UbiBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlUpdate");
            this.Update(bizlogInstance, (IDbCommand) null, (BitArray) null);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlUpdate");
        }

        /// <summary> Deletes an already existing object.</summary>
        public void Delete(UbiBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDelete");
            this.Delete(bizlogInstance, (IDbCommand) null);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDelete");
        }

        /// <summary> Deletes an already existing object if it exists.</summary>
        public bool TryDelete(UbiBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDelete");
            bool flag = this.TryDelete(bizlogInstance, (IDbCommand) null);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDelete");
            return flag;
        }

        /// <summary> A command for a statement whose values are bound as parameters.</summary>
        private IDbCommand CommandFor(string sql)
        {
            IDbCommand command = this.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        public IDbCommand CreateCommand()
        {
            IDbCommand command = this.Connection.CreateCommand();
            if (this.Dialect.SupportsTimeoutSettings)
                command.CommandTimeout = SbfCacheConfigContainer.SqlCommandTimeout;
            if (this._transaction != null)
                command.Transaction = this._transaction;
            return command;
        }

        /// <summary> Creates a database entry for use with <link  href="UbiBaseObject">UbiBaseObject</link> object (Bizlog wrapper
        /// for a given entry in a database)
        /// </summary>
        /// <param name="bizlogInstance"> Object to be created
        /// </param>
        /// <param name="preparedCommand"> SQL command that has been prepared to perform the database operation.
        /// </param>
        internal void Insert(SbfContext context, UbiBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            bizlogInstance.AssertBizlogLayer();
            string sqlStr;
            if (preparedCommand != null)
            {
                // For a prepared insert, parameter values are written starting at index 0 before
                // execution.
                bizlogInstance.PutSqlValues(context, this.Dialect, preparedCommand, 0, true, true);
                this.ExecuteSingle(preparedCommand);
            }
            else
            {
                // Without a prepared command, the insert SQL is generated from the factory with
                // the current context.
                // The statement takes its values as parameters, bound as for a prepared command.
                sqlStr = bizlogInstance.GetFactory().SqlGetInsertString(context, this.Dialect, bizlogInstance);
                this.Insert(context, bizlogInstance, this.CommandFor(sqlStr));
                return;
            }
            this.IncrementInsertCount();
            // Dirty flags are reset only after the single-row check has passed, so a failed insert
            // leaves the object dirty.
            bizlogInstance.BizlogContext.ResetDirty();
        }

        /// <summary> Updates an object in the database. Updates only the properties that have been modified, there observing
        /// requests from the user</summary>
        /// <param name="bizlogInstance">object to update
        /// </param>
        /// <param name="preparedCommand"> SQL command (update) prepared with all expected parameters. It is up to
        /// the client to manage the count of expected parameter and their meaning. This command may be null in which case
        /// an ad hoc command is prepared on the fly.
        /// </param>
        /// <param name="props"> Specifies which  properties have been actually modified</param>
        internal void Update(UbiBaseObject bizlogInstance, IDbCommand preparedCommand, BitArray props)
        {
            bizlogInstance.AssertBizlogLayer();
            if (preparedCommand != null)
            {
                // Prepared update parameters come first for the modified properties, selected by
                // props. The key values follow, starting at the index returned by the first call.
                // This matches "SET ... WHERE key = ..." ordering.
                int valueIndex = bizlogInstance.PutSqlValues(this.Dialect, preparedCommand, 0, false, true, props);
                bizlogInstance.PutSqlValues(this.Dialect, preparedCommand, valueIndex, true, false, (BitArray) null);
                this.ExecuteSingle(preparedCommand);
            }
            else
            {
                string sqlStr = bizlogInstance.GetFactory().SqlGetUpdateString(this.Dialect, bizlogInstance, props);
                // A null update string means nothing to write. No statement runs, yet the update
                // counter still increases and dirty flags are reset.
                if (sqlStr != null)
                {
                    this.Update(bizlogInstance, this.CommandFor(sqlStr), props);
                    return;
                }
            }

            this.IncrementUpdateCount();
            bizlogInstance.BizlogContext.ResetDirty();
        }

        /// <summary> Deletes an object from the database.
        /// </summary>
        /// <param name="bizlogInstance">object to delete
        /// </param>
        /// <param name="preparedCommand"> SQL command that has been prepared to perform the database operation.
        /// </param>
        public void Delete(UbiBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            bizlogInstance.AssertBizlogLayer();
            if (preparedCommand != null)
            {
                // With a primary key, only key values are bound. Without one, all values are bound
                // to identify the row.
                bool hasPrimaryKey = bizlogInstance.GetFactory().PrimaryKey != null;
                bizlogInstance.PutSqlValues(this.Dialect, preparedCommand, 0, hasPrimaryKey, !hasPrimaryKey);
                this.ExecuteSingle(preparedCommand);
            }
            else
            {
                string sqlStr = bizlogInstance.GetFactory().SqlGetDeleteString(this.Dialect, bizlogInstance);
                this.Delete(bizlogInstance, this.CommandFor(sqlStr));
                return;
            }
            this.IncrementDeleteCount();
        }

        /// <summary> Deletes an object from the database if it exists.
        /// </summary>
        /// <param name="bizlogInstance">object to delete
        /// </param>
        /// <param name="preparedCommand"> SQL command that has been prepared to perform the database operation.
        /// </param>
        public bool TryDelete(UbiBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            bizlogInstance.AssertBizlogLayer();
            int num;
            if (preparedCommand != null)
            {
                bool primaryKey = bizlogInstance.GetFactory().PrimaryKey != null;
                bizlogInstance.PutSqlValues(this.Dialect, preparedCommand, 0, primaryKey, !primaryKey);
                // Unlike Delete, no single-row check is made. Zero rows is a normal result here.
                num = this.SqlExecuteNonQuery(preparedCommand);
            }
            else
            {
                string sqlStr = bizlogInstance.GetFactory().SqlGetDeleteString(this.Dialect, bizlogInstance);
                return this.TryDelete(bizlogInstance, this.CommandFor(sqlStr));
            }
            // Counted even when no row was deleted.
            this.IncrementDeleteCount();
            // True only when exactly one row went. Zero, or more than one because of triggers,
            // gives false.
            return num == 1;
        }

        /// <summary> Deletes all the rows of the table of a given Bizlog persistent class</summary>
        /// <param name="cache">
        /// The cache where the table is implemented
        /// </param>
        /// <param name="factory">
        /// Persistent class
        /// </param>
        public void DeleteAll(UbiCache cache, UbiBaseObject.Factory factory)
        {
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDeleteAll");
            // The whole table is emptied with no condition, inside the current transaction if
            // there is one.
            this.SqlExecuteNonQuery("DELETE FROM " + this.GetTableName(factory, Dialect.HasExtraColumns()));
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDeleteAll");
        }

        /// <summary> For advanced used only.
        ///
        /// Runs the query described by the query context.
        ///
        ///
        /// Insert, Delete, Updates use the same technique (but through different API)
        /// </summary>
        /// <param name="query">
        /// query context
        /// </param>
        /// <returns> Data reader on the result set
        /// </returns>
        public UbiSqlResultSet GetQueryStatement(SbfQueryContext query)
        {
            string queryString = SbfSqlBuilder.SqlGetQueryString(query);
            // A parametrised where clause builds its own command with bound values. Otherwise the
            // plain text is run.
            if (query.SqlWhereClauseWithParam != null)
                return this.ExecuteQuery(query.SqlWhereClauseWithParam.CreateCommand(this, queryString));
            return this.ExecuteQuery(queryString);
        }

        /// <summary> For advanced used only.
        ///
        /// Runs a query on a persistent class restricted by a where clause.
        ///
        ///
        /// Insert, Delete, Updates use the same technique (but through different API)
        /// </summary>
        /// <param name="cache">
        /// Cache where to run the query
        /// </param>
        /// <param name="factory">
        /// Persistent class of the management object
        /// </param>
        /// <param name="sqlWhereClause">
        /// The where clause
        /// </param>
        /// <returns> Data reader on the result set
        /// </returns>
        public UbiSqlResultSet GetQueryStatement(UbiCache cache, UbiBaseObject.Factory factory, string sqlWhereClause)
        {
            using (SbfContext context = SbfContext.FromMainManager(cache.MainManager))
            {
                return this.GetQueryStatement(context.QueryContext.SetMainFactory(factory).SetSqlWhereClause(new SbfSqlParametrizedStatement(sqlWhereClause)).SetUseDistributedCache(cache.UseDistributedCache).SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database));
            }
        }

        /// <summary> Queries an entire table and return the result in a  Collection</summary>
        /// <param name="cache">
        /// The cache where the table is implemented
        /// </param>
        /// <param name="factory">
        /// Persistent class
        /// </param>
        /// <param name="sqlCondition">
        /// Where clause, without the 'where' string
        /// </param>
        /// <returns> A vector of objects of type any derived from the 'factory'
        /// </returns>
        public UbiArrayList QueryVector(UbiCache cache, UbiBaseObject.Factory factory, string sqlCondition)
        {
            UbiArrayList ubiArrayList = new UbiArrayList();
            using (UbiSqlResultSet queryStatement = this.GetQueryStatement(cache, factory, sqlCondition))
            {
                while (queryStatement.MoveNext())
                    ubiArrayList.Add(factory.NewInstance(cache, this.Dialect, queryStatement));
            }
            return ubiArrayList;
        }

        internal void FillCollection(SbfQueryContext query, string sqlStr, UbiCollection builder)
        {
            using (IDbCommand command = this.CreateCommand())
            {
                command.CommandText = sqlStr;
                this.FillCollection(query, command, builder);
            }
        }

        /// <summary> Fills a Collection in the associated cache with a query. Warning, the collection may
        /// complain if other objects are in it.</summary>
        /// <param name="query"> Query request built by the caller
        /// </param>
        /// <param name="command">SQL command prepared with the criterias/parameters
        /// </param>
        /// <param name="builder">collection to fill
        /// </param>
        internal void FillCollection(SbfQueryContext query, IDbCommand command, UbiCollection builder)
        {
            // The commit tick is read before the query, so new instances are stamped with the
            // cache state seen when loading started.
            long lastCommitTick = query.MainManager.Cache.LastCommitTick;
            using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(command))
            {
                while (ubiSqlResultSet.MoveNext())
                {
                    UbiBaseObject ubiBaseObject;
                    // A null PropertiesToQuery loads all persistent properties. Otherwise only the
                    // listed ones are loaded.
                    if (query.PropertiesToQuery == null)
                        ubiBaseObject = query.MainFactory.NewInstance(query.MainManager.Cache, this.Dialect, ubiSqlResultSet, lastCommitTick);
                    else
                        ubiBaseObject = query.MainFactory.NewInstance(query.MainManager.Cache, this.Dialect, ubiSqlResultSet, query.PropertiesToQuery, lastCommitTick);
                    // Objects loaded outside the instance cache are made read-only so they cannot
                    // be saved back.
                    if (!query.UseInstanceCache)
                        ubiBaseObject.IsReadOnly = true;
                    ubiBaseObject.RelationsAreAllowed = query.RelationsAreAllowed;
                    builder.Add((object) ubiBaseObject);
                }
            }
        }

        /// <summary> Fills a Collection in the associated cache with a query. Warning, the collection may
        /// complain if other objects are in it.</summary>
        /// <param name="query"> Query request built by the caller
        /// </param>
        /// <param name="builder">collection to fill
        /// </param>
        internal void FillCollection(SbfQueryContext query, UbiCollection builder)
        {
            string sqlStr = SbfSqlBuilder.SqlGetQueryString(query);
            this.FillCollection(query, sqlStr, builder);
        }

        /// <summary> Fills a Collection in the associated cache with the content of a database.
        /// Warning, the collection may complain if other objects are in it.
        /// </summary>
        /// <param name="cache"> Cache where to apply the fill operation.
        /// </param>
        /// <param name="builder"> Collection to fill with the content of the database
        /// </param>
        public void FillCollection(UbiCache cache, UbiCollection builder)
        {
            using (SbfContext context = SbfContext.FromMainManager(cache.MainManager))
            {
                context.QueryContext.SetUseDistributedCache(cache.UseDistributedCache);
                // The element type of the collection decides which table is queried. It must be a
                // factory or the cast fails.
                this.FillCollection(context.QueryContext.SetMainFactory((UbiBaseObject.Factory) builder.ElementDomain), builder);
            }
        }

        /// <summary> Fills a Collection with a query</summary>
        /// <param name="cache">cache to use</param>
        /// <param name="queryString">SQL query string</param>
        /// <param name="markerBuilder">writes values in the Marker instance</param>
        /// <param name="builder">collection to fill</param>
        internal void QueryMarkersFromDatabase(UbiCache cache, string queryString, SbfMarkerBuilder markerBuilder, UbiCollection builder)
        {
            using (IDbCommand command = this.CreateCommand())
            {
                command.CommandText = queryString;
                this.QueryMarkersFromDatabase(cache, command, markerBuilder, builder);
            }
        }

        /// <summary> Fills a Collection with a query</summary>
        /// <param name="cache">cache to use</param>
        /// <param name="command">SQL command to execute</param>
        /// <param name="markerBuilder">writes values in the Marker instance</param>
        /// <param name="builder">collection to fill</param>
        internal void QueryMarkersFromDatabase(UbiCache cache, IDbCommand command, SbfMarkerBuilder markerBuilder, UbiCollection builder)
        {
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlQuery");
            // One monitor checkpoint times the whole query, and it is closed three times below
            // under different counters.
            SbfMonitorCk monitorCk = SbfSqlMonitorService.Instance.StartMonitorSection();
            using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(command))
            {
                try
                {
                    SbfSqlDialect dialect = this.Dialect;
                    while (ubiSqlResultSet.MoveNext())
                    {
                        SbfMarker sbfMarker = markerBuilder.InitMarkerFromSql(cache, dialect, ubiSqlResultSet);
                        builder.Add((object) sbfMarker);
                    }
                }
                catch (Exception ex)
                {
                    // The performance section is closed here because the normal close after the
                    // loop is never reached on error.
                    UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
                    throw this.NewSqlException(ex, "Query failed: " + command.CommandText);
                }
            }
            SbfSqlMonitorService.Instance.EndMonitorSection(monitorCk, SbfSqlMonitorService.Instance.Get, 1);
            // Rows loaded are counted from builder.Count, which includes items already in the
            // collection.
            SbfCacheMonitorService.Instance.EndMonitorSection(monitorCk, SbfCacheMonitorService.Instance.SqlObjectLoad, builder.Count);
            SbfCacheMonitorService.Instance.EndMonitorSection(monitorCk, SbfCacheMonitorService.Instance.QueryMarkers, 1);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
        }

        /// <summary> Fills a Collection with a query</summary>
        /// <param name="cache">cache to use</param>
        /// <param name="queryString">SQL query string</param>
        /// <param name="builder">collection to fill</param>
        public void Query(UbiCache cache, string queryString, UbiCollection builder)
        {
            UbiBaseObject.Factory factory = (UbiBaseObject.Factory) builder.ElementDomain;
            // The element type of the collection supplies both the factory and the full property
            // list.
            this.Query(cache, queryString, builder, factory, factory.Properties);
        }

        /// <summary> Fills a Collection with a query</summary>
        /// <param name="cache">cache to use</param>
        /// <param name="factory">type of objects</param>
        /// <param name="queryString">SQL query string</param>
        /// <param name="builder">collection to fill</param>
        internal void Query(UbiCache cache, string queryString, UbiCollection builder, UbiBaseObject.Factory factory, UbiProperty[] properties)
        {
            using (IDbCommand command = this.CreateCommand())
            {
                command.CommandText = queryString;
                this.Query(cache, command, builder, factory, properties);
            }
        }

        /// <summary> Fills a Collection with a query</summary>
        /// <param name="cache">cache to use</param>
        /// <param name="command">SQL command to execute</param>
        /// <param name="builder">collection to fill</param>
        /// <param name="factory">type of objects</param>
        /// <param name="properties">list of requested properties (null means all the persitent properties)</param>
        internal void Query(UbiCache cache, IDbCommand command, UbiCollection builder, UbiBaseObject.Factory factory, UbiProperty[] properties)
        {
            UbiCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlQuery");
            // Captured before execution, as in FillCollection.
            long lastCommitTick = cache.LastCommitTick;
            SbfMonitorCk monitorCk = SbfSqlMonitorService.Instance.StartMonitorSection();
            using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(command))
            {
                try
                {
                    while (ubiSqlResultSet.MoveNext())
                    {
                        UbiBaseObject ubiBaseObject = factory.NewInstance(cache, this.Dialect, ubiSqlResultSet, properties, lastCommitTick);
                        builder.Add((object) ubiBaseObject);
                    }
                }
                catch (Exception ex)
                {
                    UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
                    throw this.NewSqlException(ex, "Query failed: " + command.CommandText);
                }
            }
            SbfSqlMonitorService.Instance.EndMonitorSection(monitorCk, SbfSqlMonitorService.Instance.Get, 1);
            SbfCacheMonitorService.Instance.EndMonitorSection(monitorCk, SbfCacheMonitorService.Instance.ResolveMarkers, 1);
            // As above, builder.Count includes items that were already in the collection.
            SbfCacheMonitorService.Instance.EndMonitorSection(monitorCk, SbfCacheMonitorService.Instance.SqlObjectLoad, builder.Count);
            UbiCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
        }

        /// <summary> Request the database to return  result iterator ordered by primary key</summary>
        /// <param name="cache">cache where to insert the objects</param>
        /// <param name="factory">persistent object type</param>
        /// <param name="sqlCondition">sql where clause</param>
        /// <returns>
        /// an iterator managed in streaming (i.e. objects are instanciated by batch)
        /// </returns>
        [Obsolete("Méthode obsolète, il faut utiliser les filtres paramétrés")]
        public UbiIterator SelectSorted(UbiCache cache, UbiBaseObject.Factory factory, string sqlCondition)
        {
            return this.SelectSorted(cache, factory, new SbfSqlParametrizedStatement(sqlCondition));
        }

        /// <summary> Request the database to return  result iterator ordered by primary key</summary>
        /// <param name="cache">cache where to insert the objects</param>
        /// <param name="factory">persistent object type</param>
        /// <param name="sqlCondition">sql where clause with parameter commands</param>
        /// <returns>
        /// an iterator managed in streaming (i.e. objects are instanciated by batch)
        /// </returns>
        public UbiIterator SelectSorted(UbiCache cache, UbiBaseObject.Factory factory, SbfSqlParametrizedStatement sqlCondition)
        {
            // A missing condition becomes an empty parametrised statement, so the command creation
            // below always has an object.
            if (sqlCondition == null)
                sqlCondition = SbfSqlParametrizedStatement.Create((SbfBaseMainManager) cache.MainManager);
            using (SbfContext context = SbfContext.FromMainManager(cache.MainManager))
            {
                string sql = factory.SqlGetSortedQueryString(this.Dialect, context.QueryContext.SetMainFactory(factory).SetSqlWhereClause(sqlCondition).SetQueryTarget(SbfQueryContext.QueryTargetEnum.Database).SetUseDistributedCache(cache.UseDistributedCache));
                // The result set is not disposed here. It stays open inside the returned iterator,
                // which streams the rows.
                UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(sqlCondition.CreateCommand(this, sql));
                return (UbiIterator) new UbiSqlIterator(this.Dialect, cache, factory, ubiSqlResultSet);
            }
        }

        /// <summary> Returns the count of the elements in a table. Supports inheritance. </summary>
        /// <param name="cache">
        /// containing the class (and its subclasses)
        /// </param>
        /// <param name="factory">
        /// Persistent class
        /// </param>
        /// <param name="sqlCondition">
        /// The Where clause
        /// </param>
        public int SelectCount(UbiCache cache, UbiBaseObject.Factory factory, SbfSqlParametrizedStatement sqlCondition)
        {
            // Abstract classes have no table of their own, so the count is the sum over the
            // subclasses with the same condition. With no subclasses the result is 0.
            if (factory.IsAbstract)
            {
                int num = 0;
                foreach (UbiBaseObject.Factory factory1 in factory.GetAllSubclasses())
                    num += this.SelectCount(cache, factory1, sqlCondition);
                return num;
            }
            string fullTableName = this.GetTableName(factory, this.Dialect.HasExtraColumns());
            string firstColName = factory.SqlGetFirstColumnName(this.Dialect, cache);
            // Cache and original-table conditions are merged into the local sqlCondition only,
            // through ref. The caller's statement variable is not replaced.
            SbfSqlBuilder.SqlCombineCacheConditions(cache, factory, ref sqlCondition);
            SbfSqlBuilder.SqlCombineOriginalTableJoin(factory, ref sqlCondition, this.Dialect.HasExtraColumns());
            return this.SelectCount(cache, factory, fullTableName, firstColName, sqlCondition);
        }

        /// <summary> Returns the count of the elements in a table. Supports inheritance. </summary>
        /// <param name="cache">
        /// containing the class (and its subclasses)
        /// </param>
        /// <param name="factory">
        /// Persistent class
        /// </param>
        /// <param name="sqlCondition">
        /// The Where clause
        /// </param>
        [Obsolete("Méthode obsolète, il faut utiliser les filtres paramétrés")]
        public int SelectCount(UbiCache cache, UbiBaseObject.Factory factory, string sqlCondition)
        {
            SbfSqlParametrizedStatement whereClause = (SbfSqlParametrizedStatement) null;
            if (!string.IsNullOrEmpty(sqlCondition))
                whereClause = new SbfSqlParametrizedStatement(sqlCondition);
            return this.SelectCount(cache, factory, whereClause);
        }

        private int SelectCount(UbiCache cache, UbiBaseObject.Factory factory, string tableName, string firstColName, SbfSqlParametrizedStatement sqlCondition)
        {
            string sqlStr = (string) null;
            string countString = this.Dialect.CountString;
            if (countString != null)
            {
                // The dialect's optimised count is tried only when there is no condition. A null
                // result falls back to a normal count query.
                if (sqlCondition == null || string.IsNullOrEmpty(sqlCondition.Text))
                    sqlStr = this.Dialect.GetOptimizedCount(factory, tableName);
                if (sqlStr == null)
                {
                    string clause = sqlCondition == null ? (string) null : sqlCondition.Text;
                    sqlStr = this.Dialect.GetSqlQueryString(countString, this.Dialect.GetSqlFromClause(cache.UseDistributedCache, this.Dialect.BracketName(tableName)), clause, (string) null);
                }
                if (sqlCondition == null)
                {
                    using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(sqlStr))
                    {
                        // A count query returns one row, and column 0 holds the count.
                        ubiSqlResultSet.MoveNext();
                        return ubiSqlResultSet.GetInt(0);
                    }
                }
                else
                {
                    using (IDbCommand command = sqlCondition.CreateCommand(this, sqlStr))
                    {
                        using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(command))
                        {
                            ubiSqlResultSet.MoveNext();
                            return ubiSqlResultSet.GetInt(0);
                        }
                    }
                }
            }
            else
            {
                // Without a count expression, only the first column is selected and the rows are
                // counted on the client. For example, 3 rows returned gives 3.
                string clause = sqlCondition == null ? (string) null : sqlCondition.Text;
                sqlStr = this.Dialect.GetSqlQueryString(this.Dialect.BracketName(firstColName), this.Dialect.GetSqlFromClause(cache.UseDistributedCache, this.Dialect.BracketName(tableName)), clause, (string) null);
                if (sqlCondition == null)
                {
                    using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(sqlStr))
                    {
                        int num = 0;
                        while (ubiSqlResultSet.MoveNext())
                            ++num;
                        return num;
                    }
                }
                else
                {
                    using (IDbCommand command = sqlCondition.CreateCommand(this, sqlStr))
                    {
                        using (UbiSqlResultSet ubiSqlResultSet = this.ExecuteQuery(command))
                        {
                            int num = 0;
                            while (ubiSqlResultSet.MoveNext())
                                ++num;
                            return num;
                        }
                    }
                }
            }
        }

        private int SelectCount(UbiCache cache, UbiBaseObject.Factory factory, string tableName, string firstColName, string sqlCondition)
        {
            SbfSqlParametrizedStatement whereClause = (SbfSqlParametrizedStatement) null;
            if (!string.IsNullOrEmpty(sqlCondition))
                whereClause = new SbfSqlParametrizedStatement(sqlCondition);
            return this.SelectCount(cache, factory, tableName, firstColName, whereClause);
        }

        internal string GetTableName(UbiBaseObject.Factory factory, bool prefixed)
        {
            return factory.GetTableName(this.ConnectionInfo, prefixed);
        }

        /// <summary> Check if a given Bizlog object table is in the database</summary>
        /// <param name="cache">
        /// Cache to use. The underlying main manager will be used to retrieve the connection. Only main managers can be specified.
        /// </param>
        /// <param name="factory">
        /// Factory of the desired class (to access where the table is stored)
        /// </param>
        /// <param name="tableName">
        /// Name of the table in the database
        /// </param>
        /// <returns>
        /// true if table in the database
        /// </returns>
        internal bool HasTable(UbiCache cache, UbiBaseObject.Factory factory, out string tableName)
        {
            tableName = this.GetTableName(factory, this.Dialect.HasExtraColumns());
            return this.HasTable(tableName);
        }

        /// <summary> Check if a given Bizlog object table is in the database</summary>
        /// <param name="cache">
        /// Cache to use. The underlying main manager will be used to retrieve the connection. Only main managers can be specified.
        /// </param>
        /// <param name="factory">
        /// Factory of the desired class (to access where the table is stored)
        /// </param>
        /// <returns>
        /// true if table in the database
        /// </returns>
        public bool HasTable(UbiCache cache, UbiBaseObject.Factory factory)
        {
            string tableName;
            return this.HasTable(cache, factory, out tableName);
        }

        /// <summary> Check if a given table exists in the database</summary>
        /// <param name="name">
        /// Name of the table to verify
        /// </param>
        /// <returns>
        /// true if it exists
        /// </returns>
        public bool HasTable(string name)
        {
            return this.ConnectionInfo.HasTable(this, name);
        }

        internal void ResetTableNames()
        {
            this.ConnectionInfo.ResetTableNames();
        }

        /// <summary> Returns the table name based on a full name that may contain owner qualifier</summary>
        /// <param name="fullTableName">
        /// Name of the table, possibly qualified with owner
        /// </param>
        /// <returns>
        /// the table name without the owner qualifier
        /// </returns>
        internal string GetTableName(string fullTableName)
        {
            string str = fullTableName;
            // Everything up to the first dot is dropped. "dbo.Clients" gives "Clients", "a.b.c"
            // gives "b.c", and a name with no dot comes back unchanged.
            int num = fullTableName.IndexOf('.');
            if (num >= 0)
                str = fullTableName.Substring(num + 1);
            return str;
        }

        /// <summary> Initializes a database connection from information passed as arguments.
        /// A connection specifies both the target database server and a Schema
        ///
        /// </summary> <param name="connectionInfo">Connection information (url depending on the SQL database driver, login and password)
        /// </param>
        internal void Init(SbfSqlConnectionInfo connectionInfo)
        {
            // Calling Init with null when nothing was set before does nothing. A null argument
            // once a descriptor exists is not guarded here.
            if (this._connectionInfo == null && connectionInfo == null)
                return;
            if (this._connectionInfo != null)
            {
                // Same pool key means the same server and credentials, so the open connection is
                // kept and only the descriptor object is swapped. No reconnection happens and no
                // context switch is counted.
                if (connectionInfo.PoolKey == this._connectionInfo.PoolKey)
                {
                    this._connectionInfo = connectionInfo;
                    return;
                }
                UbiCachePerfMonitor.IncrementNumberOfSqlConnectionsContextSwitchCount();
                if (this.Connection != null)
                    this.Connection.Close();
            }
            // The raw URL is kept for ParseDatabaseUrl and the error messages. The trimmed copy is
            // only used to choose the driver.
            string url = connectionInfo.Url;
            string login = connectionInfo.Login;
            string password = connectionInfo.Password;
            this._connectionInfo = connectionInfo;
            try
            {
                string trimmedUrl = UbiString.Trim(url);
                // The text before the first ':' names the driver, for example "SqlClient:Data
                // Source=srv;Initial Catalog=db" gives driver "SqlClient". A URL with no ':' goes
                // straight to the dialect's own connection factory.
                int startIndex = trimmedUrl.IndexOf(':');
                if (startIndex >= 0)
                {
                    string driver = trimmedUrl.Substring(0, startIndex);
                    string connectionString = trimmedUrl.Substring(startIndex + 1);
                    if (string.Compare(driver, "jdbc", true, CultureInfo.InvariantCulture) == 0)
                    {
                        // The JDBC form must be "jdbc:odbc:<dsn>". The 5 skipped characters are
                        // the length of "odbc:", so "jdbc:odbc:Compta" gives the data source name
                        // "Compta".
                        UbiCore.Assert(connectionString.StartsWith("odbc:", StringComparison.InvariantCultureIgnoreCase));
                        connectionInfo.DbName = connectionString.Substring(5);
                        this.Connection = SbfSqlDialect.CreateConnection(connectionString.Substring(5), login, password);
                    }
                    else
                    {
                        // Every later fragment is appended as "key=value;", so the base string
                        // must end with a separator first.
                        if (!connectionString.EndsWith(";"))
                            connectionString += ";";
                        // For OleDb the provider and the user are always appended. The database
                        // password clause is added only when a password is given.
                        if (string.Compare(driver, "OleDb", true, CultureInfo.InvariantCulture) == 0)
                        {
                            string providerString = connectionString + "Provider=Microsoft.Jet.OLEDB.4.0;";
                            string oleDbString = providerString + "User ID=" + login + ";";
                            if (!string.IsNullOrEmpty(password))
                                oleDbString = oleDbString + "Jet OLEDB:Database Password=" + password + ";";
                            connectionString = oleDbString;
                        }
                        else if (string.IsNullOrEmpty(login) || login == "<missing>")
                        {
                            if (string.Compare(driver, "SqlClient", true) == 0)
                                connectionString += "Integrated Security=SSPI;";
                        }
                        else
                        {
                            connectionString = connectionString + " user id=" + login + ";";
                            if (!string.IsNullOrEmpty(password))
                                connectionString = connectionString + " password=" + password + ";";
                        }
                        // Driver names are compared case-insensitively, so "sqlclient:" and
                        // "SqlClient:" are equivalent.
                        if (string.Compare(driver, "SqlClient", true) == 0)
                        {
                            this.Connection = new SqlConnection(connectionString);
                            this.Connection.Open();
                        }
                        else if (string.Compare(driver, "SqlCompact", true) == 0)
                        {
                            // SqlCompact takes its password quoted and appended after any login
                            // clause added above.
                            if (!string.IsNullOrEmpty(password))
                                connectionString = connectionString + " password='" + password + "';";
                            this.Connection = SbfSqlDriversManager.Instance.SqlServerCE.CreateConnection(connectionString);
                            this.Connection.Open();
                        }
                        else if (string.Compare(driver, "OleDb", true) == 0)
                        {
                            this.Connection = new OleDbConnection(connectionString);
                            this.Connection.Open();
                        }
                        else if (string.Compare(driver, "Azure", true) == 0)
                        {
                            // An Azure database is reached as a SQL Server one, with the driver's extender.
                            this.ConnectionExtender = SbfSqlDriversManager.Instance.Azure.CreateConnectionExtender(this);
                            this.Connection = new SqlConnection(connectionString);
                            this.Connection.Open();
                        }
                        else
                            throw new UbiException("unknown driver: " + driver);
                    }
                }
                else
                    this.Connection = SbfSqlDialect.CreateConnection(trimmedUrl, login, password);
                // URL parsing runs only after the connection is open, so a dialect can fill
                // descriptor fields from the URL of a connection that works.
                if (connectionInfo.Dialect != null)
                    connectionInfo.Dialect.ParseDatabaseUrl(url, connectionInfo);
                // Dialect-specific session setup needs the opened Connection. It must stay after
                // the driver branches.
                this.Dialect.InitConnection(this);
            }
            catch (Exception ex)
            {
                // A recognised driver message replaces the original exception, so the user sees
                // the readable text alone. Otherwise the original is kept as the inner exception
                // and the password is shown as "<masked>".
                string str = UbiSqlConnection.TranslateConnectionError(ex, url);
                if (str != null)
                    throw new UbiException(str);
                throw new UbiException(ex, UbiSqlStrings.DatabaseOdbcError(url, "<masked>"));
            }
        }

        /// <summary> Returns the time delay since last DB access based on this connection</summary>
        internal UbiDuration InactivityDuration
        {
            // Time since the last statement on this connection, compared with the current
            // timestamp.
            get { return new UbiTimestamp() - this._lastUsageDate; }
        }

        /// <summary> Process the exceptions to transfer some of them into user presentable messages.
        /// SqlConnection methods call this routine to process the exceptions descriptions.</summary>
        /// <param name="e">The exception that might correspond to some user known situation to manage specifically
        /// </param>
        /// <returns>
        /// null if the exception could not be translated. Otherwise returns a message that can be displayed to the user.
        /// </returns>
        public static string TranslateConnectionError(Exception e)
        {
            return UbiSqlConnection.TranslateConnectionError(e, (string) null);
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Any "ERROR [HY000]" message that
        /// matches none of its inner texts still returns the InvalidSouche message, so the checks
        /// after that block never see HY000 errors.
        /// </summary>
        public static string TranslateConnectionError(Exception e, string arg0)
        {
            string fullMessage = UbiException.GetFullMessage(e);
            // An exception with no message text is reported as untranslatable, and it is not
            // logged.
            if (string.IsNullOrEmpty(fullMessage))
                return (string) null;
            // Every translatable exception is logged before matching, whether or not a message is
            // found.
            UbiLog.Exception(e);
            if (fullMessage.IndexOf("provider: TCP Provider") >= 0)
                return UbiSqlStringsBase.TCPProviderError;
            if (fullMessage.IndexOf("ERROR [HY000]") >= 0)
            {
                if (fullMessage.IndexOf("Record is locked", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    return UbiSqlStringsBase.RecordIsLockedError;
                if (fullMessage.IndexOf("Le compte analytique n'existe pas dans le plan affaire", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    return "Vérifiez que le code affaire de votre client en compte est bien référencé dans votre plan analytique.";
                if (fullMessage.IndexOf("Mauvaise longueur de page poubelle", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    return UbiSqlStringsBase.DatabaseCorruptedWithTrashMessage;
                return UbiSqlStringsBase.InvalidSouche;
            }
            if (fullMessage.IndexOf("[Simba ODBC Driver][CBase]Accès refusé") >= 0 || fullMessage.IndexOf("ERROR [42000]") >= 0)
                return UbiSqlStrings.DatabaseBusyError;
            if (fullMessage.IndexOf("ERROR [08001]") >= 0)
                return UbiSqlStringsBase.LoginPasswordIncorrect + ". " + UbiSqlStringsBase.WarningNeedSamePasswordInAccountingAndLegerDb;
            // arg0 is the connection URL when called from Init. It is null through the
            // one-argument overload.
            if (fullMessage.IndexOf("ERROR [IM002]") >= 0)
                return UbiSqlStrings.OdbcDatasourceMissing(arg0);
            if (fullMessage.IndexOf("ERROR [S1000]") >= 0)
                return string.Format(UbiSqlStringsBase.BackofficeDbVersionIncompatibleWithODBCVersion);
            return (string) null;
        }

        /// <summary> Checks for a connection by simply trying to execute a silly sql query</summary>
        public Exception TestConnection()
        {
            return this.Dialect.TestConnection(this);
        }

        /// <summary>
        /// Read once from configuration when the class is first used. A change needs a restart to
        /// take effect.
        /// </summary>
        internal static readonly bool LogsEnabled = SctConfiguration.GetBooleanValue(UbiConfigurationKeys.SqlConnectionsLogsEnabled, false);

        [Serializable]
        public enum ParameterUsageEnum
        {
            /// <summary>
            /// Values start at 1, so a default of 0 matches no member.
            /// </summary>
            Define = 1,
            Set = 2,
            Compare = 3,
        }
    }
}
