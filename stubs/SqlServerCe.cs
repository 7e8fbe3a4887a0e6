// Stand-in for System.Data.SqlServerCe (SQL Server Compact 3.5, a Windows-native engine that can't be had here).
namespace System.Data.SqlServerCe
{
    public class SqlCeConnection
    {
    }

    public class SqlCeEngine
    {
    }

    public class SqlCeException : Exception
    {
    }

    public class SqlCeParameter
    {
    }

    public enum RepairOption
    {
        RecoverAllPossibleRows
    }
}
