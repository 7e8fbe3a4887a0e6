using Bratania.Services.Declarations.Model.Declaration;

namespace Bratania.Services.Declarations.Bizlog.Declaration
{
  /// <summary>
  /// Holds the declaration capabilities of the installed product (portal URLs, post data, status
  /// texts); the product sets them when the application starts.
  /// </summary>
  public static class DeclarationCapabilities
  {
    public static EdiDeclarationCapabilities Instance { get; set; }
  }
}
