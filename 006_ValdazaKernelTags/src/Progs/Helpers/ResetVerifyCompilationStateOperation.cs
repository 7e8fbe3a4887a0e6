using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Tags.Progs.Helpers
{
	/// <summary>
	/// Propagation algorith to reset the verify state of all Valdaza Resources
	///
	///	This propagation must be used when a prog is modified in e.g MiniStudio after an Analyze.
	///	Without this all subsequant script evaluation will still succeed although prog resources can changed!
	/// </summary>
    public class ResetVerifyCompilationStateOperation : ValdazaBaseOperation 
    {
        public ResetVerifyCompilationStateOperation(ProgCompileContext ctx) : base(ctx)
        {
        }

        /// <summary>
        /// Resets the verify flags on elm and everything reachable from it.
        /// </summary>
        public static void ResetVerifyCompilationState(ValdazaElement elm, ProgCompileContext pCtx)
        {
            ResetVerifyCompilationStateOperation op = new ResetVerifyCompilationStateOperation(pCtx);
            elm.PropagateOperation(op, null);
        }
        
        public override bool ApplyTo(UbiOperationTarget target, UbiOperationParameter parameter)
        {
            if (target == null)
            {
                return true;
            }

            // Stops at nodes already visited, so cyclic references between progs end the walk.
            if (IsLoopDetect(target))
            {
                return true;
            }

            if (target is ValdazaResource)
            {
                ValdazaResource resource = (ValdazaResource)target;
                // Resources that do not need compiling are skipped along with their children.
                if (!resource.ShouldCompile())
                {
                    return true;
                }
            }

            // A Script's flag is cleared here; if it is also an ValdazaElement, the next block clears
            // it again and walks its children.
            if (target is Scripting.Script)
            {
                Scripting.Script script = (Scripting.Script)target;
                script.AlreadyVerify = false;
            }
            if (target is ValdazaElement)
            {
                ValdazaElement elm = (ValdazaElement)target;
                elm.AlreadyVerify = false;
                PropagateToChild(elm, parameter);
            }

            return true;
        }
    }    
}
