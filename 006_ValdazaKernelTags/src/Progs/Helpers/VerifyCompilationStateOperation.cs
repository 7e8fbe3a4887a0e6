/*
 * Walks an element tree to decide whether it must be recompiled, given a table of resources being
 * reloaded. VerifyCompilationState starts the walk with a fresh CompilationStateResult. ApplyTo
 * sends elements and expressions to their own handlers. Elements visit their children, their own
 * expressions and any script, chained resource or layout; expressions flag resource names found in
 * the reload table. Each sub-check uses a fresh result and only raises the caller's
 * NeedCompilation flag, never clears it, so one hit anywhere marks the whole walk. Result starts
 * empty, and nothing here adds to it.
 */
namespace Valdaza.Kernel.Tags.Progs.Helpers
{
	using System;
	using System.Collections;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.Operation;
	using Valdaza.Kernel.Core.Resource;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Expressions;
	
	public class VerifyCompilationStateOperation : Valdaza.Kernel.Core.Operation.ValdazaBaseOperation
	{
		/// <summary>
		/// Keyed by resource name; a non-null entry means that resource is being reloaded.
		/// </summary>
		private readonly Valdera.Kernel.Collections.UbiHashtable _reloadRes;

		public VerifyCompilationStateOperation(Valdaza.Kernel.Core.Compiler.ProgCompileContext ctx, Valdera.Kernel.Collections.UbiHashtable reloadRes) : base(ctx)
		{
			Result = new Valdera.Kernel.Collections.UbiArrayList();
			_reloadRes = reloadRes;
		}

