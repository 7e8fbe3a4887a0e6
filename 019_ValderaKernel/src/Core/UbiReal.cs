using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Floating-point domains.
    /// </summary>
    public static class UbiReal
    {
        /// <summary>
        /// The domain of single-precision values.
        /// </summary>
        public static readonly UbiDomain SingleDomain = UbiDomain.ForType(typeof(float));
    }
}
