/*
 * Defines the "hr" tag under the "valdaza-render" prefix as a plain ValdazaRenderElement with no
 * attributes or child accessors of its own. The static FACTORY ties the tag registration to this
 * class. Its nested Factory, which hides the base Factory type, creates valdaza_hr instances and
 * reports the tag as editable and non-abstract.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Sage.Shared.Core;

using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_hr : ValdazaRenderElement
    {
        public valdaza_hr( object parent )
            : base( FACTORY, parent )
        {
        }

        protected override void CompileExpression( ProgCompileContext compileContext )
        {
            base.CompileExpression( compileContext );
        }

        /// <summary>
        /// The tag adds no expressions of its own, so the base result is returned unchanged.
        /// </summary>
        public override bool PropagateOperationToExpression( UbiOperation operation, UbiOperationParameter parameter )
        {
            return base.PropagateOperationToExpression( operation, parameter );
        }



        /// <summary>
        /// Registers the tag as "hr" under the "valdaza-render" prefix.
        /// </summary>
        public static Factory FACTORY = new Factory( "valdaza_hr", "hr", "valdaza-render", typeof( valdaza_hr ) );

        [GlobalizedObject( "Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase" )]
        public new class Factory : ValdazaRenderElement.Factory
        {
            public Factory( string name, string valdazaTagName, string valdazaTagPrefix, Type tp )
                : base( name, valdazaTagName, valdazaTagPrefix, tp )
            {
            }
            /// <summary>
            /// Must return valdaza_hr to match the type passed in FACTORY.
            /// </summary>
            public override UbiSerializableObject CreateObject( object parent )
            {
                return new valdaza_hr( parent );
            }
            public override bool IsEditEnabled { get { return true; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
