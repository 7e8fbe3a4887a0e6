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
  public sealed class ValdazaAssocZoneParam : ValdazaElement
  {
    /// <summary>
    /// Adds one named parameter to the zone description of the enclosing layout. The parent must be
    /// an ValdazaLayout, as in the other zone elements.
    /// </summary>
    public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
    {
      base.CompileI(compileContext, ignoreChild);
      Baselayout baseLayout = ((ValdazaLayout)Parent).BaseLayout;

      string zoneName = GetStringValue(ZoneName, null);
      string paramName = GetStringValue(ParamName, null);
      string paramValue = GetStringValue(ParamValue, null);

      // All three attributes are required and are checked in this order, so the error always
      // reports the first missing one and no partial parameter is ever added.
      if ( zoneName == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ZONE_NAME, BaseType));
      }

      if ( paramName == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_PARAM_NAME, BaseType));
      }

      if ( paramValue == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_PARAM_VALUE, BaseType));
      }

      // The zone is looked up by name on the layout, and the parameter is attached to whatever
      // description that lookup returns.
      baseLayout.GetZoneDesc(zoneName).AddParameter(paramName, paramValue);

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
    public ValdazaAssocZoneParam(object parent)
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

    //#cs ParamName - TagProperty Tag.ACTION
    [Category("Layout")]
    public string ParamName { get; set; }

    //#cs Get ParamName - ReadProperty Tag.ACTION
    public string GetParamName() => ParamName;
    //#ce

    //#ce

    //#cs ParamValue - TagProperty Tag.ACTION
    [Category("Layout")]
    public string ParamValue { get; set; }

    //#cs Get ParamValue - ReadProperty Tag.ACTION
    public string GetParamValue() => ParamValue;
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

    //#cs Factory - Factory ValdazaAssocZoneParam valdaza-layout assoczoneparam
    //#cs { Factory declaration
    [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
    public class Factory : ValdazaElement.Factory
    {
      //#cs { Properties
      public readonly UbiValdazaProperty ZoneNameProperty;
      public readonly UbiValdazaProperty ParamNameProperty;
      public readonly UbiValdazaProperty ParamValueProperty;
      //#ce

      //#cs Factory Constructor
      public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) 
      {
        //#cs { Create properties
        ZoneNameProperty = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
        ParamNameProperty = new UbiValdazaProperty(this, "paramName", "paramName", UbiString.DefaultDomain);
        ParamValueProperty = new UbiValdazaProperty(this, "paramValue", "paramValue", UbiString.DefaultDomain);
	//#ce
      }
      //#ce

      //#cs CreateObject - CreateI
      public override UbiSerializableObject CreateObject(object parent)
      {
        return new ValdazaAssocZoneParam(parent);
      }
      //#ce

      //#cs IsEditEnabled
      public override bool IsEditEnabled => false;

      public override bool IsAbstract => false;
      //#ce
    }
    //#ce

    //#cs Factory - Var
    public static Factory FACTORY = new Factory("ValdazaAssocZoneParam", "assoczoneparam", "valdaza-layout", typeof(ValdazaAssocZoneParam));
    //#ce
    //#ce
  }

}
