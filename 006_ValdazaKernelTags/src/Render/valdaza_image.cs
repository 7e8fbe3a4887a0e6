/*
 * Defines the "image" render tag. Its image, image-key, alt, rel and defImg attributes are parsed
 * on assignment, compiled in CompileExpression and evaluated per context, while border, the mouse
 * handlers and missMode are stored as plain strings. GetImage resolves the file to render: with an
 * image key set it looks up the key plus a suffix (default "_off"), and otherwise it looks up the
 * image value. When no file is found, it falls back according to missMode. The nested Factory
 * declares one property descriptor per attribute, with the five expression attributes marked
 * Include.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.FileManager;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_image : ValdazaRenderActionElement
    {
        /// <summary>
        /// Static initialisers complete before any instance is created, so this is set before the
        /// constructor below runs.
        /// </summary>
        public static Factory FACTORY = new Factory( "valdaza_image", "image", "valdaza-render", typeof( valdaza_image ) );

        public valdaza_image( object parent )
            : base( FACTORY, parent )
        {
        }

        /// <summary>
        /// The getter formats the stored parsed value back to text, and the setter parses text into
        /// the form that CompileExpression later replaces.
        /// </summary>
        [System.ComponentModel.Category( "BaseParameter" )]
        public string Image
        {
            get { return Format( _image ); }
            set { _image = ValdazaElement.Parse( value ); }
        }

        /// <summary>
        /// Реализация вычисления свойства Image
        /// </summary>
        public string GetImage( ProgEvalContext evalCtx )
        {
            return ValdazaElement.GetStringValue( _image, evalCtx );
        }

        /// <summary>
        /// When set, GetImage switches to key-plus-suffix lookup and isMultiImage returns true.
        /// </summary>
        [System.ComponentModel.Category( "BaseParameter" )]
        public string ImageKey
        {
            get { return Format( _imageKey ); }
            set { _imageKey = ValdazaElement.Parse( value ); }
        }

        public string GetImageKey( ProgEvalContext evalCtx )
        {
            return ValdazaElement.GetStringValue( _imageKey, evalCtx );
        }

        [System.ComponentModel.Category( "BaseParameter" )]
        public string Alt
        {
            get { return Format( _alt ); }
            set { _alt = ValdazaElement.Parse( value ); }
        }

        public string GetAlt( ProgEvalContext evalCtx )
        {
            return ValdazaElement.GetStringValue( _alt, evalCtx );
        }

        [System.ComponentModel.Browsable( false )]
        public string Rel
        {
            get { return Format( _rel ); }
            set { _rel = ValdazaElement.Parse( value ); }
        }

        public string GetRel( ProgEvalContext evalCtx )
        {
            return ValdazaElement.GetStringValue( _rel, evalCtx );
        }

        [System.ComponentModel.Category( "Format" )]
        public string Border
        {
            get;
            set;
        }

        /// <summary>
        /// An unset border falls back to "0".
        /// </summary>
        public string GetBorder()
        {
            return Border == null ? "0" : Border;
        }

        [System.ComponentModel.Category( "Scripting" )]
        public string OnMouseOver
        {
            get;
            set;
        }

        public string GetOnMouseOver()
        {
            return OnMouseOver;
        }

        [System.ComponentModel.Category( "Scripting" )]
        public string OnMouseOut
        {
            get;
            set;
        }

        public string GetOnMouseOut()
        {
            return OnMouseOut;
        }

        [System.ComponentModel.Category( "BaseParameter" )]
        public string MissMode
        {
            get;
            set;
        }

        /// <summary>
        /// An unset mode becomes "empty", so GetImage falls back to empty.gif by default. The value
        /// is compared case-sensitively, so "Empty" is not recognised and ends in an exception.
        /// </summary>
        public string GetMissMode()
        {
            return MissMode == null ? "empty" : MissMode;
        }

        [System.ComponentModel.Category( "BaseParameter" )]
        public string DefImg
        {
            get { return Format( _defImg ); }
            set {
                _defImg = ValdazaElement.Parse( value );                
            }
        }

        /// <summary>
        /// Evaluates without a suffix; GetImage appends its suffix itself when falling back.
        /// </summary>
        public string GetDefImg( ProgEvalContext evalCtx )
        {
            return ValdazaElement.GetStringValue( _defImg, evalCtx );
        }

        protected override void CompileExpression( ProgCompileContext compileContext )
        {
            // Base compilation runs first, and each field then holds its compiled form in place of
            // the parsed one.
            base.CompileExpression( compileContext );

            // Each attribute is compiled under its own "valdaza_image@..." name.
            _image = ValdazaElement.Compile( "valdaza_image@image", _image, compileContext );
            _imageKey = ValdazaElement.Compile( "valdaza_image@imageKey", _imageKey, compileContext );
            _alt = ValdazaElement.Compile( "valdaza_image@alt", _alt, compileContext );
            _rel = ValdazaElement.Compile( "valdaza_image@rel", _rel, compileContext );
            _defImg = ValdazaElement.Compile( "valdaza_image@defImg", _defImg, compileContext );
        }

        public override bool PropagateOperationToExpression( UbiOperation operation, UbiOperationParameter parameter )
        {
            // The && chain stops at the first false result. The base and then image, imageKey,
            // alt, rel and defImg are visited in that order, and the remaining expressions are
            // skipped once one fails.
            return base.PropagateOperationToExpression( operation, parameter )
                   && operation.ApplyTo( ValdazaElement.GetExpression( _image ), parameter )
                   && operation.ApplyTo( ValdazaElement.GetExpression( _imageKey ), parameter )
                   && operation.ApplyTo( ValdazaElement.GetExpression( _alt ), parameter )
                   && operation.ApplyTo( ValdazaElement.GetExpression( _rel ), parameter )
                   && operation.ApplyTo( ValdazaElement.GetExpression( _defImg ), parameter );
        }

        /// <summary>
        /// Typed object because they hold whatever Parse and later Compile return; a null _imageKey
        /// selects the plain image branch in GetImage.
        /// </summary>
        private object _image;
        private object _imageKey;
        private object _alt;
        private object _rel;
        private object _defImg;

        /// <summary>
        /// Passes a null suffix, which becomes "_off" only when an image key is set.
        /// </summary>
        public FileEntry GetImage( RenderingContext ctx )
        {
            return GetImage( ctx, null );
        }

        /// <summary>
        /// Example: with image-key evaluating to "btn" and no suffix, the key becomes "btn_off". If
        /// that file is missing and missMode is "default" with defImg "def", the fallback is
        /// "def_off". Without an image key the suffix stays as given, so a null suffix leaves
        /// defImg unchanged.
        /// </summary>
        public FileEntry GetImage( RenderingContext ctx, string suffix )
        {
            FileEntry file = null;
            ProgEvalContext evalCtx = ctx.EvalContext;

            string imgKey = null;


            if( _imageKey != null )
            {
                if( suffix == null )
                    suffix = "_off";

                // String concatenation turns a null key value into just the suffix, such as
                // "_off", so this branch does not leave imgKey null.
                imgKey = ValdazaElement.GetStringValue( _imageKey, evalCtx ) + suffix;
            }
            else
            {
                imgKey = ValdazaElement.GetStringValue( _image, evalCtx );
            }


            // imgKey is null only in the plain branch when the image value is null; no lookup is
            // tried then, and the miss handling below decides.
            if( imgKey != null )
            {
                file = ctx.TryGetFileEntry( ValdazaElement.GetStringValue( imgKey, evalCtx ) );
            }


            if( file == null )
            {

                string missMode = GetMissMode();
                string defImg = ValdazaElement.GetStringValue( _defImg, evalCtx );

                // The fallback name carries the same suffix as the key lookup.
                if( suffix != null && defImg != null )
                    defImg += suffix;


                if( missMode != null )
                {
                    // Equals is ordinal and case-sensitive; "none" returns null without raising an
                    // error.
                    if( missMode.Equals( "none" ) )
                        return null;

                    if( missMode.Equals( "empty" ) )
                        file = ctx.GetFileEntry( "empty.gif" );

                    // A missing defImg returns null rather than throwing.
                    if( missMode.Equals( "default" ) )
                    {
                        if( defImg == null )
                            return null;

                        file = ctx.GetFileEntry( defImg );
                    }
                }


                // Reached when the mode is unrecognised or the chosen fallback produced no file;
                // the message names the image attribute value, not the key.
                if( file == null )
                    throw new UbiException( UbiString.Format( RenderLocalizedStringsBase.ERR_IMAGE_FILE_NOT_FOUND, ValdazaElement.GetStringValue( _image, evalCtx ) ) );
            }


            return file;
        }

        /// <summary>
        /// True exactly when an image key is set, matching the branch that GetImage takes.
        /// </summary>
        public bool isMultiImage()
        {
            return _imageKey != null;
        }

        public string GetDefaultImage( ProgEvalContext ctx )
        {
            return ValdazaElement.GetStringValue( _defImg, ctx );
        }

        /// <summary>
        /// Fixed target regardless of context.
        /// </summary>
        public override string GetDefaultAjaxTarget( ProgEvalContext evalCtx )
        {
            return "section";
        }

        [GlobalizedObject( "Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase" )]
        public new class Factory : ValdazaRenderActionElement.Factory
        {
            public readonly UbiValdazaProperty ImageProperty;
            public readonly UbiValdazaProperty ImageKeyProperty;
            public readonly UbiValdazaProperty AltProperty;
            public readonly UbiValdazaProperty RelProperty;
            public readonly UbiValdazaProperty BorderProperty;
            public readonly UbiValdazaProperty OnMouseOverProperty;
            public readonly UbiValdazaProperty OnMouseOutProperty;
            public readonly UbiValdazaProperty MissModeProperty;
            public readonly UbiValdazaProperty DefImgProperty;

            /// <summary>
            /// The five attributes created with ValdazaExpressionModeEnum.Include are the ones
            /// compiled in CompileExpression. Border, onMouseOver, onMouseOut and missMode are not
            /// compiled, matching their plain auto-properties.
            /// </summary>
            public Factory( string name, string valdazaTagName, string valdazaTagPrefix, Type tp )
                : base( name, valdazaTagName, valdazaTagPrefix, tp )
            {
                ImageProperty = new UbiValdazaProperty( this, "image", "image", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.Include );

                ImageKeyProperty = new UbiValdazaProperty( this, "imageKey", "image-key", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.Include );

                AltProperty = new UbiValdazaProperty( this, "alt", "alt", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.Include );

                RelProperty = new UbiValdazaProperty( this, "rel", "rel", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.Include );

                BorderProperty = new UbiValdazaProperty( this, "border", "border", UbiString.DefaultDomain );
                OnMouseOverProperty = new UbiValdazaProperty( this, "onMouseOver", "onmouseover", UbiString.DefaultDomain );
                OnMouseOutProperty = new UbiValdazaProperty( this, "onMouseOut", "onmouseout", UbiString.DefaultDomain );
                MissModeProperty = new UbiValdazaProperty( this, "missMode", "missMode", UbiString.DefaultDomain );

                DefImgProperty = new UbiValdazaProperty( this, "defImg", "defimg", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.Include );
            }
            public override UbiSerializableObject CreateObject( object parent )
            {
                return new valdaza_image( parent );
            }
            public override bool IsEditEnabled { get { return true; } }
            public override bool IsAbstract { get { return false; } }
        }
    }
}
