using System;
using Valdera.Kernel.Core;
namespace Valdaza.Kernel.Core.Resource
{
  /// <summary>
  /// A ResourceData identifier
  /// </summary>
	public sealed class ValdazaResourceLocator
	{
    /// <summary>
    /// Location starts as the internal prefix but is always overwritten. A null name gives a null
    /// Location and Name, while a name without a known prefix gives an empty Location and keeps the
    /// name whole.
    /// </summary>
    public ValdazaResourceLocator(string name)
    {
      this.Location = ValdazaResourceStrings.RESOURCE_INTERNAL;
      if (name == null)
      {

        this.Location = null;
        this.Name = null;
        return;
      }

      this.Name = name;


       Location=GetResourceLocation( Name);

       if (Location != null)
       {

         // Strips the prefix, for example "file:a/b" becomes "a/b". With an empty Location the
         // name is left unchanged.
         this.Name = UbiString.SubString( name, Location.Length);
       }
      

    }


    /// <summary>
    /// Location (file, url, inline, etc) of the resource. Empty if the name has no location prefix
    /// </summary>
    public  string Location { get; }
    /// <summary>
    /// Name of the resource without the location EG myPath instead of inline:myPath
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The first matching prefix wins, and matching is case-sensitive. Returns "" when nothing
    /// matches and null only for a null name.
    /// </summary>
    public static string GetResourceLocation(string name)
    {
      if (name == null)
      {

        return null;
      }
      if (name.StartsWith(ValdazaResourceStrings.RESOURCE_FILE))
      {
        return ValdazaResourceStrings.RESOURCE_FILE; 
      }
      if (name.StartsWith(ValdazaResourceStrings.RESOURCE_INLINE))
      {
        return ValdazaResourceStrings.RESOURCE_INLINE;
      }

      if (name.StartsWith(ValdazaResourceStrings.RESOURCE_URL))
      {
        return ValdazaResourceStrings.RESOURCE_URL;
      }
      if (name.StartsWith(ValdazaResourceStrings.RESOURCE_APP))
      {
        return ValdazaResourceStrings.RESOURCE_APP;
      }
      if (name.StartsWith(ValdazaResourceStrings.RESOURCE_INTERNAL))
      {
        return ValdazaResourceStrings.RESOURCE_INTERNAL;
      }

      return "";
    }

	}

}
