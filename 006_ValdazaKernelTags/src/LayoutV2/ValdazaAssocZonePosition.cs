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
  public sealed class ValdazaAssocZonePosition : ValdazaElement
  {
    /// <summary>
    /// Records a position for a named zone on the enclosing layout. Only the zone name is required;
    /// every coordinate attribute may be absent.
    /// </summary>
    public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
    {
      base.CompileI(compileContext, ignoreChild);
      Baselayout baseLayout = ((ValdazaLayout)Parent).BaseLayout;

      // Each attribute reads as null when absent, and the nulls are passed on unchanged to the
      // coordinate form below.
      string zoneName = GetStringValue(ZoneName, null);
      string x = GetStringValue(X, null);
      string y = GetStringValue(Y, null);
      string z = GetStringValue(Z, null);
      string w = GetStringValue(W, null);
      string h = GetStringValue(H, null);
      string mode = GetStringValue(Mode, null);
      string pos = GetStringValue(Pos, null);

      if ( zoneName == null )
      {
        throw new UbiException(ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ZONE_NAME, BaseType));
      }

      // A single "pos" attribute takes precedence. When it is present, x, y, z, w, h and mode are
      // ignored even if they are also set; when it is absent, those six values are passed as they
      // are, possibly null.
      if ( pos == null )
      {
        baseLayout.GetZoneDesc(zoneName).AddPosition(x, y, z, w, h, mode);
      }
      else
      {
        baseLayout.GetZoneDesc(zoneName).AddPosition(pos);
      }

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
    public ValdazaAssocZonePosition(object parent)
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

    //#cs X - TagProperty Tag.ACTION
    [Category("Layout")]
    public string X { get; set; }

    //#cs Get X - ReadProperty Tag.ACTION
    public string GetX() => X;
    //#ce

    //#ce

    //#cs Y - TagProperty Tag.ACTION
    [Category("Layout")]
    public string Y { get; set; }

    //#cs Get Y - ReadProperty Tag.ACTION
    public string GetY() => Y;
    //#ce

    //#ce

    //#cs Z - TagProperty Tag.ACTION
    [Category("Layout")]
    public string Z { get; set; }

    //#cs Get Z - ReadProperty Tag.ACTION
    public string GetZ() => Z;
    //#ce

    //#ce

    //#cs W - TagProperty Tag.ACTION
    [Category("Layout")]
    public string W { get; set; }

    //#cs Get W - ReadProperty Tag.ACTION
    public string GetW() => W;
    //#ce

    //#ce

    //#cs H - TagProperty Tag.ACTION
    [Category("Layout")]
    public string H { get; set; }

    //#cs Get H - ReadProperty Tag.ACTION
    public string GetH() => H;
    //#ce

    //#ce

    //#cs Mode - TagProperty Tag.ACTION
    [Category("Layout")]
    public string Mode { get; set; }

    //#cs Get Mode - ReadProperty Tag.ACTION
    public string GetMode() => Mode;
    //#ce

    //#ce

    //#cs Pos - TagProperty Tag.ACTION
    [Category("Layout")]
    public string Pos { get; set; }

    //#cs Get Pos - ReadProperty Tag.ACTION
    public string GetPos() => Pos;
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

    //#cs Factory - Factory ValdazaAssocZonePosition valdaza-layout assoczoneposition
    //#cs { Factory declaration
    [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
    public class Factory : ValdazaElement.Factory
    {
      //#cs { Properties
      public readonly UbiValdazaProperty ZoneNameProperty;
      public readonly UbiValdazaProperty XProperty;
      public readonly UbiValdazaProperty YProperty;
      public readonly UbiValdazaProperty ZProperty;
      public readonly UbiValdazaProperty WProperty;
      public readonly UbiValdazaProperty HProperty;
      public readonly UbiValdazaProperty ModeProperty;
      public readonly UbiValdazaProperty PosProperty;
      //#ce

      //#cs Factory Constructor
      public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) 
      {
        //#cs { Create properties
        ZoneNameProperty = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
        XProperty = new UbiValdazaProperty(this, "x", "x", UbiString.DefaultDomain);
        YProperty = new UbiValdazaProperty(this, "y", "y", UbiString.DefaultDomain);
        ZProperty = new UbiValdazaProperty(this, "z", "z", UbiString.DefaultDomain);
        WProperty = new UbiValdazaProperty(this, "w", "w", UbiString.DefaultDomain);
        HProperty = new UbiValdazaProperty(this, "h", "h", UbiString.DefaultDomain);
        ModeProperty = new UbiValdazaProperty(this, "mode", "mode", UbiString.DefaultDomain);
        PosProperty = new UbiValdazaProperty(this, "pos", "pos", UbiString.DefaultDomain);
	//#ce
      }
      //#ce

      //#cs CreateObject - CreateI
      public override UbiSerializableObject CreateObject(object parent)
      {
        return new ValdazaAssocZonePosition(parent);
      }
      //#ce

      //#cs IsEditEnabled
      public override bool IsEditEnabled => false;

      public override bool IsAbstract => false;
      //#ce
    }
    //#ce

    //#cs Factory - Var
    public static Factory FACTORY = new Factory("ValdazaAssocZonePosition", "assoczoneposition", "valdaza-layout", typeof(ValdazaAssocZonePosition));
    //#ce
    //#ce
  }

}
