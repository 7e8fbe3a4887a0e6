using Bratania.Shell.Bizlog.Main;
using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Bizlog.Archive;
using Bratania.Services.Archives.Bizlog.Properties;
using Bratania.Services.Archives.Model.Archive;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
//DEF-USER-DEFINED-IMPORT-SECTION@@

namespace Bratania.Services.Archives.Bizlog.Main
{
/// <summary>
/// This class is the world of your Bizlog.
/// It contains the root of your managers and all your external interfaces (proxies).
/// </summary>
public sealed class ArchivesWorld: ArchivesModel
{
    #region "Readonly fields"
    
    //DEF-FIELDS-REGION-FIELDS@@ All fields between this tag and the tag FIELDS will be deleted during code-generation
        private readonly ArchiveManagerObject.Factory _archiveModel;
        private readonly ArchivesMainManagerObject.Factory _mainManagerModel;
    //DEF-FIELDS@@
    
    #endregion
    
    #region "shared fields"
    
    //DEF-SHARED-FIELDS-REGION-FIELDS@@ All fields between this tag and the tag SHARED-FIELDS will be deleted during code-generation
        public readonly BrataniaWorld BrataniaWorld = BrataniaWorld.Instance;
    //DEF-SHARED-FIELDS@@
    
    #endregion

    #region "References"
    
    //DEF-REFERENCES@@
    
    #endregion
    
    #region "Instance"
    
    static ArchivesWorld()
    {
      // The static constructor builds the one world and stores it through the private setter, so
      // ArchivesModel.Instance holds it before any member is used.
      Instance = new ArchivesWorld();
    }
    
    #endregion
    
    #region "Constructors"
    
    private ArchivesWorld()
    {
        //DEF-INSTANTIATIONS@@
        _archiveModel = new ArchiveManagerObject.Factory(this);
        // Both factories get this world before Verify runs, so Verify only ever sees a world with
        // both factories set.
        _mainManagerModel = new ArchivesMainManagerObject.Factory(this);
        this.ConstructorUserCode();
        
        // Verify comes last, after ConstructorUserCode has set the meta model version.
        Verify();
    }
    
    #endregion

    /// <summary>
    /// The root factory is the same object that MainManagerModel returns.
    /// </summary>
    protected override SbfBaseMainManager.Factory RootFactory
    {
      get
      {
        return _mainManagerModel;
      }
    }
    
    #region "Managers and  interfaces accessors"
    
    public override ArchiveManagerModel ArchiveModel
    {
        get
        {
            return _archiveModel;
        }
    }
    
    public override ArchivesMainManagerModel MainManagerModel
    {
        get
        {
            return _mainManagerModel;
        }    
    }
    
    //DEF-META-MANAGER-ACCESSOR
    
    //DEF- META-INTERFACES-ACCESSOR

    //DEF-SHARED-MANAGER-ACCESSOR
    
    //DEF- SHARED-INTERFACES-ACCESSOR
    
    #endregion
    
    #region "Explorer Links"
    
    //DEF-EXPLORER-BEGIN
    
    //DEF- EXPLORER-END
    
    #endregion
    
    #region "Managers and  interfaces factories"
    //DEF-META-MANAGER-ACCESSOR
    //DEF- META-INTERFACES-ACCESSOR
    
    //DEF-SHARED-MANAGER-ACCESSOR
    //DEF- SHARED-INTERFACES-ACCESSOR
    
    #endregion
    
    #region "Explorer Links Factories"
    
    //DEF-EXPLORER-LINK-FACTORY-BEGIN
    
    //DEF-EXPLORER-LINK-FACTORY-END
    #endregion

    #region "Singleton"
    
    /// <summary>
    /// singleton service, valid in Bizlog context , <c>null</c> in foreign process
    /// </summary>
    public new static ArchivesWorld Instance
    {
      get
      {
        // The cast throws InvalidCastException if the base Instance holds a different model type.
        // A null value passes through as null.
        return (ArchivesWorld)ArchivesModel.Instance;
      }
      private set
      {
        ArchivesModel.Instance = value;
      }
    }
    #endregion


    private void ConstructorUserCode()
    {
        BizlogMetaModelVersion = 4;
        // The shell's world is imported: its tables (event log, logins) live in the archives database.
        ModuleWorlds.Add(BrataniaWorld);
        //DEF-USER-CODE
    }
}
}
