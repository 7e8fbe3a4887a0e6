/*
 * Method member of a prog. BuildMember declares a MethodDeclaration at the script's current member
 * index and turns the leading ValdazaParam children into variables of that method. It then builds
 * the remaining children as the method body and adds the method to the script. Any exception along
 * the way is rethrown as a compile-method error naming the identifier and carrying the file
 * position. The return type is a plain string property, not an expression.
 */
namespace Valdaza.Kernel.Tags.Progs
{
    using Valdera.Kernel.Collections;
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

    public sealed class ValdazaMethod : ValdazaMember
    {
        #region class factory

        public static ValdazaMethod.Factory FACTORY = new ValdazaMethod.Factory("ValdazaMethod", "method", "valdaza-prog", typeof(ValdazaMethod));

        public class Factory : ValdazaMember.Factory
        {
            public readonly UbiValdazaProperty ReturnTypeProperty = null;

            public Factory(string name, string valdazaTagName,
                                string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // returnType is declared without an expression mode, unlike the expression
                // attributes of assign and eval.
                ReturnTypeProperty  = new UbiValdazaProperty(this, "returnType" , "returnType" , UbiString.DefaultDomain);
            }

            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaMethod(parent);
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

        public override void BuildMember(Script script, ProgCompileContext context)
        {
            // Identifier is read once, outside the try, so the catch can name the method even when
            // the declaration fails.
            string identifier = Identifier;
            try
            {
                // script.MemberIndex is read here, before this method is added to the script.
                MethodDeclaration method = new MethodDeclaration(this, script, script.MemberIndex, context, identifier, ReturnType);

                int paramsCount = 0;
                System.Collections.IEnumerator children = GetChildrenEnumerator();
                // Only a leading run of params counts, because the loop stops at the first child
                // that is not a ValdazaParam. For children param, param, eval, paramsCount ends at
                // 2 and the body starts at index 2, which is the eval.
                while (children.MoveNext())
                {
                    object element = children.Current;
                    if (element is ValdazaParam)
                    {
                        ((ValdazaParam)element).BuildVariable(method, context);
                        paramsCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                BuildBlock(method.Body, context, paramsCount);
                // This is reached only when every parameter and body statement built without
                // throwing, so a failed method is not added.
                script.AddMethod(method);
            }
            catch (Exception e)
            {
                // The original exception is passed as the cause. The message is the localized
                // prefix followed directly by the identifier, with no separator.
                throw ErrorHelper.GetValdazaError(e, EngineLocalizedStringsBase.ERR_COMPILE_METHOD + identifier, ValdazaFilePosition);
            }
        }
        #endregion

        public ValdazaMethod(object parent) :
            base(FACTORY, parent)
        {
        }

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("Scripting")]
        public string ReturnType { get; set; }
        public string GetReturnType()
        {
            return ReturnType;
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
