using System;
using System.Data;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    [Serializable]
    public abstract class UbiDomain
    {
        public virtual int CompareValues(object val1, object val2)
        {
            throw new NotImplementedException();
        }

        public virtual string GetSqlTypeString(SbfSqlDialect dialect)
        {
            throw new NotImplementedException();
        }

        public virtual object GetSqlValue(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs, int colIndex)
        {
            throw new NotImplementedException();
        }

        public virtual string FormatSqlValue(SbfSqlDialect dialect, object val)
        {
            throw new NotImplementedException();
        }

        internal virtual void PutSqlValue(SbfSqlDialect dialect, object val, IDbDataParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual void FillDbParameter(SbfSqlDialect dialect, IDbDataParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual object ParseValue(string s)
        {
            throw new NotImplementedException();
        }

        public virtual object ConvertValue(object val)
        {
            throw new NotImplementedException();
        }

        public virtual string SourceString { get { throw new NotImplementedException(); } }

        public virtual string SDataType { get { throw new NotImplementedException(); } }

        public virtual string SDataFormat(object val)
        {
            throw new NotImplementedException();
        }

        public virtual object SDataParse(string str)
        {
            throw new NotImplementedException();
        }
    }
}
