using Bratania.Services.Declarations.Bizlog.Declaration;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Bizlog.Main
{
  /// <summary>
  /// The world of the declarations Bizlog: the declarations manager, its declarations and their
  /// status details, under the declarations main manager.
  /// </summary>
  public sealed class EdiDeclarationsWorld : UbiBaseWorld
  {
    public static readonly EdiDeclarationsWorld Instance = new EdiDeclarationsWorld();

    private readonly EdiDeclarationsMainManagerObject.Factory _mainManagerModel;

    private EdiDeclarationsWorld()
      : base("Declarations", "1")
    {
      DeclarationManagerModel = new EdiDeclarationManagerObject.Factory(this);
      _mainManagerModel = new EdiDeclarationsMainManagerObject.Factory(this);
      EndWorldDefinition();
    }

    public EdiDeclarationManagerObject.Factory DeclarationManagerModel { get; private set; }

    protected override SbfBaseMainManager.Factory RootFactory
    {
      get { return _mainManagerModel; }
    }
  }
}
