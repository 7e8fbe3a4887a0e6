using Sage.Common.Tools.Plugins;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
    /// <summary>The SQL Server Compact driver, loaded as a plug-in.</summary>
    public interface ISbfDriverForSqlServerCE : ISbfDriver, IUbiDriver, ISctPlugin
    {
    }
}
