/*
 * Holds the declarations manager for the declarations world's cache. InitMainManager creates that
 * manager from the declarations world's factory, with this object as its owner, registers it with
 * the cache and then lets the base class finish initializing. Until InitMainManager has run,
 * DeclarationManager returns null.
 */
using System;
using Bratania.Services.Declarations.Bizlog.Declaration;
using Bratania.Services.Declarations.Model.Declaration;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Bizlog.Main
{
  /// <summary>
  /// Root of the declarations world's caches: it holds the declarations manager.
  /// </summary>
  [Serializable]
  public class EdiDeclarationsMainManagerObject : SbfBaseMainManager
  {
    /// <summary>
    /// Factory associated to the type EdiDeclarationsMainManagerObject.
    /// </summary>
    [Serializable]
    public sealed new class Factory : SbfBaseMainManager.Factory
    {
      public Factory(UbiBaseWorld world)
        : base(world, typeof(EdiDeclarationsMainManagerObject), "EdiDeclarationsMainManager")
      {
      }
    }

    private IEdiDeclarationManager _declarationManager;

    protected EdiDeclarationsMainManagerObject(Factory factory, UbiMainManager mainManager)
      : base(factory, mainManager)
    {
    }

    public IEdiDeclarationManager DeclarationManager
    {
      get { return _declarationManager; }
    }

    public override void InitMainManager()
    {
      // The cast expects NewInstance to give an IEdiDeclarationManager; any other object makes it
      // throw InvalidCastException.
      _declarationManager = (IEdiDeclarationManager)EdiDeclarationsWorld.Instance.DeclarationManagerModel.NewInstance(this);
      Cache.RegisterManager(_declarationManager);
      base.InitMainManager();
    }
  }
}
