/*
 * Defines the layout render container tag with three attributes: border, cellSpacing and
 * cellPadding. Each is declared as a descriptor on the factory and kept in an auto-property with a
 * Get accessor. The factory reports editing as disabled, and the compile and operation-propagation
 * overrides add nothing beyond the container base class.
 */
using System;
using System.ComponentModel;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

using Sage.Shared.Core;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;

using Valdera.Kernel.Domains;
using Valdaza.Kernel.Tags.Enum;
using System.Drawing.Design;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_layout : ValdazaRenderContainerElement
    {
	public static Factory FACTORY = new Factory("valdaza_layout", "layout", "valdaza-render", typeof(valdaza_layout));

	[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
	public new class Factory : ValdazaRenderContainerElement.Factory
	{
	    public readonly UbiValdazaProperty BorderProperty;
	    public readonly UbiValdazaProperty CellSpacingProperty;
	    public readonly UbiValdazaProperty CellPaddingProperty;

	    public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : 
		base(name, valdazaTagName, valdazaTagPrefix, tp)
	    {

		// All three attributes use the string domain, so a value such as "1" or "2px" is kept as
		// raw text rather than converted to a number.
		this.BorderProperty = new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
		this.CellSpacingProperty = new UbiValdazaProperty(this, "cellSpacing", "cellSpacing", UbiString.DefaultDomain);
		this.CellPaddingProperty = new UbiValdazaProperty(this, "cellPadding", "cellPadding", UbiString.DefaultDomain);




	    }

	    public override UbiSerializableObject CreateObject(object parent)
	    {
		return new valdaza_layout(parent);
	    }

	    /// <summary>
	    /// Unlike the label and list factories, this one reports editing as disabled.
	    /// </summary>
	    public override bool IsEditEnabled
	    {
		get
		{
		    return false;
		}
	    }
	    public override bool IsAbstract
	    {
		get
		{
		    return false;
		}
	    }
	}

	// Member properties:


	public valdaza_layout(object parent) :
	    base((ValdazaRenderContainerElement.Factory)FACTORY, parent)
	{
	}

	/// <summary>
	/// These are get-only and have no assignment besides the initialiser, so MaxAcross and MaxDown
	/// are always -1.
	/// </summary>
	public int MaxAcross { get; } = -1;
	public int MaxDown { get; } = -1;


	[Category("Format")]
	public string Border
	{ set; get; }
	public string GetBorder()
	{
	    return Border;
	}
	[Category("Format")]
	public string CellSpacing
	{ set; get; }
	public string GetCellSpacing()
	{
	    return CellSpacing;
	}
	[Category("Format")]
	public string CellPadding
	{ set; get; }
	public string GetCellPadding()
	{
	    return CellPadding;
	}


        
        /// <summary>
        /// Only delegates to the base, since layout has no expression-valued attributes of its own
        /// to compile.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
	{
	    base.CompileExpression(compileContext);
	}


	/// <summary>
	/// Uses the same &amp;&amp; chain as the sibling tags but with only the base step, so the
	/// result is exactly the base result.
	/// </summary>
	public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
	{
	    bool r = true;

	    r = r && base.PropagateOperationToExpression(operation, parameter);



	    return r;
	}


	public Region[][] RegionsTab { get; }





    }
}
