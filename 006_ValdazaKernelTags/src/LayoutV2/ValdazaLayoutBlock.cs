/*
 * Defines the layoutBlock tag, which shares the valdaza-layout prefix with the layout resource and
 * carries a block's size, edge positions, alignment, overflow, text and file-reference attributes.
 * Each attribute is held as the raw value from the tag, a string for most and a nullable enum for
 * the two alignments, and a Get method returns it unchanged. The nested Factory extends the
 * descriptor factory of the base class, declares one serializable property per attribute and
 * creates blocks bound to the static FACTORY. Compiling and expression handling are left entirely
 * to ValdazaLayoutDesc.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.LayoutV2 {
	/// <summary>
	/// Object definition for LayoutClass
	/// </summary>
    public sealed class ValdazaLayoutBlock : ValdazaLayoutDesc
    {
        #region Constructors
        /// <summary>
        /// The block reports itself as editable while this flag stays hidden and read-only in
        /// property grids, even though its factory reports IsEditEnabled as false.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public override Boolean IsElementEditable
        {
            get { return true; }
        }

        /// <summary element class="constructor"> Default Constructor </summary>
        public ValdazaLayoutBlock(object parent)
            : base(FACTORY, parent)
        {
        }

	    #endregion Constructors

        #region AttributeAccesors
        /// <summary>
        /// Size, overflow and the four edge values are kept as unparsed strings, so this class
        /// checks no units or numbers, and an empty or malformed value is stored as written.
        /// </summary>
        [Category("TableSize")]
        public String Width { get; set; }
        public String GetWidth()
        {
            return this.Width;
        }

        [Category("TableSize")]
        public String Height { get; set; }
        public String GetHeight()
        {
            return this.Height;
        }

        [Category("Layout")]
        public String Text{ get; set; }
        public String GetText()
        {
            return this.Text;
        }

        /// <summary>
        /// Null means the attribute was not given; the factory builds this property's domain from
        /// ValdazaAlignEnum.
        /// </summary>
        [Category("Format")]
        public ValdazaAlignEnum? Align { get; set; }
        public ValdazaAlignEnum? GetAlign()
        {
            return this.Align;
        }

        /// <summary>
        /// Null when unset; in the factory, this property pairs the name vAlign with the
        /// all-lowercase valign.
        /// </summary>
        [Category("Format")]
        public ValdazaVAlignEnum? VAlign { get; set; }
        public ValdazaVAlignEnum? GetVAlign()
        {
            return this.VAlign;
        }

        [Category("TableSize")]
        public String Overflow { get; set; }
        public String GetOverflow()
        {
            return this.Overflow;
        }

        [Category("TableSize")]
        public String Top { get; set; }
        public String GetTop()
        {
            return this.Top;
        }

        [Category("TableSize")]
        public String Bottom { get; set; }
        public String GetBottom()
        {
            return this.Bottom;
        }

        [Category("TableSize")]
        public String Right { get; set; }
        public String GetRight()
        {
            return this.Right;
        }

        [Category("TableSize")]
        public String Left { get; set; }
        public String GetLeft()
        {
            return this.Left;
        }

        /// <summary>
        /// UbiFileEditor is attached as the designer's UITypeEditor for HtmlFile and TextFile, but
        /// the stored value is a plain string that this class neither reads nor checks.
        /// </summary>
        [Category("Layout")]
        [Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
        public String HtmlFile { get; set; }
        public String GetHtmlFile()
        {
            return this.HtmlFile;
        }

        [Category("Layout")]
        [Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
        public String TextFile { get; set; }
        public String GetTextFile()
        {
            return this.TextFile;
        }

        /// <summary>
        /// Hidden from property grids, and its category string is lowercase layout, which differs
        /// from the Layout category used by Text and the file properties.
        /// </summary>
        [Browsable(false)]
        [Category("layout")]
        public String Valdaza { get; set; }
        public String GetValdaza()
        {
            return this.Valdaza;
        }
        #endregion AttributeAccesors

        #region Factory

        /// <summary>
        /// Uses the same valdaza-layout prefix as ValdazaLayout, with layoutBlock as the tag
        /// name.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaLayoutBlock", "layoutBlock", "valdaza-layout", typeof(ValdazaLayoutBlock));

      /// <summary element class="factory"> Serializable object factory for this class </summary>
      [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
		public new class Factory : ValdazaLayoutDesc.Factory
        {

            /// <summary>
            /// The nested class is declared new because it hides the base's nested Factory of the
            /// same name. It holds one descriptor per attribute: every one uses the plain string
            /// domain except Align and VAlign, which get enum domains.
            /// </summary>
            public readonly UbiValdazaProperty WidthProperty;
            public readonly UbiValdazaProperty HeightProperty;
            public readonly UbiValdazaProperty TextProperty;
            public readonly UbiValdazaProperty AlignProperty;
            public readonly UbiValdazaProperty VAlignProperty;
            public readonly UbiValdazaProperty OverflowProperty;
            public readonly UbiValdazaProperty TopProperty;
            public readonly UbiValdazaProperty BottomProperty;
            public readonly UbiValdazaProperty RightProperty;
            public readonly UbiValdazaProperty LeftProperty;
            public readonly UbiValdazaProperty HtmlFileProperty;
            public readonly UbiValdazaProperty TextFileProperty;
            public readonly UbiValdazaProperty ValdazaProperty;

            /// <summary>
            /// The base constructor runs before this body, so whatever ValdazaLayoutDesc.Factory
            /// sets up already exists when these properties are created.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                WidthProperty = new UbiValdazaProperty(this, "width", "width", UbiString.DefaultDomain);
                HeightProperty = new UbiValdazaProperty(this, "height", "height", UbiString.DefaultDomain);
                TextProperty = new UbiValdazaProperty(this, "text", "text", UbiString.DefaultDomain);
                // Both alignment properties build their domain from their own enum type with the
                // same true flag, instead of the string domain used by the others.
                AlignProperty = new UbiValdazaProperty(this,
                   "align", "align",
                   UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
                VAlignProperty = new UbiValdazaProperty(this,
                    "vAlign", "valign",
                    UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVAlignEnum), true));
                OverflowProperty = new UbiValdazaProperty(this, "overflow", "overflow", UbiString.DefaultDomain);
                // top, bottom, right and left pass the same name twice, as do width, height, text
                // and overflow.
                TopProperty = new UbiValdazaProperty(this, "top", "top", UbiString.DefaultDomain);
                BottomProperty = new UbiValdazaProperty(this, "bottom", "bottom", UbiString.DefaultDomain);
                RightProperty = new UbiValdazaProperty(this, "right", "right", UbiString.DefaultDomain);
                LeftProperty = new UbiValdazaProperty(this, "left", "left", UbiString.DefaultDomain);
                // Unlike the other properties, these three serialized names start with a capital
                // letter: HtmlFile, TextFile and Valdaza.
                HtmlFileProperty = new UbiValdazaProperty(this, "HtmlFile", "HtmlFile", UbiString.DefaultDomain);
                TextFileProperty = new UbiValdazaProperty(this, "TextFile", "TextFile", UbiString.DefaultDomain);
                ValdazaProperty = new UbiValdazaProperty(this, "Valdaza", "Valdaza", UbiString.DefaultDomain);

            }

            /// <summary element class="factory"> Generic creator for this class </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                // Creates a block for the given parent; as with ValdazaLayout, the constructor
                // binds it to the static FACTORY rather than to this instance.
                return new ValdazaLayoutBlock(parent);
            }

            #region MetaObjectOverrides

            /// <summary>
            /// The factory reports editing as off and the type as concrete, matching the
            /// ValdazaLayout factory.
            /// </summary>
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
            #endregion MetaObjectOverrides
        }
        #endregion Factory

        #region Expressions
        /// <summary>
        /// Both expression overrides only forward to ValdazaLayoutDesc, so block expressions
        /// compile and receive operations exactly as the base class handles them.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion Expressions

    }
}
