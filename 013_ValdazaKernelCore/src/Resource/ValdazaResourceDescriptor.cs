/*
 * Describes a resource by type and name plus variant details (site, locale parts, device, version,
 * theme and a secondary version key), and keeps five derived key strings in step with them. Each
 * setter stores its value and then calls _fixKey, which rebuilds Key, ShortVariantKey, VariantKey,
 * FullKey and ShortFullKey together. Equality and hashing use FullKey alone. Names that are passed
 * in go through ValdazaResourceLocator, which splits off a location prefix. UpdateFromFile fills
 * the variant details from a FileEntry in one step.
 */
using System;
using System.Text;
using Valdaza.Kernel.Core.FileManager;
using Valdera.Kernel.Core;

/// <summary>
/// The main package for the resource manager
/// </summary>
namespace Valdaza.Kernel.Core.Resource
{
  public  sealed class ValdazaResourceDescriptor
	{

    /// <summary>
    /// Backing fields for the variant parts. Each one is written only by a setter or by
    /// UpdateFromFile, and both end with _fixKey, so the derived keys stay current.
    /// </summary>
    string _versionSecKey = null;
    string _siteName = null;
    string _resourceLoc = null;
    string _locale = null;
    string _device = null;
    string _version = null;
    string _themeName = null;
    string _themeColor = null;
    /// <summary>
    /// Even with nothing set, _fixKey runs so the key properties are not null. Key becomes "#",
    /// because StringBuilder appends nothing for a null string.
    /// </summary>
    public ValdazaResourceDescriptor()
    {
      _fixKey();
    }
    /// <summary>
    /// Type stays null here, so Key is "#" followed by the name after its location prefix is
    /// removed.
    /// </summary>
    public ValdazaResourceDescriptor(string id)
    {
      this.Name=id;
       _updateResourceLocation();
      _fixKey();
    }
    /// <summary>
    /// Type is assigned before _fixKey runs, so Key includes it. The location split touches only
    /// Name and Location, so whether it runs before or after Type is set makes no difference.
    /// </summary>
    public ValdazaResourceDescriptor(string type, string id)
    {
      this.Name = id;
      Type = type;

     _updateResourceLocation();
      _fixKey();
    }


    /// <summary>
    /// Two descriptors are equal when their FullKey strings match. No key contains Location, so two
    /// descriptors that differ only in location compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (!(obj is ValdazaResourceDescriptor))
      {
        return false;
      }
      ValdazaResourceDescriptor o = (ValdazaResourceDescriptor)obj;

      if (this.FullKey.Equals(o.FullKey))

      {
        return true;
      }

      return false;
    }
    /// <summary>
    /// Hashes the same FullKey that Equals compares. Changing any variant field after the
    /// descriptor is stored as a dictionary key changes its hash.
    /// </summary>
    public override int GetHashCode()
    {
      return this.FullKey.GetHashCode();
    }
    /// <summary>
    /// Uses the locator to split a prefixed name: "file:a.xml" gives Location "file:" and Name
    /// "a.xml". A name with no known prefix gets Location "" and is cut at length 0. A null name
    /// makes both null.
    /// </summary>
    private void _updateResourceLocation()
    {

      ValdazaResourceLocator rm = new ValdazaResourceLocator(Name);
      this.Name = rm.Name;
      _resourceLoc = rm.Location;

    }


    /// <summary>
    /// Write-only. It reruns the location split before rebuilding the keys, so a prefix such as
    /// "inline:" ends up in Location and not in Name.
    /// </summary>
    public string ResourceName
    {
      set {
        Name = value;
        _updateResourceLocation();
        _fixKey();
      }
    }
    /// <summary>
    /// Unlike ResourceName, this setter does no location split.
    /// </summary>
    public string ResourceType
    {
      set {
        Type = value;
        _fixKey();
      } }



