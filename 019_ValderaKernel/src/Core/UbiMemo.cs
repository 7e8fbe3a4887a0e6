using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Memos: texts of any length.
    /// </summary>
    public static class UbiMemo
    {
        public static readonly Domain DefaultDomain = (Domain)UbiDomain.Memo;

        /// <summary>
        /// Unicode strings without a length limit, held in the dialect's memo column type.
        /// </summary>
        [Serializable]
        public class Domain : UbiString.Domain
        {
            internal Domain(bool nullable)
                : base(UbiDomainKind.MEMO, -1, CmpEnum.eq, CharConstraintEnum.None, true, nullable)
            {
            }

            public override string GetSqlTypeString(SbfSqlDialect dialect)
            {
                return dialect.MemoTypeString;
            }
        }
    }
}
