namespace Valdera.Kernel.Remoting
{
    public interface IUbiRemotingResolver
    {
    }
}