		public override bool ApplyTo(Valdera.Kernel.Expressions.UbiOperationTarget target, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			try
			{
				// Null targets, targets already seen by loop detection, and resources that should
				// not compile are skipped with true so the walk continues.
				if(target == null) {
					return true;
				}
				if(IsLoopDetect(target)) {
					return true;
				}
				if(target is ValdazaResource && !((ValdazaResource)target).ShouldCompile()) {
					return true;
				}
				if(target is ValdazaElement) {
					ValdazaElement elm = (ValdazaElement)target;
					// An element already flagged for compilation marks the result at once, before
					// its subtree is checked.
					if(elm.IsNeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
					
					// Breaks cycles: a target reached again while its own check is still running
					// returns immediately.
					if(elm.CheckInProgress) {
						return true;
					}
					elm.CheckInProgress = true;
					
					// Already verified elements are not descended into; the in-progress flag is
					// cleared first.
					if(elm.AlreadyVerify) {
						elm.CheckInProgress = false;
						return true;
					}
	
					this.ApplyToElement(elm, parameter);
					// Clears the element's cache when the walk below found a need that the
					// element's own flag did not show.
					if(((CompilationStateResult)parameter).NeedCompilation && !elm.IsNeedCompilation) {
						elm.InvalidateCache();
					}
	
					elm.CheckInProgress = false;
				} else if(target is UbiExpression) {
					UbiExpression exp = (UbiExpression)target;
					// Expressions get their own result, and only a true value is copied outward.
					CompilationStateResult r = new CompilationStateResult();
					this.ApplyToExpression(exp, r);
					if(r.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				throw new Valdera.Kernel.Core.UbiException(ex, "fail ApplyTo : " + target);
			}
		}

		public bool ApplyToElement(ValdazaElement elm, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			try
			{
				// Children are checked first, then the element's own expressions, then the extras
				// for its kind.
				this.PropagateToChild(elm, parameter);
				elm.PropagateOperationToExpression(this, parameter);
				
				if(elm is ValdazaProg) {
					Valdaza.Kernel.Tags.Progs.Scripting.Script scripting = ((ValdazaProg)elm).Script;
					if(scripting != null) {
						CompilationStateResult r = new CompilationStateResult();
						// The script is checked with its own result so that only a positive
						// outcome reaches the caller.
						this.ApplyTo(scripting, r);
						if(r.NeedCompilation) {
							((CompilationStateResult)parameter).NeedCompilation = true;
						}
					}
				} else if(elm is ValdazaRenderChainedElement) {
					ValdazaRenderChainedElement chainedElement = (ValdazaRenderChainedElement)elm;
					CompilationStateResult r1 = new CompilationStateResult();
					// A chained element checks its resource chain and its data source chain, each
					// with a separate result.
					this.ApplyToChain(chainedElement.GetResource(_compileContext, null, false, null, true), r1);
					if(r1.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
					CompilationStateResult r2 = new CompilationStateResult();
					this.ApplyToChain(chainedElement.GetDataSource(_compileContext, null, false, null), r2);
					if(r2.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
				} else if(elm is ValdazaRenderContainerElement) {
					ValdazaRenderContainerElement containerElement = (ValdazaRenderContainerElement)elm;
					CompilationStateResult r = new CompilationStateResult();
					// A container element checks its layout resource chain.
					this.ApplyToChain(containerElement.GetLayoutResource(null, false), r);
					if(r.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
				}

				return true;
			}
			catch(Exception ex)
			{
				throw new Valdera.Kernel.Core.UbiException(ex, "fail ApplyToElement : " + elm.Identifier);
			}
		}

		/// <summary>
		/// A resource is followed through NextNode links until null, and each link gets a fresh
		/// result; an element propagates with the caller's result directly. Anything else,
		/// including null, is ignored, and the method always returns true.
		/// </summary>
		protected bool ApplyToChain(Object obj, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			if(obj is ValdazaResource) {
				for(ValdazaResource r = (ValdazaResource)obj; r != null; r = ((ValdazaResource)r.NextNode)) {
					CompilationStateResult r1 = new CompilationStateResult();
					r.PropagateOperation(this, r1);
					if(r1.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
				}
			} else if(obj is ValdazaElement) {
				((ValdazaElement)obj).PropagateOperation(this, parameter);
			}
			return true;
		}

		public bool ApplyToExpression(Valdera.Kernel.Expressions.UbiExpression exp, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			try
			{
				if(exp is Valdaza.Kernel.Core.Expression.UbiValdazaResourceExpression) {
					Valdaza.Kernel.Core.Expression.UbiValdazaResourceExpression resourceExp = (Valdaza.Kernel.Core.Expression.UbiValdazaResourceExpression)exp;
					string resName = resourceExp.ResourceName;
					// The reload table is indexed by ResourceName; the expression's own parts are
					// still visited afterwards.
					if(((Hashtable)_reloadRes)[resName] != null) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
					resourceExp.PropagateOperation(this, parameter);
				} else if(exp is Valdaza.Kernel.Tags.Progs.Scripting.Script) {
					Valdaza.Kernel.Tags.Progs.Scripting.Script scp = (Valdaza.Kernel.Tags.Progs.Scripting.Script)exp;
					// Re-entry guard, so a script reached again while it is being checked is
					// skipped.
					if(scp.AlreadyCheckInProgress){
						return true;
					}
					// A script that was verified earlier but is not compiled needs compilation.
					if(scp.AlreadyVerify && !scp.IsCompiled) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
					scp.AlreadyCheckInProgress = true;
					
					// Properties are checked first and methods second, each item with its own
					// result.
					UbiArrayList props = (UbiArrayList)scp.Properties;
					for(int i = 0 ; i < props.Count ; i++ ) {
						CompilationStateResult r = new CompilationStateResult();
						((UbiExpression)props[i]).PropagateOperation(this, r);
						if(r.NeedCompilation) {
							((CompilationStateResult)parameter).NeedCompilation = true;
						}
					}
					UbiArrayList methods = (UbiArrayList)scp.Methods;
					for(int i = 0 ; i < methods.Count ; i++) {
						CompilationStateResult r = new CompilationStateResult();
						((Valdaza.Kernel.Tags.Progs.Scripting.MethodDeclaration)methods[i]).PropagateOperation(this, r);
						if(r.NeedCompilation) {
							((CompilationStateResult)parameter).NeedCompilation = true;
						}
					}
					
					// The guard is cleared only after both loops finish.
					scp.AlreadyCheckInProgress = false;
				} else {
					// Any other expression propagates with the caller's result directly.
					exp.PropagateOperation(this, parameter);
				}
				return true;
			}
			catch(Exception exception)
			{
				throw new Valdera.Kernel.Core.UbiException(exception, "fail ApplyToExpression : " + exp);
			}
		}

		/// <summary>
		/// Stops at the first child whose propagation returns false and returns whether every
		/// visited child succeeded; each child's need flag still reaches the caller.
		/// </summary>
		protected override bool PropagateToChild(ValdazaElement elm, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			try
			{
				bool result = true;
				IEnumerator childElementEnumerator = elm.GetChildrenEnumerator();
				while(childElementEnumerator.MoveNext() && result) {
					ValdazaElement childElement = (ValdazaElement)childElementEnumerator.Current;
					CompilationStateResult r = new CompilationStateResult();
					result = result && childElement.PropagateOperation(this, r);
					if(r.NeedCompilation) {
						((CompilationStateResult)parameter).NeedCompilation = true;
					}
				}
				return result;
			}
			catch(Exception ex)
			{
				throw new Valdera.Kernel.Core.UbiException(ex, "fail PropagateToChild : " + elm.Identifier);
			}
		}

		public UbiArrayList Result { get; }

		/// <summary>
		/// Returns true when anything reachable needs recompiling, e.g. a resource expression
		/// naming "X" while reloadRes holds "X" sets the flag, which bubbles up to this result.
		/// </summary>
		internal static bool VerifyCompilationState(Valdaza.Kernel.Core.CoreElements.ValdazaElement elm,
			Valdaza.Kernel.Core.Compiler.ProgCompileContext pCtx, UbiHashtable reloadRes)
		{
			VerifyCompilationStateOperation op = new VerifyCompilationStateOperation(pCtx, reloadRes);
			CompilationStateResult r = new CompilationStateResult();
			elm.PropagateOperation(op, r);
			return r.NeedCompilation;
		}
}

}
