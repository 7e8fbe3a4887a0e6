/*
 * Serves as the abstract base for prog tags that turn themselves into statements of a Block
 * through BuildStatement. Its compile and operation-propagation overrides only forward to the base
 * component. The nested Factory is marked abstract, and its CreateObject throws, so no object is
 * created from the base tag through it.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Progs.Scripting;

namespace Valdaza.Kernel.Tags.Progs
{   
    public abstract class ValdazaStatement : ValdazaComponent
    {
        #region ValdazaStatement implementation

        /// <summary>
        /// Each subclass adds its own statement or statements to the given parent block.
        /// </summary>
        internal abstract void BuildStatement(Block parent, ProgCompileContext context);

        #endregion

        public ValdazaStatement(ValdazaStatement.Factory factory, object parent) : base(factory, parent)
        {
        }
        #region ValdazaComponent override
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }
        #region UbiOperation (experimental)
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return (true)
            && base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion
        #endregion

        public static Factory FACTORY = new Factory("ValdazaStatement", "statement", "valdaza-prog", typeof(ValdazaStatement));

        public class Factory : ValdazaComponent.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }
            public override bool IsAbstract { get { return true; } }
            public override bool IsEditEnabled { get { return false; } }
            public override UbiSerializableObject CreateObject(object parent)
            {
                // This factory is marked abstract, so creation through it always throws.
                throw new UbiException(" class");
            }
        }
    }
}
