using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Decimal numbers.
    /// </summary>
    public static class UbiDecimal
    {
        /// <summary>
        /// Decimals of a given precision (total digits) and scale (digits after the point).
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<decimal>
        {
            public Domain(int precision, int scale, bool nullable)
                : base(UbiDomainKind.DECIMAL, nullable ? typeof(decimal?) : typeof(decimal), "decimal(" + precision + "," + scale + ")", nullable)
            {
                Precision = precision;
                Scale = scale;
            }

            public int Precision { get; }

            public int Scale { get; }

            public override string GetSqlTypeString(SbfSqlDialect dialect)
            {
                return "DECIMAL(" + Precision + "," + Scale + ")";
            }
        }
    }
}
