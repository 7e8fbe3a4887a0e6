namespace Valdera.Kernel.Core
{
    public static class UbiArray
    {
        /// <summary>
        /// A shared empty array.
        /// </summary>
        public static readonly object[] Empty = new object[0];
    }
}
