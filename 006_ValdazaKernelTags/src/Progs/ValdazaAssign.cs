/*
 * Assign statement of a prog. Its target and value attributes are held as parsed expression
 * objects, compiled in place and handed to a new AssignStatement when a block is built. The
 * factory declares both attributes as full-expression properties and creates instances. The string
 * properties parse text on set and return the formatted stored object on get. GetTarget and
 * GetValue evaluate the stored forms against a ProgEvalContext. CompileExpression replaces each
 * field with its compiled form, so BuildStatement passes whatever form the fields hold at that
 * moment.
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

    public class ValdazaAssign : ValdazaStatement
    {
        #region class factory

        /// <summary>
        /// There is one shared factory, and the constructor hands it to the base, so every instance
        /// reports tag "assign" under prefix "valdaza-prog".
        /// </summary>
        public static ValdazaAssign.Factory FACTORY = new ValdazaAssign.Factory("ValdazaAssign", "assign", "valdaza-prog", typeof(ValdazaAssign));

        public class Factory : ValdazaStatement.Factory
        {
            public readonly UbiValdazaProperty TargetProperty = null;
            public readonly UbiValdazaProperty ValueProperty = null;

            public Factory(string name, string valdazaTagName,
                                string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Both attributes use ValdazaExpressionModeEnum.Full, the same mode as the eval
                // statement's expression attribute.
                TargetProperty = new UbiValdazaProperty(this, "target", "target", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Full);
                ValueProperty  = new UbiValdazaProperty(this, "value" , "value" , UbiString.DefaultDomain, ValdazaExpressionModeEnum.Full);
            }

            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaAssign(parent);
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
            // The new statement is not kept, so anything it adds to the block must come from its
            // constructor being given the block.
            new AssignStatement(this, block, _target, _value);
        }
        #endregion

        public ValdazaAssign(object parent) :
            base(FACTORY, parent)
        {
        }

        /// <summary>
        /// Each holds the parsed form from its setter, or the compiled form after
        /// CompileExpression. Each is null until set.
        /// </summary>
        private object _target = null;
        private object _value  = null;

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("Scripting")]
        public string Target
        {
            get 
            { 
                // Returns Format of the stored object rather than the text that was originally
                // assigned.
                return Format(_target);
            }
            set
            {
                _target = ValdazaElement.Parse(value);
            }
        }
        public string GetTarget(ProgEvalContext evalCtx)
        {
            // Evaluates the stored target in the given context and returns the result as a string.
            return ValdazaElement.GetStringValue(_target, evalCtx);
        }

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("Scripting")]
        public string Value
        {
            get 
            { 
                return Format(_value);
            }
            set
            {
                _value = ValdazaElement.Parse(value);
            }
        }
        public string GetValue(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_value, evalCtx);
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

            // Base compilation runs first, then target, then value, each under its own label
            // string.
            _target = ValdazaElement.Compile("ValdazaAssign@target", _target, compileContext);
            _value  = ValdazaElement.Compile("ValdazaAssign@value", _value, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The && chain stops at the first false. A false from the base skips both expressions,
            // and a false from target skips value.
            bool doMore = true;
            doMore = doMore && base.PropagateOperationToExpression(operation, parameter);
            doMore = doMore && operation.ApplyTo(ValdazaElement.GetExpression(_target), parameter);
            doMore = doMore && operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter);
            return doMore;
        }
    }
}
