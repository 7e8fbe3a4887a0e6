namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        public bool NeedsInvalidateHint { get; set; }
    }
}
