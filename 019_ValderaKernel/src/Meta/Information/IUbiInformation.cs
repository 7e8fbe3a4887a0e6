namespace Valdera.Kernel.Meta.Information
{
    /// <summary>
    /// What the database records about a world: the version of its meta model the tables were
    /// last brought to.
    /// </summary>
    public interface IUbiInformation
    {
        int BizlogMetaModelVersion { get; }
    }
}
