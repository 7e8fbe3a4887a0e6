namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Strings needed by any VALDAZA implementations.
    /// </summary>
    public sealed class ServerStrings
    {
    }
}
