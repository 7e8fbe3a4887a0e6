namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Nullable property values: a property of a nullable enum domain is cleared when its value
    /// is null.
    /// </summary>
    public static class UbiNullable
    {
        public static bool IsNull<T>(this T? value) where T : struct
        {
            return !value.HasValue;
        }
    }
}
