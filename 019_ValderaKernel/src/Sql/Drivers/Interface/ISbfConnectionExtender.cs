namespace Valdera.Kernel.Sql.Drivers.Interface
{
    /// <summary>What a driver attaches to a connection it opens for its engine.</summary>
    public interface ISbfConnectionExtender
    {
    }
}
