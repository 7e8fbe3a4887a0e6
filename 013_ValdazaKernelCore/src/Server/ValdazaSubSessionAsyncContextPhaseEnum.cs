namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Phase of an asynchronous action: running (the wait page refreshes) or ended.
    /// </summary>
    public enum ValdazaSubSessionAsyncContextPhaseEnum
    {
        Start,
        End
    }
}
