namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Follows the progress of a long task (a synchronisation of directories), for a designer
    /// to show it.
    /// </summary>
    public interface UbiProgressMonitor
    {
    }
}
