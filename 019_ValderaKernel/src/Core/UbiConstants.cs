/*
 * Named integer constants for zero and minus one, usable in constant expressions.
 */
namespace Valdera.Kernel.Core
{
    public static class UbiConstants
    {
        public const int Zero = 0;
        public const int MinusOne = -1;
    }
}
