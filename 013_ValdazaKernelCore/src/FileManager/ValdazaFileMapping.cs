/*
 * Serializable configuration objects for directory mappings. A directory mapping carries a name,
 * local path, mapping path, mapping mode and ignore-scan flag. A master mapping holds a collection
 * of directory mappings plus a force-sync flag and a reference path. Each class has a nested
 * Factory whose constructor declares the serialized properties with their domains, and a static
 * FACTORY instance that creates objects.
 */
using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

using Valdaza.Kernel.Core.CoreElements;



namespace Valdaza.Kernel.Core.FileManager
{
public class ValdazaDirectoryMapping : UbiSerializableObject
{
  public ValdazaDirectoryMapping( Factory factory, Object parent ) :
    base( factory, parent )
  {
  }

  public string Name { get; set; }

  public string LocalPath { get; set; }
  
  public string MappingPath { get; set; }
  
  public ValdazaMappingMode MappingMode { get; set; }
  
  public static Factory FACTORY = new Factory( "ValdazaDirectoryMapping", typeof( ValdazaDirectoryMapping ) );
  public bool IgnoreScan { get; set; }

  public class Factory : UbiSerializableObject.Factory
  {
    public Factory( String name, Type tp ) : base( name, tp )
    {
      // Builds one UbiProperty per serialized field, pairing the serialized name with its domain.
      // The MappingPath value is serialized under the name mappingPath.
      _nameProperty = new UbiProperty( this, "name", UbiString.DefaultDomain );
      _localPathProperty = new UbiProperty( this, "localPath", UbiString.DefaultDomain );
      _urlPathProperty = new UbiProperty( this, "mappingPath", UbiString.DefaultDomain );
      // The domain for the mapping mode is built from the ValdazaMappingMode enum type.
      _mappingModeProperty = new UbiProperty( this, "mappingMode", UbiCSharpEnum.Domain.MakeDomain( typeof( ValdazaMappingMode ), false ) );
      _ignoreScanProperty = new UbiProperty( this, "ignoreScan", UbiBoolean.DefaultDomain );
    }

    /// <summary>
    /// Creates the object with the static ValdazaDirectoryMapping.FACTORY rather than with this
    /// factory instance.
    /// </summary>
    public override UbiSerializableObject CreateObject( Object parent )
    {
      return new ValdazaDirectoryMapping( ValdazaDirectoryMapping.FACTORY, parent );
    }

    private readonly UbiProperty _nameProperty;
    private readonly UbiProperty _localPathProperty;
    private readonly UbiProperty _urlPathProperty;
    private readonly UbiProperty _mappingModeProperty;
    private readonly UbiProperty _ignoreScanProperty;
  }
}
public class ValdazaMasterMapping : UbiSerializableObject
{
  public ValdazaMasterMapping( Factory factory, Object parent )
    : base( factory, parent )
  {
    // The collection comes from the directory mapping factory, so it holds ValdazaDirectoryMapping
    // items.
    ValdazaDirectoryMappings = ValdazaDirectoryMapping.FACTORY.NewCollection();
  }

  public UbiCollection ValdazaDirectoryMappings { get; }

  public bool ForceSync { get; set; }

  public string RefPath { get; set; }

  public static Factory FACTORY = new Factory( "ValdazaMasterMapping", typeof( ValdazaMasterMapping ) );


  public class Factory : UbiSerializableObject.Factory
  {
    public Factory( String name, Type tp ) : base( name, tp )
    {
      // The domain of the collection property is tied to the directory mapping factory, matching
      // the collection built in the constructor.
      _promptProperty = new UbiProperty( this, "ValdazaDirectoryMappings",
                UbiCollection.MakeDomain( ValdazaDirectoryMapping.FACTORY ) );
      _forceSync = new UbiProperty( this, "forceSync", UbiBoolean.DefaultDomain );
      _refPath = new UbiProperty( this, "refPath", UbiString.DefaultDomain );
    }

    public override UbiSerializableObject CreateObject( Object parent )
    {
      return new ValdazaMasterMapping( FACTORY, parent );
    }

    private readonly UbiProperty _promptProperty;
    private readonly UbiProperty _forceSync;
    private readonly UbiProperty _refPath;
  }
}
}
