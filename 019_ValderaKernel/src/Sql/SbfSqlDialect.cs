using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    public abstract class SbfSqlDialect
    {
        public class DbSchema
        {
            internal virtual void InitFromDb(UbiSqlConnection cnx, string schemaName, string filter)
            {
                throw new NotImplementedException();
            }
        }

        public class TableSchema
        {
        }

        public class ColumnSchema
        {
            public virtual bool HasDefaultValue { get { throw new NotImplementedException(); } }
        }

        public class IndexSchema
        {
        }

        public virtual bool Delete(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            throw new NotImplementedException();
        }

        public virtual long IncrTotalSpace(UbiSqlConnection cnx, string dbName, long incrSize)
        {
            throw new NotImplementedException();
        }

        internal virtual System.Exception ProcessConnectionException(UbiSqlConnection cnx, System.Exception exceptionToProcess, string sqlQuery, int retryCount, out bool retry)
        {
            throw new NotImplementedException();
        }

        internal virtual void AddSqlCommandDropIndex(string tableName, SbfSqlDialect.IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            throw new NotImplementedException();
        }

        internal virtual string GetOptimizedCount(UbiBaseObject.Factory factory, string tableName)
        {
            throw new NotImplementedException();
        }

        public virtual String CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            throw new NotImplementedException();
        }

        internal virtual void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, UbiIndex index, UbiCache cache, IList<string> sqlCommands)
        {
            throw new NotImplementedException();
        }

        public virtual bool IsDataBaseExists(String serverName, String dbName, String adminLogin, String adminPwd)
        {
            throw new NotImplementedException();
        }

        public virtual String GetRealTypeString(Type javaType)
        {
            throw new NotImplementedException();
        }

        public virtual void FillBytesParameter(IDbDataParameter parameter)
        {
            throw new NotImplementedException();
        }

        internal virtual void CreateSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw new NotImplementedException();
        }

        public virtual String ByteArrayTypeString { get { throw new NotImplementedException(); } }

        internal virtual void RestoreSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw new NotImplementedException();
        }

        internal virtual void DropSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw new NotImplementedException();
        }

        protected internal virtual bool SupportEscalatedPrivileged { get { throw new NotImplementedException(); } }

        public virtual long GetTotalSpace(UbiSqlConnection connection, string dbName)
        {
            throw new NotImplementedException();
        }

        public virtual long GetUsedSpace(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            throw new NotImplementedException();
        }

        public virtual String XmlTypeString { get { throw new NotImplementedException(); } }

        public virtual ICollection<string> GetAllDbNames(String serverName,String adminLogin, String adminPwd)
        {
            throw new NotImplementedException();
        }

        public virtual bool CollationInfoSupport { get { throw new NotImplementedException(); } }

        public virtual String GetDefaultCollationFilter(bool accentInsensitive)
        {
            throw new NotImplementedException();
        }

        protected internal virtual void FillStringParameter(IDbDataParameter parameter, UbiString.Domain domain)
        {
            throw new NotImplementedException();
        }

        public virtual String TextTypeString { get { throw new NotImplementedException(); } }

        public virtual String MemoTypeString { get { throw new NotImplementedException(); } }

        public virtual bool BatchSupport { get { throw new NotImplementedException(); } }

        public virtual string[] GetTableNames(UbiSqlConnection cnx, string schemaName)
        {
            throw new NotImplementedException();
        }

        protected internal virtual bool VerifyColumnType(SbfSqlDialect.ColumnSchema dataColumn, UbiDomain propDomain, bool forceFix)
        {
            throw new NotImplementedException();
        }

        internal virtual string GetPrefixForUrl()
        {
            throw new NotImplementedException();
        }

        public virtual void ParseDatabaseUrl(String databaseUrl, SbfSqlConnectionInfo connectionInfo)
        {
            throw new NotImplementedException();
        }

        public virtual ConnectionStringSettings BuildConnectionStringSettings(string name, SbfSqlConnectionInfo connectionInfo)
        {
            throw new NotImplementedException();
        }

        protected internal virtual bool UseDistributedCache { get { throw new NotImplementedException(); } }

        protected internal virtual SbfSqlDialect.DbSchema CreateEmptyDatabaseSchema()
        {
            throw new NotImplementedException();
        }

        protected internal virtual string GetSelectLimitClause(long limit)
        {
            throw new NotImplementedException();
        }

        protected internal virtual Exception TestConnection(UbiSqlConnection connection)
        {
            throw new NotImplementedException();
        }

        protected internal virtual bool AllowPaging { get { throw new NotImplementedException(); } }

        internal virtual String GetSqlQueryString(String selectClause, String fromClause, String whereClause, String orderByClause, long firstRow, long maxRows)
        {
            throw new NotImplementedException();
        }

        internal virtual String GetSqlFromClause(bool useDistributedCache, String tableName, bool withlock)
        {
            throw new NotImplementedException();
        }

        protected virtual bool DoesDbUserExist(UbiSqlConnection adminCnx, string userName)
        {
            throw new NotImplementedException();
        }

        public virtual void InitConnection(UbiSqlConnection cnx)
        {
            throw new NotImplementedException();
        }

        public virtual string GetStringTypeString(int maxLength)
        {
            throw new NotImplementedException();
        }

        internal virtual string GetUnicodeStringTypeString(int maxLength)
        {
            throw new NotImplementedException();
        }

        internal virtual void AddSqlCommandDeleteDefaultValue(String tableName, UbiProperty property, SbfSqlDialect.ColumnSchema existingColumn, IList<String> sqlCommands)
        {
            throw new NotImplementedException();
        }
    }
}
