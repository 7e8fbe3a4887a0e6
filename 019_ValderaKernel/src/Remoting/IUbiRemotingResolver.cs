namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Finds the object a remote key designates.
    /// </summary>
    public interface IUbiRemotingResolver
    {
        object Resolve(UbiRemoteKey key);
    }
}
