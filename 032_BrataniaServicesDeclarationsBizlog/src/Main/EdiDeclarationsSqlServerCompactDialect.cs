using Valdera.Kernel.Sql;

namespace Bratania.Services.Declarations.Bizlog.Main
{
  /// <summary>
  /// The SQL Server Compact dialect of the declarations' database (a .sdf file of the desktop).
  /// </summary>
  public sealed class EdiDeclarationsSqlServerCompactDialect : SbfSqlServerCompactDialect
  {
    private static EdiDeclarationsSqlServerCompactDialect _instance;

    private EdiDeclarationsSqlServerCompactDialect() : base("EdiDeclarationsSqlServerCompactDialect", false)
    {
    }

    public static EdiDeclarationsSqlServerCompactDialect Instance => _instance ?? (_instance = new EdiDeclarationsSqlServerCompactDialect());
  }
}
