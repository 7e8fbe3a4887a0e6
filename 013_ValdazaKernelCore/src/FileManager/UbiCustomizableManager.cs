/*
 * Shared registry of weighted custom properties, used to score the variants of a customizable item
 * and choose one. Properties are scored in the order they are registered. The overloads without an
 * explicit weight hand out falling powers of two starting at 2^20, so earlier properties outweigh
 * later ones. GetVariantWeight adds up the weights of the properties a source defines.
 * GetCurrentVariant walks a chain of variants linked by NextNode and adds a penalty for each
 * property that differs from the selector. It returns the first variant with no penalty, or else
 * the one with the lowest penalty.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.FileManager
{
/// <summary>
/// Description of UbiCustomizableManager.
/// </summary>
public class UbiCustomizableManager
{
  private UbiCustomizableManager()
  {
    _availableProperties = new UbiArrayList();
    _pow = 1 << 20;
  }

  public static UbiCustomizableManager Instance
  {
    get
    {
      if ( _customizableManager == null )
      {
        _customizableManager = new UbiCustomizableManager();
      }
      return _customizableManager;
    }
  }
  public void Freeze()
  {
    _availableProperties.SetReadOnly();
  }
  public void ClearProperties()
  {
    // Builds a new list and resets the counter to 2^20, so weights restart as they would for a new
    // manager.
    _availableProperties = new UbiArrayList();
    _pow = 1 << 20;
  }
  /// <summary>
  /// Example: with _pow = 1048576 this property weighs 1048576, and the next one gets 524288.
  /// </summary>
  public void AddProperties( String name )
  {
    AddProperties( name, _pow );
    _pow >>= 1;
  }
  /// <summary>
  /// Takes two slots. With _pow = 1048576, a non-default value costs 1048576, the default value
  /// costs 524288, and _pow drops to 262144.
  /// </summary>
  public void AddProperties( String name, String def )
  {
    AddProperties( name, _pow, def, _pow >> 1 );
    _pow >>= 2;
  }

  public void AddProperties( String name, int weight )
  {
    // With no default value, DefWeight is the same as Weight.
    CustomProperty prop = new CustomProperty( name, weight, null, weight );
    _availableProperties.Add( prop );
  }

  public void AddProperties( String name, int weight, String def, int weightDef )
  {
    CustomProperty prop = new CustomProperty( name, weight, def, weightDef );
    _availableProperties.Add( prop );
  }

  /// <summary>
  /// For each property the source defines, adds DefWeight when the value equals the default,
  /// ignoring case, and Weight otherwise. Properties the source leaves undefined add nothing.
  /// </summary>
  public int GetVariantWeight( UbiCustomizable source )
  {
    int result = 0;
    for ( int index = 0; index < _availableProperties.Count; index++ )
    {
      CustomProperty oneProp = (CustomProperty)_availableProperties[index];
      string name = oneProp.Name;
      string def = oneProp.Default;
      int weight = oneProp.Weight;
      int defWeight = oneProp.DefWeight;
      string prop = source.GetProperties( name );
      if ( prop != null )
      {
        if ( ( def != null ) && ( prop.Equals( def, StringComparison.InvariantCultureIgnoreCase ) ) )
        {
          result += defWeight;
        }
        else
        {
          result += weight;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Returns null when there is no chain. Returns the head itself when the chain has a single
  /// element or no selector is given.
  /// </summary>
  public object GetCurrentVariant( UbiCustomizableSelector selector, UbiCustomizable firstVariante, object selectorParam )
  {
    if ( firstVariante == null )
    {
      return null;
    }

    if ( firstVariante.NextNode == null )
    {
      return firstVariante;
    }
    if ( selector == null )
    {
      return firstVariante;
    }
    int minWeight = UbiInteger.MaxValue;
    UbiCustomizable minVariante = null;

    for ( UbiCustomizable currentVariante = firstVariante;
       currentVariante != null;
       currentVariante = (UbiCustomizable)currentVariante.NextNode )
    {
      int variantWeight = 0;
      // Stops scoring early once this variant can no longer beat the best one found so far.
      for ( int index = 0; index < _availableProperties.Count && variantWeight < minWeight; index++ )
      {
        CustomProperty oneProp = (CustomProperty)_availableProperties[index];
        string name = oneProp.Name;
        string def = oneProp.Default;
        int weight = oneProp.Weight;
        int defWeight = oneProp.DefWeight;
        string prop = selector.GetProperties( name, selectorParam );
        string variantProp = currentVariante.GetProperties( name );
        // Uses the private null-aware, case-insensitive Equals, so a matching value adds no
        // penalty.
        if ( !Equals( prop, variantProp ) )
        {
          // la propriété n'est pas definie pour la variantes.
          if ( ( ( variantProp != null ) && ( def != null ) && ( variantProp.Equals( def ) ) ) ||
                ( ( variantProp == null ) && ( def == null ) ) )
          {
            // A mismatch costs DefWeight when the variant holds the default value (exact case) or
            // when both the variant value and the default are null. Any other mismatch costs the
            // full Weight.
            variantWeight += defWeight;
          }
          else
          {
            variantWeight += weight;
          }
        }
      }
      // Zero means every property matched, so the search ends here. Only a strictly smaller weight
      // replaces minVariante, so in a tie the earlier variant stays.
      if ( variantWeight == 0 )
      {
        // match parfait
        return currentVariante;
      }
      else if ( variantWeight < minWeight )
      {
        minWeight = variantWeight;
        minVariante = currentVariante;
      }
    }
    return minVariante;
  }

  /// <summary>
  /// Null equals only null; two non-null strings are compared ignoring case.
  /// </summary>
  private static bool Equals( string s1, string s2 )
  {
    if ( ( s1 == null ) && ( s2 == null ) )
    {
      return true;
    }
    if ( ( s1 == null ) && ( s2 != null ) )
    {
      return false;
    }
    if ( ( s1 != null ) && ( s2 == null ) )
    {
      return false;
    }
    return String.Compare( s1, s2, /*ignoreCase*/true ) == 0;
  }

  /// <summary>
  /// Immutable record of a property name, its mismatch weight, an optional default value and the
  /// weight charged when that default applies.
  /// </summary>
  internal class CustomProperty
  {
    internal CustomProperty( String name, int weight, String def, int weigthDef )
    {
      Name = name;
      Weight = weight;
      Default = def;
      DefWeight = weigthDef;
    }

    public string Name { get; }
    public int Weight { get; }
    public int DefWeight { get; }
    public string Default { get; }
  }

  /// <summary>
  ///  Un table contenant les propertiés custom pour une variante par defaut.
  /// </summary>
  private UbiArrayList _availableProperties;

  /// <summary>
  /// Le manager custome.
  /// </summary>
  private static UbiCustomizableManager _customizableManager;
  private int _pow;
}
}
