/*
 * Defines linebreak as an abstract render tag with no attributes of its own. Its factory reports
 * IsAbstract and throws UbiException from CreateObject, so instances come only from subclasses
 * that pass their own factory to the public constructor.
 */
using System;
using System.Drawing.Design;

using Valdera.Desktop.Design;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;

using Sage.Shared.Core;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreEnums;



using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;


using Valdaza.Kernel.Tags.Enum;


namespace Valdaza.Kernel.Tags.Render
{
    public class valdaza_linebreak : ValdazaRenderElement
    {
	public static Factory FACTORY = new Factory ("valdaza_linebreak", "linebreak", "valdaza-render", typeof (valdaza_linebreak));
	[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
	public new class Factory : ValdazaRenderElement.Factory
	{
	    public Factory (string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base (name, valdazaTagName, valdazaTagPrefix, tp)
	    { 

	    }

	    public override bool IsAbstract
	    {
		get
		{
		    return true;
		}
	    }
	    public override bool IsEditEnabled
	    {
		get
		{
		    return true;
		}
	    }

	    public override UbiSerializableObject CreateObject(object parent)
	    {
		// Any attempt to build an instance from this abstract factory fails here instead of
		// returning an object.
		throw new UbiException(" class");
	    }
	}
        

        
	/// <summary>
	/// Takes the factory from the caller instead of the static FACTORY, so a subclass can register
	/// its own tag through its own factory.
	/// </summary>
	public valdaza_linebreak (valdaza_linebreak.Factory factory, object parent) : base (factory, parent)
	{
	}




	protected override void CompileExpression (ProgCompileContext compileContext)
	{
	    // Only the base compile runs, since no attribute of this tag holds an expression.
	    base.CompileExpression (compileContext);
	
	
	
	}



	/// <summary>
	/// Returns the base result unchanged; there is no tag-specific expression to visit.
	/// </summary>
	public override bool PropagateOperationToExpression (UbiOperation operation, UbiOperationParameter parameter)
	{
	    bool r = true;

	    r = r && base.PropagateOperationToExpression (operation, parameter);



	    return r;
	}



    }
}
