namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A process a manager registers (UbiManagerObject.RegisterProcess): it is told when the
    /// cache of the manager is initialized.
    /// </summary>
    public interface IProcess
    {
        void CacheInitialized();
    }
}
