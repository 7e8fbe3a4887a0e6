/*
 * Base for prog elements that own ordered child statements. Its factory reports abstract and
 * refuses to create instances. BuildBlock walks the children from a start index, checks that each
 * one is a ValdazaStatement and asks it to build itself into a Block. Errors are raised through
 * ErrorHelper with the element's file position. The resource type of every component is the prog
 * resource string.
 */
namespace Valdaza.Kernel.Tags.Progs
{
    using Valdera.Kernel;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Diagnostics;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Reflection;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using Valdaza.Kernel.Tags.Progs.Scripting;
    using System;

    public class ValdazaComponent : ValdazaElement
    {
        #region class factory

        public static ValdazaComponent.Factory FACTORY = new ValdazaComponent.Factory("ValdazaComponent", "component", "valdaza-prog", typeof(ValdazaComponent));

        public class Factory : ValdazaElement.Factory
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
                // Creating an instance through this factory always throws. Concrete subclasses
                // supply factories that override CreateObject.
                throw new UbiException(" class");
            }
        }
        #endregion

        public string tostring()
        {
            string className = GetType().Name;
            // For a name with no '.', LastIndexOf gives -1 and the substring starts at 0.
            // "ValdazaEval" is therefore returned whole.
            int index = className.LastIndexOf('.');
            return UbiString.SubString(className, index+1);
        }

        #region overrides

        public override string ResourceType
        {
            get
            {
                return ValdazaResourceStrings.PROG_RESOURCE;
            }
        }

        ValdazaStatement _getStatement(int i)
        {
            object ch = GetChild(i);
            // A child that is not a statement stops the build with an invalid-element error naming
            // that child.
            if (! (ch is ValdazaStatement))
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_ELEMENT, ch), ValdazaFilePosition);
            return (ValdazaStatement) ch;
        }

        protected void BuildBlock(Block block, ProgCompileContext context, int startIndex)
        {
            // Children before startIndex are skipped, and ValdazaMethod uses this to pass over its
            // leading parameters. When startIndex equals ChildrenCount, nothing is built.
            for (int i = startIndex; i < ChildrenCount; i++)
            {
                _getStatement(i).BuildStatement(block, context);
            }
        }

        protected void BuildBlock(Block block, ProgCompileContext context)
        {
            BuildBlock(block, context, 0);
        }

        protected UbiException BuildError(string message)
        {
            // The message is prefixed with this element's string form and ": ", and no inner
            // exception is attached.
            return ErrorHelper.GetValdazaError(null, this + ": " + message, ValdazaFilePosition);
        }
        #endregion

        public ValdazaComponent(ValdazaComponent.Factory factory, object parent) :
            base(factory, parent)
        {
        }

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
