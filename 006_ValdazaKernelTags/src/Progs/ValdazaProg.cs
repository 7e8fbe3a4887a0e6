/*
 * Compiles a prog resource into a Scripting.Script, which is then exposed as this resource's
 * Resolver. On the first CompileI the script is built: the base compiles without its children,
 * each child is turned into a script member, the script's sub-expressions are compiled, and the
 * server's variable manager is reset with the new script. Later CompileI calls only recompile
 * sub-expressions. Reload clears the script so the next CompileI rebuilds it from scratch.
 */
using System;
using System.ComponentModel;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Variable;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdaza.Kernel.Tools.Error;

using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;

namespace Valdaza.Kernel.Tags.Progs
{   
    public sealed class ValdazaProg : ValdazaResource
    {

        #region ValdazaProg Implementation

        /// <summary>
        /// Stays null until the first CompileI and again after Reload. While it is null, Resolver
        /// also returns null.
        /// </summary>
        public Scripting.Script Script { get; set; }

        #region ValdazaElement override

        public override void Reload()
        {
            // Cleared before the base reload so the next CompileI takes the full build path again.
            this.Script = null;
            base.Reload();
        }

        public override void InvalidateCache()
        {
            if (this.Script != null)
            {
                this.Script.Invalidate();
            }

            base.InvalidateCache();
        }

        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            if (this.Script == null)
            {
                // Passing true for ignoreChild makes the base skip the children. They are handled
                // below as script members.
                base.CompileI(compileContext, true);

                string name = base.Identifier;

				// When no scope is set, the script uses Local, the same default GetScope reports.
				if (!Scope.HasValue)
                {
                    this.Script = new Scripting.Script(this, name, ValdazaVariableScopeEnum.Local);
                }
                else
                {
					this.Script = new Scripting.Script(this, name, Scope);
				}

                try
                {
                    var children = GetChildrenEnumerator();
                    while (children.MoveNext())
                    {
                        var child = children.Current;
                        // Only ValdazaMember children are allowed. Any other child aborts compilation
                        // with an error naming that child.
                        if (!(child is ValdazaMember))
                        {
                            // This throw sits inside the try below, so the catch passes it to
                            // ErrorHelper again with the compile-script message and the script's
                            // name.
                            throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_SCRIPT_MEMBER, child), this.ValdazaFilePosition);
                        }
                       ((ValdazaMember)child).BuildMember(this.Script, compileContext);
                    }

                    // Compilation starts only after every member has been added, so expressions
                    // can refer to members declared later among the children.
                    this.Script.CompileSubExpressions(compileContext);
                }
                catch (Exception ex)
                {
                    throw ErrorHelper.GetValdazaError(ex, EngineLocalizedStringsBase.ERR_COMPILE_SCRIPT + name, this.ValdazaFilePosition);
                }

                // This step and ResetChild run only after a successful build. An exception above
                // leaves the new script assigned but skips both steps.
                compileContext.ResourceManager.Server.ResetVariableManager(this.Script);

                base.ResetChild();
            }
            else
            {
                // force sub-expression compilation to re-resolve potential local variable
                this.Script.CompileSubExpressions(compileContext);
            }
        }

        #endregion

        #endregion

        #region ValdazaResource Override Implementation

        /// <summary>
        /// string specifying this resource type.
        /// This type is defined in ValdazaResourceStrings.
        /// </summary>
        public override string ResourceType => ValdazaResourceStrings.PROG_RESOURCE;

        public ValdazaProg(object parent) : base(FACTORY, parent)
        {

        }

        #endregion


        #region Valdaza properties : scope

        //
        // scope ValdazaBuilder property. 
        //
        // This progs scope.
        //
        // Name ? "scope", "scope"
        // Tag ? "valdaza-prog:scope", "scope"
        // Domain ? UbiCSharpEnum.Domain.MakeDomain(typeof(Valdaza.Kernel.Core.Variable.ValdazaVariableScopeEnum), true)

        [ReadOnly(true), Category("Scripting"), TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaVariableScopeEnum? Scope { get; set; }

        public ValdazaVariableScopeEnum? GetScope()
        {
            // A missing scope is reported as Local.
            return Scope ?? ValdazaVariableScopeEnum.Local;
        }

        #endregion

        #region ValdazaComponent Override
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        #region UbiOperation (experimental)
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion
        #endregion


        // ReSharper disable once FieldNameNotMatchingTypeName
        public static Factory FACTORY = new Factory("ValdazaProg", "prog", "valdaza-prog", typeof(ValdazaProg));

        /// <summary>
        /// Name lookups against this resource go to the compiled script.
        /// </summary>
        public override IResolve Resolver => this.Script;

        public class Factory : ValdazaResource.Factory
        {
            #region Properties Definition

            // ReSharper disable once InconsistentNaming
            public readonly UbiValdazaProperty ScopeProperty;

            #endregion

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // ReSharper disable once UseObjectOrCollectionInitializer
                ScopeProperty = new UbiValdazaProperty(this, "scope", "scope", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVariableScopeEnum), true));
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                var prg = new ValdazaProg(parent);
                return prg;
            }
            public override bool IsEditEnabled { get { return false; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
