/*
 * Eval statement of a prog. A single expression attribute is parsed from text, compiled in place
 * and passed to a new EvalStatement when a block is built. The factory declares that attribute in
 * full-expression mode and creates instances. The Expression property parses on set and formats on
 * get. GetExpression evaluates the stored form against a ProgEvalContext.
 */
namespace Valdaza.Kernel.Tags.Progs
{
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Diagnostics;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Reflection;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using System;
    using Valdaza.Kernel.Tags.Progs.Scripting;

    public sealed class ValdazaEval : ValdazaStatement
    {
        #region class factory

        /// <summary>
        /// This is the single shared factory, tagged "eval" under prefix "valdaza-prog". The
        /// constructor passes it to the base for every instance.
        /// </summary>
        public static ValdazaEval.Factory FACTORY = new ValdazaEval.Factory("ValdazaEval", "eval", "valdaza-prog", typeof(ValdazaEval));

        public class Factory : ValdazaStatement.Factory
        {
            public readonly UbiValdazaProperty ExpressionProperty = null;

            public Factory(string name, string valdazaTagName,
                                string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // This is the statement's only attribute, declared in full-expression mode.
                ExpressionProperty  = new UbiValdazaProperty(this, "expression" , "expression" , UbiString.DefaultDomain, ValdazaExpressionModeEnum.Full);
            }

            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaEval(parent);
            }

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
        #endregion

        #region overrides

        internal override void BuildStatement(Block block, ProgCompileContext context)
        {
            // The EvalStatement is not stored, so its effect on the block comes only from its
            // constructor receiving the block.
            new EvalStatement(this, block, _expression);
        }
        #endregion

        public ValdazaEval(object parent) :
            base(FACTORY, parent)
        {
        }

        /// <summary>
        /// Holds the parsed form after Expression is set, the compiled form after
        /// CompileExpression, and null before either.
        /// </summary>
        private object _expression = null;

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("Scripting")]
        public string Expression
        {
            get 
            { 
                // Returns Format of the stored object, not the text that was originally assigned.
                return Format(_expression);
            }
            set
            {
                _expression = ValdazaElement.Parse(value);
            }
        }
        public string GetExpression(ProgEvalContext evalCtx)
        {
            // Evaluates the stored expression in the given context and returns the result as a
            // string.
            return ValdazaElement.GetStringValue(_expression, evalCtx);
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

            // The base compiles first, then the field is replaced by the compiled form under the
            // label "ValdazaEval@expression".
            _expression = ValdazaElement.Compile("ValdazaEval@expression", _expression, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            bool doMore = true;
            // If the base returns false, the expression is not visited and false is returned.
            doMore = doMore && base.PropagateOperationToExpression(operation, parameter);
            doMore = doMore && operation.ApplyTo(ValdazaElement.GetExpression(_expression), parameter);
            return doMore;
        }
    }
}
