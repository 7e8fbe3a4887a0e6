using System.ComponentModel;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;
using static Valdaza.Kernel.Core.Globalization.EngineLocalizedStrings;

namespace Valdaza.Kernel.Tags.LayoutV2
{
  public sealed class ValdazaElementDelimiter : ValdazaElement
  {
    /// <summary>
    /// Adds a delimiter to the enclosing layout. The zone name and tag type are required, while
    /// tagRef may be null and tagCount defaults to 1.
    /// </summary>
    public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
    {
      base.CompileI(compileContext, ignoreChild);
      Baselayout baseLayout = ((ValdazaLayout)Parent).BaseLayout;

      string tagRef = GetStringValue(TagRef, null);
      string tagType = GetStringValue(TagType, null);
      string tagCount = GetStringValue(TagCount, null);
      string zoneName = GetStringValue(ZoneName, null);

      // The zone name is checked before the tag type, so a tag missing both reports only the zone
      // name.
      if ( zoneName == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ZONE_NAME, BaseType));
      }

      if ( tagType == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_TAG_TYPE, BaseType));
      }

      // Maps the tag type to an index: id and name both give 0, type gives 1 and all gives 2.
      // Comparison is exact and case-sensitive, and any other value keeps the default 0, the same
      // as id or name, without an error.
      int tagTypeIndex = 0;
      if ( tagType.Equals(LayoutStrings.TARGET_TYPE_ID) )
      {
        tagTypeIndex = 0;
      }
      else if ( tagType.Equals(LayoutStrings.TARGET_TYPE_NAME) )
      {
        tagTypeIndex = 0;
      }
      else if ( tagType.Equals(LayoutStrings.TARGET_TYPE_TYPE) )
      {
        tagTypeIndex = 1;
      }
      else if ( tagType.Equals(LayoutStrings.TARGET_TYPE_ALL) )
      {
        tagTypeIndex = 2;
      }

      // When tagCount is absent the count is 1. When it is present, it is parsed as an integer, so
      // a non-numeric value fails in the parse rather than falling back to 1.
      int intTagCount = 1;
      if ( tagCount != null )
      {
        intTagCount = UbiInteger.Parse(tagCount);
      }

      // The first argument is always 1 for this element. The tag type index and the count come
      // from the attribute mapping above.
      baseLayout.AddDelimiter(1, tagTypeIndex, tagRef, intTagCount, zoneName);
    }

    //#cs Valdaza - Valdaza
    public override string ResourceType => Valdaza.Kernel.Core.Resource.ValdazaResourceStrings.LAYOUT_RESOURCE; //#ce

    //#cs Valdaza - Valdaza
    [ReadOnly(true)]
    [Browsable(false)]
    public override bool IsElementEditable => true; //#ce

    //#cs Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public ValdazaElementDelimiter(object parent)
      : base(FACTORY, parent)
    {
    }//#ce

    //#cs TagRef - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("Layout")]
    public string TagRef { get; set; }

    //#cs Get TagRef - ReadProperty Tag.ACTION
    public string GetTagRef() => TagRef;
    //#ce

    //#ce

    //#cs TagType - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("Layout")]
    public string TagType { get; set; }

    //#cs Get TagType - ReadProperty Tag.ACTION
    public string GetTagType() => TagType;
    //#ce

    //#ce

    //#cs TagCount - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("Layout")]
    public string TagCount { get; set; }

    //#cs Get TagCount - ReadProperty Tag.ACTION
    public string GetTagCount() => TagCount;
    //#ce

    //#ce

    //#cs ZoneName - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("Layout")]
    public string ZoneName { get; set; }

    //#cs Get ZoneName - ReadProperty Tag.ACTION
    public string GetZoneName() => ZoneName;
    //#ce

    //#ce

    //#cs ValdazaEditGroup - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("DesignTime")]
    public string ValdazaEditGroup { get; set; }

    //#cs Get ValdazaEditGroup - ReadProperty Tag.ACTION
    public string GetValdazaEditGroup() => ValdazaEditGroup;
    //#ce

    //#ce

    //#cs ValdazaEditImage - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("DesignTime")]
    public string ValdazaEditImage { get; set; }

    //#cs Get ValdazaEditImage - ReadProperty Tag.ACTION
    public string GetValdazaEditImage() => ValdazaEditImage;
    //#ce

    //#ce

    //#cs ValdazaEditParentElement - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("DesignTime")]
    public string ValdazaEditParentElement { get; set; }

    //#cs Get ValdazaEditParentElement - ReadProperty Tag.ACTION
    public string GetValdazaEditParentElement() => ValdazaEditParentElement;
    //#ce

    //#ce

    //#cs Nowrap - TagProperty Tag.ACTION
    [ReadOnly(true)]
    [Category("Layout")]
    public string Nowrap { get; set; }

    //#cs Get Nowrap - ReadProperty Tag.ACTION
    public string GetNowrap() => Nowrap;
    //#ce

    //#ce

    //#cs CompileExpression
    protected override void CompileExpression(ProgCompileContext compileContext)
    {
      //#cs Super CompileExpression
      base.CompileExpression(compileContext);
      //#ce
    }

    //#cs OperationProvider - Operation
    public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
    {
      //#cs Super OperationProvider
      return base.PropagateOperationToExpression(operation, parameter);
      //#ce
    }
    //#ce

    //#cs Factory - Factory ValdazaElementDelimiter valdaza-layout elementdelimiter
    //#cs { Factory declaration
    [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
    public class Factory : ValdazaElement.Factory
    {
      //#cs { Properties
      public readonly UbiValdazaProperty TagRefProperty;
      public readonly UbiValdazaProperty TagTypeProperty;
      public readonly UbiValdazaProperty TagCountProperty;
      public readonly UbiValdazaProperty ZoneNameProperty;
      /// <summary>
      /// The design-time and nowrap attributes are declared so the tag can carry them, but
      /// compilation does not read them.
      /// </summary>
      public readonly UbiValdazaProperty ValdazaEditGroupProperty;
      public readonly UbiValdazaProperty ValdazaEditImageProperty;
      public readonly UbiValdazaProperty ValdazaEditParentElementProperty;
      public readonly UbiValdazaProperty NowrapProperty;
      //#ce

      //#cs Factory Constructor
      public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) 
      {
        //#cs { Create properties
        TagRefProperty = new UbiValdazaProperty(this, "tagRef", "tagRef", UbiString.DefaultDomain);
        TagTypeProperty = new UbiValdazaProperty(this, "tagType", "tagType", UbiString.DefaultDomain);
        TagCountProperty = new UbiValdazaProperty(this, "tagCount", "tagCount", UbiString.DefaultDomain);
        ZoneNameProperty = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
        ValdazaEditGroupProperty = new UbiValdazaProperty(this, "valdazaEditGroup", "valdazaEditGroup", UbiString.DefaultDomain);
        ValdazaEditImageProperty = new UbiValdazaProperty(this, "valdazaEditImage", "valdazaEditImage", UbiString.DefaultDomain);
        ValdazaEditParentElementProperty = new UbiValdazaProperty(this, "valdazaEditParentElement", "valdazaEditParentElement", UbiString.DefaultDomain);
        NowrapProperty = new UbiValdazaProperty(this, "nowrap", "nowrap", UbiString.DefaultDomain);
	//#ce
      }
      //#ce

      //#cs CreateObject - CreateI
      public override UbiSerializableObject CreateObject(object parent)
      {
        return new ValdazaElementDelimiter(parent);
      }
      //#ce

      //#cs IsEditEnabled
      public override bool IsEditEnabled => false;

      public override bool IsAbstract => false;
      //#ce
    }
    //#ce

    //#cs Factory - Var
    public static Factory FACTORY = new Factory("ValdazaElementDelimiter", "elementdelimiter", "valdaza-layout", typeof(ValdazaElementDelimiter));
    //#ce
    //#ce
  }

}
