using System;
using System.Data;
using System.Globalization;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// The rows of a query, read forward. The getters convert the column's value to the asked
    /// type, so an int getter also reads smallint, tinyint or decimal columns.
    /// </summary>
    public sealed class UbiSqlResultSet : IDisposable
    {
        private readonly IDataReader _reader;

        public UbiSqlResultSet(IDataReader reader, string sql)
        {
            _reader = reader;
            Sql = sql;
        }

        /// <summary>
        /// The query the rows come from.
        /// </summary>
        public string Sql { get; private set; }

        /// <summary>
        /// Moves to the next row; false after the last one.
        /// </summary>
        public bool MoveNext()
        {
            return _reader.Read();
        }

        public bool IsNull(int i)
        {
            return _reader.IsDBNull(i);
        }

        /// <summary>
        /// The value as text; null for NULL.
        /// </summary>
        public string GetString(int i)
        {
            return IsNull(i) ? null : Convert.ToString(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public int GetInt(int i)
        {
            return Convert.ToInt32(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public short GetShort(int i)
        {
            return Convert.ToInt16(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public long GetLong(int i)
        {
            return Convert.ToInt64(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(int i)
        {
            return Convert.ToBoolean(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public double GetDouble(int i)
        {
            return Convert.ToDouble(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public decimal GetDecimal(int i)
        {
            return Convert.ToDecimal(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public System.DateTime GetDateTime(int i)
        {
            return Convert.ToDateTime(_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
