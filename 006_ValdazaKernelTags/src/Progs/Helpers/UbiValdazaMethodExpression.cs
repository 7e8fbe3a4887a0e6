/*
 * Represents a call to a method declared in a prog script. It works in one of two modes. With a
 * resource target and a method name, the method is resolved again in the target prog's script on
 * each call. With a fixed MethodDeclaration, that declaration is called directly. A call evaluates
 * the arguments, opens a stack frame, assigns the parameters, evaluates the method body and closes
 * the frame. Statement use replaces the result with the void value.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Progs.Helpers
{
    public class UbiValdazaMethodExpression : UbiValdazaExpression
    {
        private readonly UbiValdazaResourceExpression _target;
        private readonly string _methodName;
        private bool _isStatement;

        public UbiValdazaMethodExpression(UbiValdazaResourceExpression target, string methodName, MethodDeclaration method, UbiExpression[] args)
        {
            _methodName = ValdazaElement.MakeString(methodName);
            Args = args;
            _target = target;
            Domain = method.Domain;
            // Suppose a method with 2 parameters is called with 3 arguments: the error reports the
            // method name, "2" and "3". Next, each argument is wrapped by its parameter's domain
            // in place, in the caller's array. That array is the same one Args refers to.
            if (method.ParameterCount != args.Length)
            {
                throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_ARGUMENT_NUMBER, method.Name, method.ParameterCount + "", args.Length + ""));
            }
            for (int i = 0; i < args.Length; i++)
            {
                UbiExpression expr = args[i];
                UbiDomain t = method.GetParameter(i).Domain;
                args[i] = t.MakeAssignableExpression(expr);
            }
        }

        /// <summary>
        /// This mode does no count check or argument conversion, and it leaves the target and
        /// method name unset.
        /// </summary>
        public UbiValdazaMethodExpression(MethodDeclaration method, UbiExpression[] args)
        {
            MethodDecl = method;
            Domain = method.Domain;
            Args = args;
        }

        public override UbiDomain Domain { get; }

        public override string Format(bool exact)
        {
            return _methodName + FormatArray(Args, exact, "(", ", ", ")");
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            ProgEvalContext evalContext = (ProgEvalContext)context.ExpressionContext;
            MethodDeclaration methodDecl;
            Scripting.Script script;
            // A target that does not yield an ValdazaProg makes the call return null.
            if (_target != null)
            {
                object targetValue = _target.GetValue(context, thisObj);
                if (!(targetValue is ValdazaProg))
                {
                    return null;
                }
                ValdazaProg prog = (ValdazaProg)targetValue;
                // The prog is compiled only when it reports that compilation is needed.
                if (prog.IsNeedCompilation)
                {
                    prog.Compile(evalContext.CompileContext, false);
                }
                script = prog.Script;
                methodDecl = (MethodDeclaration)script.ResolveName(_methodName);
            }
            else
            {
                methodDecl = MethodDecl;
                script = methodDecl.Script;
            }
            // All arguments are evaluated before the new frame is opened, so they are read in the
            // state that existed before the call.
            object[] objargs = new object[Args.Length];
            for (int i = 0; i < Args.Length; i++)
            {
                objargs[i] = Args[i].GetValue(context, thisObj);
            }
            // Parameters are assigned as initial assignments, with the script as the object. The
            // finally block closes the frame at the returned depth even when the body throws.
            int depth = evalContext.OpenStackFrame();
            try
            {
                for (int i = 0; i < Args.Length; i++)
                {
                    methodDecl.GetParameterExpression(i).SetValue(context, script, objargs[i], true);
                }
                object res = methodDecl.GetValue(context, script);
                return _isStatement ? Valdera.Kernel.Expressions.UbiStatement.VoidValue : res;
            }
            finally
            {
                evalContext.CloseStackFrame(depth);
            }
        }

        public override UbiExpression MakeStatement()
        {
            _isStatement = true;
            return this;
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            bool result = true;
            if (_target != null && operation is ValdazaBaseOperation)
            {
                ProgCompileContext pCtx = ((ValdazaBaseOperation)operation).ProgCompileContext;
                string resName = _target.ResourceName;
                string resType = _target.ResourceType;
                // The resource is looked up by type and name, and the loop walks its chain through
                // NextNode. The operation is applied to the matching declaration in each prog that
                // has a script, and the loop stops at the first false result.
                for (ValdazaProg prog = (ValdazaProg)pCtx.GetResource(resType, resName); prog != null && result; prog = (ValdazaProg)prog.NextNode)
                {
                    Scripting.Script script = prog.Script;
                    if (script != null)
                    {
                        UbiExpression expr = script.ResolveName(_methodName);
                        result = result && operation.ApplyTo(expr, parameter);
                    }
                }
            }
            else if (MethodDecl != null)
            {
                result = result && operation.ApplyTo(MethodDecl, parameter);
            }
            // The arguments are visited last, and only if every earlier step succeeded.
            result = result && ArrayPropagate(Args, operation, parameter);
            return result;
        }

        public MethodDeclaration MethodDecl { get; }

        public UbiExpression[] Args { get; }
    }
}
