/*
 * Defines a script resource element and registers an extra lookup name for it. Init adds the alias
 * "script" for the resource's factory to the server world. The factory declares one string
 * attribute named "param", and the element exposes a Param string with GetParam as a plain
 * accessor. Compilation and operation propagation pass straight to the base resource.
 */
using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Script
{
    public class ScriptTagsPackage
    {
        /// <summary>
        /// Reads ValdazaServer.Server.World, so the server and its world must already exist when
        /// this is called.
        /// </summary>
        public static void Init()
        {
            ValdazaServer.Server.World.AddAlias(ValdazaScript.FACTORY, "script");
        }
    }

    public sealed class ValdazaScript : ValdazaResource
    {
        public override string ResourceType => ValdazaResourceStrings.SCRIPT_RESOURCE;

        public ValdazaScript(object parent) : base(FACTORY, parent)
        {
        }

        /// <summary>
        /// Shown read-only under the BaseParameter category in property grids, while the setter
        /// stays public for code.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("BaseParameter")]
        public string Param
        {
            get;
            set;
        }

        public string GetParam()
        {
            return Param;
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }

        /// <summary>
        /// The tag prefix is "valdaza-style", not a script prefix, so markup must use that prefix for
        /// this tag.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaScript", "script", "valdaza-style", typeof(ValdazaScript));

        public class Factory : ValdazaResource.Factory
        {
            /// <summary>
            /// Created once in the constructor with the default string domain; readonly, so each
            /// factory keeps the same descriptor.
            /// </summary>
            public readonly UbiValdazaProperty ParamProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                //attributes
                ParamProperty = new UbiValdazaProperty(this, "param", "param", UbiString.DefaultDomain);
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaScript(parent);
            }

            /// <summary>
            /// Editing is turned off for this resource, in contrast to the criterias render
            /// element.
            /// </summary>
            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
