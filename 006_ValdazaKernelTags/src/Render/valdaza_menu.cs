/*
 * Defines the concrete menu tag: a sealed element whose factory builds it from a parent, tied to
 * the shared FACTORY. Its overrides fix its resource type and its default Ajax target, while
 * compilation and expression propagation defer entirely to the base class.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Script;
using Valdaza.Kernel.Tags.Render.Helpers;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Render
{
        public sealed class valdaza_menu : ValdazaRenderChainedElement
        {
            /// <summary>
            /// Registered with the tag name menu, unlike the list base's empty name.
            /// </summary>
            public static Factory FACTORY = new Factory("valdaza_menu", "menu", "valdaza-render", typeof(valdaza_menu));

            [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
            public class Factory : ValdazaRenderChainedElement.Factory
            {
                public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) { }

                /// <summary>
                /// Unlike the list base factory, this one builds an instance, and the constructor
                /// always ties it to the static FACTORY.
                /// </summary>
                public override UbiSerializableObject CreateObject(object parent)
                {
                    return new valdaza_menu(parent);
                }

                public override bool IsEditEnabled
                {
                    get { return false; }
                }

                public override bool IsAbstract
                {
                    get { return false; }
                }        
            }

            public valdaza_menu(Object parent)
                : base(FACTORY, parent)
            {
            }

            /// <summary>
            /// Only the base class's expressions are compiled; the menu adds none of its own.
            /// </summary>
            protected override void CompileExpression(ProgCompileContext compileContext)
            {
                base.CompileExpression(compileContext);
            }

            public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
            {
                return base.PropagateOperationToExpression(operation, parameter);
            }


            public override string SubResourceType
            {
                get
                {
                    return ValdazaResourceStrings.MENU_RESOURCE;
                }
            }

            /// <summary>
            /// Always answers section, whatever the evaluation context holds.
            /// </summary>
            public override String GetDefaultAjaxTarget(ProgEvalContext evalCtx)
            {
                return "section";
            }
        }
    }
