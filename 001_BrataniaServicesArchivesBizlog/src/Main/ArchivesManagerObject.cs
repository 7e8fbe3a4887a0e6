/*
 * Base behaviour for the Archives world's managers. The nested abstract factory exposes its world
 * object as an ArchivesModel. Each manager finds its main manager through the service container on
 * first access and caches it. The typed and protected accessors all reuse that cached instance.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
using Valdera.Kernel.Services;
//DEF-USER-DEFINED-IMPORT-SECTION@@

namespace Bratania.Services.Archives.Bizlog.Main
{
  /// <summary>
  /// ArchivesManagerObject implements the Bizlog behavior of the managers of type <c>ArchivesManagerModel</c>, defined in the world Archives.
  /// </summary>
  [Serializable]
  public abstract class ArchivesManagerObject: UbiManagerObject
  {
    #region "Factory"
    
    /// <summary>
    /// Factory associated to the type ArchivesManagerObject.
    /// </summary>
    [Serializable]
    public abstract new class Factory: UbiManagerObject.Factory
    {
      #region "Constructors"
      
      protected Factory(ArchivesModel model, Type type, string name)
      : base(model, type, name)
      {
        this.ConstructorUserCode();
      }
             
      #endregion
      
      #region "Accessors"
      
      public new ArchivesModel ArchivesModel
      {
        get
        {
          // The cast throws InvalidCastException if WorldObject is not an ArchivesModel.
          return (ArchivesModel)WorldObject;
        }
      }
      
      #endregion
    
      #region "user code"
      private void ConstructorUserCode()
      {
      }
      //DEF-USER-CODE
      #endregion
    }
    
    #endregion

    private IArchivesMainManager _mainManager;

    #region "Constructors"
    
    protected ArchivesManagerObject(ArchivesTransactableModel model, UbiMainManager mainManager)
      : base(model, mainManager)
    {
      this.ConstructorUserCode();
    }
    #endregion

    #region "Accessors"
    
    public ArchivesMainManagerObject MainManagerObject
    {
      get
      {
        // Casts the interface from MainManager, so this throws if the resolved main manager is not
        // an ArchivesMainManagerObject.
        return (ArchivesMainManagerObject)MainManager;
      }
    }

    public new IArchivesMainManager MainManager
    {
      get
      {
        if (_mainManager == null)
        {
          // The lookup runs only while _mainManager is null, so later reads return the cached
          // instance; this accessor does not read the mainManager constructor argument.
          _mainManager = SbfServiceContainer.Instance.GetService<ISbfMainManagerProviderService>().GetMainManager<IArchivesMainManager>(this);
        }
        return _mainManager;
      }
    }

    protected override UbiMainManager ProtectedMainManager
    {
      get
      {
        // Base-class code reaches the main manager through this override, so it gets the same
        // lazily cached instance as the public accessors.
        return (UbiMainManager)MainManager;
      }
    }
    #endregion
    #region "some user code"
    private void ConstructorUserCode()
    {
      }
      //DEF-USER-CODE
      //DEF-MANAGER-ACCESSOR 
      //DEF-SHARED-EXCEPTIONS
    #endregion
  }
}
