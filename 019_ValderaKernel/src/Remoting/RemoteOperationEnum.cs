namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// What a remote call does to the agent's data: reads it (Get) or changes it (Set).
    /// </summary>
    public enum RemoteOperationEnum
    {
        Get,
        Set
    }
}
