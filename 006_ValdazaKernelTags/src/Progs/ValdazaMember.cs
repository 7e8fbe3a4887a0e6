/*
 * Base for prog elements that become members of a Script. Subclasses implement BuildMember to add
 * themselves to the script being assembled, and they get child-statement building from
 * ValdazaComponent. The factory reports abstract and its CreateObject throws, so only concrete
 * member factories such as the method factory produce instances.
 */
namespace Valdaza.Kernel.Tags.Progs
{
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Diagnostics;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Reflection;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using System;
    using Valdaza.Kernel.Tags.Progs.Scripting;

    public abstract class ValdazaMember : ValdazaComponent
    {
        #region class factory

        public static ValdazaMember.Factory FACTORY = new ValdazaMember.Factory("ValdazaMember", "member", "valdaza-prog", typeof(ValdazaMember));

        public class Factory : ValdazaComponent.Factory
        {
            public Factory(string name, string valdazaTagName,
                                string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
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
                    return false;
                }
            }

            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                throw new UbiException(" class");
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Receives the script under construction together with the compile context. The method
        /// implementation declares a MethodDeclaration and adds it to this script.
        /// </summary>
        public abstract void BuildMember(Script script, ProgCompileContext context);
        #endregion

        public ValdazaMember(ValdazaMember.Factory factory, object parent) :
            base(factory, parent)
        {
        }

        /// <summary>
        /// Both overrides only defer to ValdazaComponent.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }
    }
}
