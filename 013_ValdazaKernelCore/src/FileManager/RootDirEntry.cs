/*
 * Root of a directory tree, held under the given lock. Its project path is the empty virtual path,
 * and its URL path depends on FileManager.IsDebugMode.
 */
using Valdaza.Kernel.Tools;
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;


namespace Valdaza.Kernel.Core.FileManager
{
/// <summary>
/// Description of RootDirEntry.
/// </summary>
public class RootDirEntry : DirEntry
{
  public RootDirEntry( UbiLock lck, string localPath, string urlPath ) : base( lck )
  {
    _path = ""; /*virtual path*/
    LocalPath = localPath;
    _urlPath = urlPath;
  }

  public override string ProjectPath
  {
    get
    {
      return _path;
    }
  }
  protected override string UrlPath
  {
    get
    {
      // In debug mode URLs use the empty virtual path instead of the configured urlPath.
      if ( FileManager.IsDebugMode )
      {
        return _path;
      }
      else
      {
        return _urlPath;
      }
    }
  }
  public override String LocalPath { get; }
  
  /// <summary>
  /// Settable key with no logic attached here.
  /// </summary>
  public string RegisterKey { get; set; }
  
  private readonly String _urlPath;
}
}
