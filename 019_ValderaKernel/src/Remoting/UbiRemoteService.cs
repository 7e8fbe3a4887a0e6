namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Base of the interfaces a remote agent serves over .NET Remoting.
    /// </summary>
    public interface UbiRemoteService
    {
    }
}
