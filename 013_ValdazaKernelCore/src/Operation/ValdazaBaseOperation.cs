/*
 * Carries an operation through compiled program structures. A resource expression is expanded
 * through the compile context into the chain of resources with that type and name. An element
 * passes the operation to its children first and then to its own expressions. Any other expression
 * propagates it itself. A false result stops further propagation, and IsLoopDetect gives
 * subclasses a per-instance record of identifiers already seen.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Resource;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Operation
{
    /// <summary>
    /// The base operation to use within Valdaza package
    /// </summary>
	public class ValdazaBaseOperation : UbiOperation
    {
        /// <summary>
        /// The valdaza compile context
        /// </summary>
        protected ProgCompileContext _compileContext;
        /// <summary>
        /// Holds one entry per identifier seen and is never cleared, so each identifier counts as
        /// new only once per operation instance.
        /// </summary>
        private readonly UbiHashtable _loopDetection;

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="ctx"></param>
		public ValdazaBaseOperation(ProgCompileContext ctx)
        {
            _compileContext = ctx;
            _loopDetection = new UbiHashtable();
        }

        /// <summary>
        /// The first call for an identifier records it and returns false, and any later call
        /// returns true. Element keys join resource name, resource type and identifier: resource
        /// "Main" of type "page" with identifier "btn" gives "Main#page#btn", and "##btn" without a
        /// parent resource. Expression identifiers are used as they are. ApplyTo in this class does
        /// not call this method.
        /// </summary>
        protected bool IsLoopDetect(UbiOperationTarget target)
        {
            // just check for loop on element and expression targets.
            if (target is ValdazaElement)
            {
                var elm = (ValdazaElement) target;
                var id = elm.Identifier;
                if (id == null)
                    return false; // cant detect loop without id

                var resname = "";
                var restype = "";
                ValdazaResource res = elm.ParentResource;
                if (res != null)
                {
                    resname = res.Name;
                    restype = res.Type;
                }

                var trackid = resname + "#" + restype + "#" + id;
                if (_loopDetection[trackid] != null)
                    return true;
                else
                    _loopDetection[trackid] = true;
            }
            else if (target is UbiValdazaExpression)
            {
                var id = ((UbiValdazaExpression) target).Identifier;
                if (id == null)
                    return false; // cant detect loop without id

                if (_loopDetection[id] != null)
                    return true;
                else
                    _loopDetection[id] = true;
            }
            return false;
        }

        /// <summary>
        /// Applying this operation to a target that can be a resource,an element or 
        /// an expression.
        /// 
        /// The function return false to stop propagation
        /// </summary>
        /// <param name="target"></param>
        /// <param name="parameter"></param>
        /// <returns>true if operation succeed</returns>
        public virtual bool ApplyTo(UbiOperationTarget target, UbiOperationParameter parameter)
        {
            var ret = true;
            // Tested before the general UbiExpression branch.
            if (target is UbiValdazaResourceExpression)
            {
                var re = (UbiValdazaResourceExpression) target;
                var resName = re.ResourceName;
                var resType = re.ResourceType;
                // Walks the chain through NextNode from the first resource returned, and stops at
                // the first resource whose propagation returns false.
                var it = _compileContext.GetResource(resType, resName);
                while (it != null && ret)
                {
                    ret = ret && it.PropagateOperation(this, parameter);
                    it = (ValdazaResource) it.NextNode;
                }
            }
            else if (target is UbiExpression)
            {
                ((UbiExpression) target).PropagateOperation(this, parameter);
            }
            else if (target is ValdazaElement)
            {
                var ro = (ValdazaElement) target;
                // Children are handled before the element's own expressions, and a false from the
                // children skips the expressions.
                ret = ret && PropagateToChild(ro, parameter);
                ret = ret && ro.PropagateOperationToExpression(this, parameter);
            }
            return ret;
        }

        public ProgCompileContext ProgCompileContext => _compileContext;

        /// <summary>
        /// Stops at the first child that returns false; subclasses can override this to change how
        /// children are visited.
        /// </summary>
        protected virtual bool PropagateToChild(ValdazaElement elm, UbiOperationParameter parameter)
        {
            var ret = true;
            var e = elm.GetChildrenEnumerator();
            while (e.MoveNext() && ret)
            {
                var child = (ValdazaElement) e.Current;
                ret = ret && child.PropagateOperation(this, parameter);
            }
            return ret;
        }
	}
}