    /// <summary>
    /// Copies the variant fields straight from the FileEntry, including language parts that are
    /// already split, so the Locale setter's splitting is skipped. Name, Type and Location are not
    /// touched, and the keys are rebuilt once at the end.
    /// </summary>
    public void UpdateFromFile(FileEntry fe)
    {
      this._versionSecKey = fe.VersionSecondaryKey;


      this._siteName = fe.SiteName;
      this._locale = fe.Locale;
      this.Language = fe.Language;
      this.LanguageCountry = fe.LanguageCountry;
      this.LanguageVariant = fe.LanguageVariant;
      this._device = fe.Device;
      this._version = fe.Version;
      this._themeName = fe.ThemeName;
      this._themeColor = fe.ThemeColor;
      _fixKey();
    }


    /// <summary>
    /// The location is stored, but none of the derived keys uses it.
    /// </summary>
    public string Location
    {
      get
      {
        return _resourceLoc; ;
      }
      set
      {
        this._resourceLoc = value;
        _fixKey();
      }
    }
    public string Name { get; private set;}
    public string Type  {get; private set;}

    public string SiteName
    {
      get
      {
        return _siteName;
      }
      set
      {
        this._siteName = value;
        _fixKey();
      }
    }
    /// <summary>
    /// Splits the locale at underscores. "en_US_WIN" gives Language "en", LanguageCountry "US" and
    /// LanguageVariant "WIN". "en" leaves the country and variant null, and null clears all three.
    /// Only the first underscore after the country is a separator, so "en_US_A_B" gives the variant
    /// "A_B".
    /// </summary>
    public string Locale
    {
      get
      {
        return _locale;
      }
      set
      {
        this._locale = value;
        Language = value;
        LanguageCountry = null;
        LanguageVariant = null;
        if (value == null)
        {
          _fixKey();
          return;
        }
        int i = Language.IndexOf("_");

        if (i >= 0)
        {
          LanguageCountry=UbiString.SubString(Language, i + 1);
          Language=   UbiString.SubString(Language, 0, i);
        }
        if (LanguageCountry == null)
        {
          _fixKey();
          return;
        }
        i=  LanguageCountry.IndexOf("_");

        if (i >= 0)
        {
          LanguageVariant = UbiString.SubString(LanguageCountry, i + 1);
          LanguageCountry = UbiString.SubString(LanguageCountry, 0, i);
        }
        _fixKey();
      }
    }
    /// <summary>
    /// Set only by the Locale setter or by UpdateFromFile. The keys use these three parts, not
    /// Locale itself.
    /// </summary>
    public string Language{get; private set;}
    public string LanguageCountry { get; private set;}
    public string LanguageVariant { get; private set;}
    public string Device
    {
      get
      {
        return _device;
      }
      set
      {
        this._device = value;
        _fixKey();
      }
    }
    public string Version
    {
      get
      {
        return _version;
      }
      set
      {
        this._version = value;
        _fixKey();
      }
    }
    public string ThemeName
    {
      get
      {
        return _themeName;
      }
      set
      {
        this._themeName = value;
        _fixKey();
      }
    }
    public string ThemeColor
    {
      get
      {
        return _themeColor;
      }
      set
      {
        this._themeColor = value;

        _fixKey();
      }
    }


    public string VersionSecKey
    {
      get
      {
        return _versionSecKey;
      }
      set
      {
        this._versionSecKey = value;

        _fixKey();
      }
    }

    /// <summary>
    /// Rebuilds every derived key from the current fields, and a null field becomes an empty
    /// segment. For example, with only locale "en_US" set, the text passed to UbiString.Make for
    /// ShortVariantKey is "en#US######". VariantKey wraps the site and the secondary version key
    /// around it. FullKey is Key plus VariantKey, and ShortFullKey is Key plus ShortVariantKey.
    /// </summary>
    private void _fixKey()

