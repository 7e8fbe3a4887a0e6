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
  public sealed class ValdazaAssocZoneAction : ValdazaElement
  {
    /// <summary>
    /// Runs the base compile first, then records one zone action on the enclosing layout. The
    /// parent is cast to ValdazaLayout, so this element is only valid directly inside a layout; any
    /// other parent throws an invalid cast.
    /// </summary>
    public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
    {
      base.CompileI(compileContext, ignoreChild);
      Baselayout baseLayout = ((ValdazaLayout)Parent).BaseLayout;

      // Both attributes default to null so that an absent attribute can be told apart from a
      // present one and reported below.
      string zoneName = GetStringValue(ZoneName, null);
      string zoneAction = GetStringValue(ZoneAction, null);

      // Required attributes are checked in order, and the first missing one stops compilation, so
      // nothing is added to the layout for an incomplete tag.
      if ( zoneName == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ZONE_NAME, BaseType));
      }

      if ( zoneAction == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ACTION, BaseType));
      }

      baseLayout.AddZoneAction(zoneName, zoneAction);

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
    public ValdazaAssocZoneAction(object parent)
      : base(FACTORY, parent)
    {
    }//#ce

    //#cs ZoneName - TagProperty Tag.ACTION
    [Category("Layout")]
    public string ZoneName { get; set; }

    //#cs Get ZoneName - ReadProperty Tag.ACTION
    public string GetZoneName() => ZoneName;
    //#ce

    //#ce

    //#cs ZoneAction - TagProperty Tag.ACTION
    [Category("Layout")]
    public string ZoneAction { get; set; }
    //#ce

    //#cs Get ZoneAction - ReadProperty Tag.ACTION
    public string GetZoneAction() => ZoneAction;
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

    //#cs Factory - Factory ValdazaAssocZoneAction valdaza-layout assoczoneaction
    //#cs { Factory declaration
    [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
    public class Factory : ValdazaElement.Factory
    {
      //#cs { Properties
      public readonly UbiValdazaProperty ZoneNameProperty;
      public readonly UbiValdazaProperty ZoneActionProperty;
      //#ce

      //#cs Factory Constructor
      public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) 
      {
        //#cs { Create properties
        ZoneNameProperty = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
        // The attribute is read from the tag as "action", not "zoneAction", which is why the
        // missing-attribute error names the action attribute.
        ZoneActionProperty = new UbiValdazaProperty(this, "zoneAction", "action", UbiString.DefaultDomain);
	//#ce
      }
      //#ce

      //#cs CreateObject - CreateI
      public override UbiSerializableObject CreateObject(object parent)
      {
        return new ValdazaAssocZoneAction(parent);
      }
      //#ce

      //#cs IsEditEnabled
      public override bool IsEditEnabled => false;

      public override bool IsAbstract => false;
      //#ce
    }
    //#ce

    //#cs Factory - Var
    public static Factory FACTORY = new Factory("ValdazaAssocZoneAction", "assoczoneaction", "valdaza-layout", typeof(ValdazaAssocZoneAction));
    //#ce
    //#ce
  }

}
