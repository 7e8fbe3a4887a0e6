// Stand-in for SQL Server Management Objects (SMO), whose package does not restore for net48 here.
namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
    }

    public class Database
    {
    }
}