    {
      Key = MakeKey(Type, Name);

      StringBuilder sb;

      // variant details



      sb= new StringBuilder(100);
      sb.Append(Language);
      sb.Append("#");
      sb.Append(LanguageCountry);
      sb.Append("#");
      sb.Append(LanguageVariant);
      sb.Append("#");
      sb.Append(_device);
      sb.Append("#");
      sb.Append(_version);
      sb.Append("#");
      sb.Append(_themeName);
      sb.Append("#");
      sb.Append(_themeColor);
      sb.Append("#");
      ShortVariantKey = UbiString.Make(sb.ToString());
      sb = new StringBuilder(200);
      sb.Append(_siteName);
      sb.Append("#");
      sb.Append(ShortVariantKey);
      sb.Append("#");
      sb.Append(_versionSecKey);
;
      VariantKey = UbiString.Make(sb.ToString());

      sb = new StringBuilder(200);
      sb.Append(Key);
      sb.Append("#");
      sb.Append(VariantKey);

    FullKey = UbiString.Make(sb.ToString());

      sb = new StringBuilder(200);
      sb.Append(Key);
      sb.Append("#");
      sb.Append(ShortVariantKey);

      ShortFullKey = UbiString.Make(sb.ToString());
    }

    /// <summary>
    /// Returns this descriptor's own Key and does not read either argument.
    /// </summary>
    public string  GetKey(string resourceType, string resourceName)
    {
      return Key;
    }

    /// <summary>
    /// Joins type and name with "#", so ("page", "home") gives "page#home". A null part becomes
    /// empty.
    /// </summary>
    public static string MakeKey(string resourceType, string resourceName)
    {
      StringBuilder s = new StringBuilder(100);
      
      s.Append(resourceType);
      s.Append("#");
      s.Append(resourceName);
      return s.ToString();
    }

    public string Key {get; private set;}
    public string FullKey { get; private set;}
    public string ShortFullKey { get; private set; }

    public string VariantKey { get; private set; }
    public string ShortVariantKey { get; private set; }
    /// <summary>
    /// Device, version and location are left out of this text.
    /// </summary>
    public override string  ToString()
    {
      StringBuilder s=new StringBuilder();
      s.Append("Resource descriptor:\n");

      s.Append("   restype  : " + this.Type + "\n");
      s.Append("   name     : " + this.Name + "\n");
      s.Append("   sitename : " + this._siteName + "\n");
      s.Append("   versSecK : " + this._versionSecKey + "\n");
      s.Append("   language : " + this.Language + "\n");
      s.Append("   languageC: " + this.LanguageCountry + "\n");
      s.Append("   languageV: " + this.LanguageVariant + "\n");
      s.Append("   theme na : " + this._themeName + "\n");
      s.Append("   theme co : " + this._themeColor + "\n");
      return s.ToString();

    }

    #region interface IResourceDescriptor

    /// <summary>
    /// Matches names in ValdazaResourceStrings by exact, case-sensitive comparison. An unknown name
    /// returns null, and a null pName throws.
    /// </summary>
    public string GetProperties(string pName)
    {


      // Locale has no entry of its own here. Only its three split parts can be read.
      if (pName.Equals(ValdazaResourceStrings.SITENAME))
      {
        return SiteName;
      }


      if (pName.Equals(ValdazaResourceStrings.DEVICE))
      {

        return Device;
      }


      if (pName.Equals(ValdazaResourceStrings.VERSION))
      {

        return Version ;
      }

      if (pName.Equals(ValdazaResourceStrings.LANGUAGE))
      {

        return Language;
      }

      if (pName.Equals(ValdazaResourceStrings.LANGUAGE_COUNTRY))
      {

        return  LanguageCountry;
      }

      if (pName.Equals(ValdazaResourceStrings.LANGUAGE_VARIANT))
      {

        return LanguageVariant;
      }
      if (pName.Equals(ValdazaResourceStrings.THEME_COLOR))
      {

        return ThemeColor;
      }
      if (pName.Equals(ValdazaResourceStrings.THEME_NAME))
      {

        return ThemeName;
      }
      if (pName.Equals(ValdazaResourceStrings.VERSIONSECKEY))
      {

        return VersionSecKey;
      }

      return null;
    }


    #endregion
    /// <summary>
    /// After the memberwise copy, the copy's keys are rebuilt from its copied fields.
    /// </summary>
    public Object Clone()
    {
      ValdazaResourceDescriptor x=(ValdazaResourceDescriptor)this.MemberwiseClone();
      x._fixKey();
      return x;
    }
  }

}
