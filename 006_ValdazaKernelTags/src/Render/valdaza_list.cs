/*
 * Registers the concrete list tag. Apart from its factory entry and CreateObject, everything is
 * inherited from valdaza_listBase, and its compile and propagation overrides only call the base.
 */
using System;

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


namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// List tag registered as "list"; its behaviour and attributes all come from valdaza_listBase.
    /// </summary>
    public sealed class valdaza_list : valdaza_listBase
    {
	/// <summary>
	/// Tag name "list" under the "valdaza-render" prefix; the instance constructor passes this
	/// FACTORY to the base.
	/// </summary>
	public static Factory FACTORY = new Factory("valdaza_list", "list", "valdaza-render", typeof(valdaza_list));

	[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
	public new class Factory : valdaza_listBase.Factory
	{
	    public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
	    {

	    }

	    /// <summary>
	    /// Creates a list for the parent; because IsAbstract is false, this factory builds
	    /// instances directly, unlike the linebreak factory.
	    /// </summary>
	    public override UbiSerializableObject CreateObject(object parent)
	    {
		return new valdaza_list(parent);
	    }

	    public override bool IsEditEnabled
	    {
		get
		{
		    return true;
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


	public valdaza_list(object parent) : base(FACTORY, parent)
	{
	}



        
        /// <summary>
        /// Nothing to compile beyond what the base class handles.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
	{
	    base.CompileExpression(compileContext);
	}


	/// <summary>
	/// Keeps the same &amp;&amp; shape as the sibling tags, but with no expressions of its own the
	/// result equals the base call's.
	/// </summary>
	public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
	{
	    bool r = true;

	    r = r && base.PropagateOperationToExpression(operation, parameter);



	    return r;
	}





    }
}
