/*
 * Caches the variant choices made by the shared UbiCustomizableManager. Each entry is keyed on the
 * Key of the chain head paired with the selector parameter. Every cache read and write happens
 * under the SyncRoot lock of the table, and both Invalidate and Clean empty the cache.
 */
using System;

using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.FileManager
{
/// <summary>
/// Description of UbiCustomizableProvider.
/// </summary>
public class UbiCustomizableProvider
{
  public UbiCustomizableProvider()
  {
    _cm = UbiCustomizableManager.Instance;
    _variantCache = new UbiHashtable();
  }

  public void Invalidate()
  {
    lock ( _variantCache.SyncRoot )
    {
      _variantCache.Clear();
    }
  }
  public void Clean()
  {
    lock ( _variantCache.SyncRoot )
    {
      _variantCache.Clear();
    }
  }

  public object GetCurrentVariant( UbiCustomizableSelector selector, UbiCustomizable firstVariante, object selectorParam )
  {
    // With no selector the head is returned without caching, even when it is null.
    if ( selector == null )
    {
      return firstVariante;
    }

    if ( firstVariante == null )
    {
      return null;
    }
    object key = new System.Collections.DictionaryEntry( firstVariante.Key, selectorParam );
    Object result = null;
    lock ( _variantCache.SyncRoot )
    {
      result = _variantCache[key];
      // A null choice is stored but reads back as a miss, so it is worked out again on every call.
      if ( result != null )
      {
        return result;
      }

      result = _cm.GetCurrentVariant( selector, firstVariante, selectorParam );
      _variantCache[key] = result;
      return result;
    }
  }

  private readonly UbiCustomizableManager _cm;
  /// <summary>
  ///  Cache des variant precalculée.
  /// </summary>
  private readonly UbiHashtable _variantCache;
}
}
