/*
 * Gathers the dependencies of an element tree into a list as an operation spreads through it. Bit
 * flags in the mode choose what is gathered: dictionary entries looked up by id, and render
 * elements that carry a Class, with ValdazaProg targets optionally skipped. Render-method calls
 * that name a page are followed into that page resource and the pages chained after it.
 * BuildDependencies is the entry point: it wraps the caller's list and starts propagation from one
 * element.
 */
using System;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Tags.Dictionaries;
using Valdaza.Kernel.Tags.Dictionaries.Helpers;
using Valdaza.Kernel.Tags.Progs.Helpers;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Tags.Progs;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	public class BuildDependancyOperation : ValdazaBaseOperation
	{
		public static int SELECT_RESOURCE_ONLY = 1;
		public static int SELECT_ELEMENT_ONLY = 2;

		/// <summary>
		/// Mode flags are combined with OR and tested with &amp;: IGNORE_VALDAZA_PROG skips
		/// ValdazaProg targets, bit 12 turns on dictionary-entry lookup and bit 13 turns on
		/// gathering of styled render elements.
		/// </summary>
		public static int IGNORE_VALDAZA_PROG = 1;
        public static int SELECT_VALDAZA_ENTRY = (1 << 12); 
        public static int SELECT_VALDAZA_STYLE = (1 << 13);

		private int _mode;
		private ProgEvalContext _evalCtx;
		public BuildDependancyOperation(ProgEvalContext evalCtx, int mode)
			:base(evalCtx.CompileContext)
		{
			Result = new UbiArrayList();
			this._mode = mode;
            this._evalCtx = evalCtx;
		}

        /// <summary>
        /// Appends into the caller's list, so several runs can gather into one list; the other
        /// constructor starts with a new empty list.
        /// </summary>
        public BuildDependancyOperation(ProgEvalContext evalCtx, UbiArrayList result, int mode)
            : base(evalCtx.CompileContext)
        {
            Result = result;
            this._mode = mode;
            this._evalCtx = evalCtx;
        }

		public override bool ApplyTo(UbiOperationTarget target, UbiOperationParameter parameter)
		{

			if (IsLoopDetect(target))
				return true;
            
            // The dictionary expression is resolved to its dictionary, and the entry named by its
            // Id is added; true is returned without calling base.ApplyTo, whether or not a
            // dictionary was found.
            if(target is UbiDictExpression && (_mode & SELECT_VALDAZA_ENTRY) != 0)
            {
                UbiDictExpression e = (UbiDictExpression)target;
                ValdazaDictionary d = e.GetDictionary(_evalCtx, null);
                if(d != null)
                {
                    string id = e.Id;
                    object o = d.SearchElementByName(_evalCtx.CompileContext, _evalCtx, id);
                    Result.Add(o);
                }
                return true;
            }

            // A render element with a non-null Class is added but not returned from, so
            // base.ApplyTo below still runs for it.
            if (target is ValdazaRenderElement && (_mode & SELECT_VALDAZA_STYLE) != 0)
            {
                ValdazaRenderElement e = (ValdazaRenderElement)target;
                if (e.Class != null)
                    Result.Add(e);
            }
            else if (target is ValdazaProg && (_mode & IGNORE_VALDAZA_PROG) != 0)
            {
                return true;
            }
            else if (target is UbiValdazaMethodExpression)
            {
                UbiValdazaMethodExpression e = (UbiValdazaMethodExpression)target;
                if (e.MethodDecl is RenderMethod)
                {
                    bool result = true;
                    // The first argument must be a constant page name; each page in the NextNode
                    // chain is visited while it is a valdaza_page. For pages A, B, C where B
                    // returns false, C is never visited and false is returned. A non-constant
                    // argument or a null name returns true with nothing visited.
                    UbiExpression p = e.Args[0];
                    if(p is UbiConstantExpression)
                    {
                        string pageName = (string)p.ConstantValue;
                        if(pageName != null)
                        {
                            ValdazaResource res = (ValdazaResource)ProgCompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, pageName); 
                            while(res != null && res is valdaza_page && result)
                            {
                                result = result & (ApplyTo(res, parameter));                    
                                res = (ValdazaResource)res.NextNode;
                            }
                        }
                    }
                    return result;
                }
            }

            return base.ApplyTo(target, parameter);
        }

        public UbiArrayList Result { get; private set; }

        public static void BuildDependencies(ValdazaElement elm, UbiArrayList result, int mode, int param, Object evalCx)
        {
            BuildDependancyOperation op = new BuildDependancyOperation((ProgEvalContext)evalCx, result, mode);
            elm.PropagateOperation(op, null);
        }
	}
}
