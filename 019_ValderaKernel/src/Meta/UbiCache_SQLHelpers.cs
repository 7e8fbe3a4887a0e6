/*
 * Counts rows of a factory's table with an optional parametrized filter, on either a pooled
 * connection or the caller's.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        #region SQL SELECT & Schema methods

        /// <summary>
        /// The pooled connection is disposed once the count returns.
        /// </summary>
        public int GetSelectCount(UbiBaseObject.Factory factory, SbfSqlParametrizedStatement where)
		{
			using (UbiSqlConnection cnx = AllocDbConnection())
			{
				return cnx.SelectCount(this, factory, where);
			}
		}

		/// <summary>
		/// Uses the caller's connection, which stays open.
		/// </summary>
		internal int GetSelectCount(UbiSqlConnection cnx, UbiBaseObject.Factory factory, SbfSqlParametrizedStatement where)
		{
			return cnx.SelectCount(this, factory, where);
		}

		#endregion
    }
}
