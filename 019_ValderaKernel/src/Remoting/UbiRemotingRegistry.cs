namespace Valdera.Kernel.Remoting
{
    public static class UbiRemotingRegistry
    {
    }
}
