/*
 * Defines the "hidden" tag under the "valdaza-render" prefix as a subclass of valdaza_formelement
 * that adds no members of its own. Its nested Factory hides the base factory type with new, and
 * its CreateObject returns valdaza_hidden. As a result, the registration in FACTORY produces this
 * class rather than the base element.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Sage.Shared.Core;

using Valdaza.Kernel.Core.CoreEnums;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Hidden form field; every behaviour is inherited from valdaza_formelement.
    /// </summary>
    public sealed class valdaza_hidden : valdaza_formelement
    {
        public valdaza_hidden( object parent )
            : base( FACTORY, parent )
        {
        }

        /// <summary>
        /// Only the base class expressions are compiled, because this tag declares no expression
        /// fields.
        /// </summary>
        protected override void CompileExpression( ProgCompileContext compileContext )
        {
            base.CompileExpression( compileContext );
        }

        public override bool PropagateOperationToExpression( UbiOperation operation, UbiOperationParameter parameter )
        {
            return base.PropagateOperationToExpression( operation, parameter );
        }


        /// <summary>
        /// Registers the tag as "hidden" under the "valdaza-render" prefix.
        /// </summary>
        public static Factory FACTORY = new Factory( "valdaza_hidden", "hidden", "valdaza-render", typeof( valdaza_hidden ) );

        /// <summary>
        /// The new modifier is needed because valdaza_formelement already declares a nested
        /// Factory, and this one shadows it for code that names valdaza_hidden.Factory.
        /// </summary>
        [GlobalizedObject( "Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase" )]
        public new class Factory : valdaza_formelement.Factory
        {
            public Factory( string name, string valdazaTagName, string valdazaTagPrefix, Type tp )
                : base( name, valdazaTagName, valdazaTagPrefix, tp )
            {
            }
            public override UbiSerializableObject CreateObject( object parent )
            {
                return new valdaza_hidden( parent );
            }
            public override bool IsEditEnabled { get { return true; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
