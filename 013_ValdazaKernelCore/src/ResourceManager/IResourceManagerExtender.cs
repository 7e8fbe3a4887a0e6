/*
 * Abstract hooks for a resource manager extension. Init receives the ValdazaResourceManager, and
 * LoadResourcesFile takes a FileEntry, a reload flag, two hashtables and a site name, and returns
 * a bool.
 */
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
namespace Valdaza.Kernel.Core.ResourceManager
{
  public abstract class IResourceManagerExtender : IEngineExtender
  {

    public abstract void Init(ValdazaResourceManager rm);

    public abstract void EndMasterInit();


    public abstract bool LoadResourcesFile(FileEntry resourceFile, bool reloadMode, UbiHashtable loadResource, UbiHashtable loadFile, string siteName);


  }

  
}
