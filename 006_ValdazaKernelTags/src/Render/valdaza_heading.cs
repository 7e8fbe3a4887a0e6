/*
 * Defines the render tag registered as "heading" under the "valdaza-render" prefix, which presents
 * its children as frames through IHeading. It follows the same pattern as valdaza_group: the
 * static FACTORY is passed to the base constructor, its CreateObject builds valdaza_heading
 * instances, and frame lookups delegate to GetChild with a cast to IFrame.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Sage.Shared.Core;

using Valdaza.Kernel.Tags.Publications.Helpers;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_heading : ValdazaRenderPublicationObject, IHeading, IPubObject
    {
        public valdaza_heading( object parent )
            : base( FACTORY, parent )
        {
        }

        protected override void CompileExpression( ProgCompileContext compileContext )
        {
            base.CompileExpression( compileContext );
        }

        public override bool PropagateOperationToExpression( UbiOperation operation, UbiOperationParameter parameter )
        {
            return base.PropagateOperationToExpression( operation, parameter );
        }

        /// <summary>
        /// Counts all children, so it equals the frame count only while every child is a frame.
        /// </summary>
        public int FrameCount
        {
            get { return ChildrenCount; }
        }

        /// <summary>
        /// A child that is not an IFrame makes the cast throw InvalidCastException, and bounds are
        /// left to GetChild.
        /// </summary>
        public IFrame GetFrame( int index )
        {
            return (IFrame) GetChild( index );
        }

        public IFrame GetFrame( string frameName )
        {
            return (IFrame) GetChild( frameName );
        }

        /// <summary>
        /// Registers the tag as "heading" under the "valdaza-render" prefix.
        /// </summary>
        public static Factory FACTORY = new Factory( "valdaza_heading", "heading", "valdaza-render", typeof( valdaza_heading ) );
        /// <summary>
        /// Forwards to the inherited GetName, so IPubObject callers get the same name as direct
        /// callers.
        /// </summary>
        string IPubObject.GetName( ProgEvalContext ctx )
        {
            return GetName( ctx );
        }

        [GlobalizedObject( "Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase" )]
        public class Factory : ValdazaRenderPublicationObject.Factory
        {
            public Factory( string name, string valdazaTagName, string valdazaTagPrefix, Type tp )
                : base( name, valdazaTagName, valdazaTagPrefix, tp )
            {
            }
            public override UbiSerializableObject CreateObject( object parent )
            {
                return new valdaza_heading( parent );
            }
            public override bool IsEditEnabled { get { return false; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
