/*
 * Defines the render tag registered as "group" under the "valdaza-render" prefix, whose children
 * are exposed as papers through IGroup. The static FACTORY is passed to the base constructor, and
 * the factory's CreateObject builds new valdaza_group instances, which ties both the registration
 * and the created type to this class. Paper lookups by index or by name go through the inherited
 * GetChild and cast the result to IPaper.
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
    /// <summary>
    /// Дочерний элемент элемента publications; играет роль контейнера для бумаги
    /// </summary>
    public sealed class valdaza_group : ValdazaRenderPublicationObject, IGroup, IPubObject
    {
        public valdaza_group( object parent )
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
        /// Returns a fixed name whatever children are actually present.
        /// </summary>
        public string DefaultPaper
        {
            get { return "paper1"; }
        }

        /// <summary>
        /// Counts every child, so it equals the number of papers only while each child is a paper.
        /// </summary>
        public int PaperCount
        {
            get { return ChildrenCount; }
        }

        /// <summary>
        /// Range checking is left to GetChild, and a child that is not an IPaper makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public IPaper GetPaper( int index )
        {
            return (IPaper) GetChild( index );
        }

        /// <summary>
        /// A null from GetChild casts to null without error.
        /// </summary>
        public IPaper GetPaper( string paperName )
        {
            return (IPaper) GetChild( paperName );
        }

        /// <summary>
        /// Registers the tag as "group" under the "valdaza-render" prefix; the type argument must stay
        /// valdaza_group so CreateObject and the registration agree.
        /// </summary>
        public static Factory FACTORY = new Factory( "valdaza_group", "group", "valdaza-render", typeof( valdaza_group ) );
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
                return new valdaza_group( parent );
            }
            /// <summary>
            /// Editing is reported as disabled here, while valdaza_hidden, valdaza_hr and
            /// valdaza_image return true.
            /// </summary>
            public override bool IsEditEnabled { get { return false; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
