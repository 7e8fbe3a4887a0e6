/*
 * Holds the settings of an image-browser render tag: thirteen attributes such as root directory,
 * folder name, column count, headers, thumbnail size and label flags. Each attribute enters as
 * text through a string property, is parsed into an object kept in a private field, and reads back
 * through Format. CompileExpression later replaces each stored object with what Compile returns,
 * and the Get methods taking a ProgEvalContext evaluate whatever the field then holds into a
 * string, integer or boolean. PropagateOperationToExpression visits the same fields in the same
 * order. The nested Factory declares one property descriptor per attribute and builds instances.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Enum;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Valdaza representation of a non existing valdaza-imagebrowser element
    /// </summary>
    public sealed class valdaza_imagebrowser: ValdazaRenderContainerElement
    {
        /// <summary>
        /// This property contains the core object that creates valdaza_imagebrowser objects
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_imagebrowser", "imagebrowser", "valdaza-render", typeof(valdaza_imagebrowser));

        /// <summary>
        /// Each field stores the parsed or compiled form of one attribute, never the raw text, and
        /// stays null until its setter runs; on null, GetColNumber returns 0, the two boolean
        /// getters return false, and the string getters pass the null on to GetStringValue.
        /// </summary>
        private Object _rootDir = null;
        private Object _folderName = null;
        private Object _imageAction = null;
        private Object _colNumber = null;
        private Object _emptyError = null;
        /// <summary>
        /// These fields have no initializer, but C# defaults object fields to null, so the null
        /// checks in GetHasSection and GetHasImageLabel behave exactly as for the initialized
        /// fields above.
        /// </summary>
        private Object _hasSection;
        private Object _sectionHeader;
        private Object _tableHeader;
        private Object _thumbnailHeight;
        private Object _thumbnailWidth;
        private Object _fontSize;
        private Object _textPosition;
        private Object _hasImageLabel;

        /// <summary>
        /// @return element factory -> actual type
        /// </summary>
        /// <param name="parent">parent element, for resource: valdaza server, not null</param>
        public valdaza_imagebrowser(Object parent) : base((Factory)FACTORY, parent)
        {
        }
        #region Category BaseParameter 

        /// <summary>
        /// The Category attribute groups the property in a property grid; every attribute in this
        /// class follows the same pattern of a string property plus a Get method that evaluates it.
        /// </summary>
        [Category("BaseParameter")]
        public String RootDir
        {
            get
            {
                // The getter does not keep the string that was set; it rebuilds text from the
                // stored object with Format.
                return Format(_rootDir);
            }
            set
            {
                // Parse turns the text into the object kept in the field, which CompileExpression
                // may later replace.
                _rootDir = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property rootDir
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetRootDir(ProgEvalContext evalCtx)
        {
            // No null guard here, unlike the integer and boolean getters, so an unset root
            // directory is handled entirely by GetStringValue.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_rootDir, evalCtx);
        }

        /// <summary>
        /// The folder name is a separate attribute from the root directory; this class never
        /// combines the two, it only evaluates each one.
        /// </summary>
        [Category("BaseParameter")]
        public String FolderName
        {
            get
            {
                return Format(_folderName);
            }
            set
            {
                _folderName = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property folderName
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetFolderName(ProgEvalContext evalCtx)
        {
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_folderName, evalCtx);
        }

        /// <summary>
        /// The image action is kept and evaluated as a plain string like the other text attributes;
        /// nothing in this class interprets it.
        /// </summary>
        [Category("BaseParameter")]
        public String ImageAction
        {
            get
            {
                return Format(_imageAction);
            }
            set
            {
                _imageAction = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property imageAction
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetImageAction(ProgEvalContext evalCtx)
        {
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_imageAction, evalCtx);
        }

        /// <summary>
        /// The column count is edited as text here but evaluated as an integer in GetColNumber, so
        /// the designer accepts any string.
        /// </summary>
        [Category("BaseParameter")]
        public String ColNumber
        {
            get
            {
                return Format(_colNumber);
            }
            set
            {
                _colNumber = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property colNumber
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public Int32 GetColNumber(ProgEvalContext evalCtx)
        {
            // An attribute that was never set yields 0 without any evaluation; for example,
            // omitting colNumber returns 0, while setting it to "3" returns what GetIntValue
            // produces from the stored object.
            if (_colNumber == null)
            {
                return 0;
            }
            // GetIntValue does the conversion from the stored parsed or compiled object to an
            // Int32.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetIntValue(_colNumber, evalCtx);
        }

        /// <summary>
        /// The empty error text is a string attribute evaluated on request, like the headers below.
        /// </summary>
        [Category("BaseParameter")]
        public String EmptyError
        {
            get
            {
                return Format(_emptyError);
            }
            set
            {
                _emptyError = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property emptyError
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetEmptyError(ProgEvalContext evalCtx)
        {
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_emptyError, evalCtx);
        }

        /// <summary>
        /// UbiBooleanConverter lets the designer edit this string property as a boolean, although
        /// the value is still stored through Parse.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
        public String HasSection
        {
            get
            {
                return Format(_hasSection);
            }
            set
            {
                _hasSection = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property hasSection
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public Boolean GetHasSection(ProgEvalContext evalCtx)
        {
            // Unset means false, so a section is only produced when hasSection is given and
            // evaluates to true.
            if (_hasSection == null)
            {
                return false;
            }
            // GetBooleanValue converts the stored object, which may be a compiled expression after
            // CompileExpression has run.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetBooleanValue(_hasSection, evalCtx);
        }

        /// <summary>
        /// Section header and table header are both string attributes with no null default, unlike
        /// the flags.
        /// </summary>
        [Category("BaseParameter")]
        public String SectionHeader
        {
            get
            {
                return Format(_sectionHeader);
            }
            set
            {
                _sectionHeader = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property sectionHeader
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetSectionHeader(ProgEvalContext evalCtx)
        {
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_sectionHeader, evalCtx);
        }

        [Category("BaseParameter")]
        public String TableHeader
        {
            get
            {
                return Format(_tableHeader);
            }
            set
            {
                _tableHeader = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property tableHeader
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetTableHeader(ProgEvalContext evalCtx)
        {
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_tableHeader, evalCtx);
        }

        /// <summary>
        /// The Format category holds the four display attributes, thumbnail height and width, font
        /// size and text position, and all four are evaluated as strings rather than numbers.
        /// </summary>
        [Category("Format")]
        public String ThumbnailHeight
        {
            get
            {
                return Format(_thumbnailHeight);
            }
            set
            {
                _thumbnailHeight = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property thumbnailHeight
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetThumbnailHeight(ProgEvalContext evalCtx)
        {
            // The height comes back as text, so any numeric conversion is left to the caller.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_thumbnailHeight, evalCtx);
        }

        [Category("Format")]
        public String ThumbnailWidth
        {
            get
            {
                return Format(_thumbnailWidth);
            }
            set
            {
                _thumbnailWidth = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property thumbnailWidth
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetThumbnailWidth(ProgEvalContext evalCtx)
        {
            // Width follows the same rule as height: evaluated as a string, no null guard.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_thumbnailWidth, evalCtx);
        }

        [Category("Format")]
        public String FontSize
        {
            get
            {
                return Format(_fontSize);
            }
            set
            {
                _fontSize = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property fontSize
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetFontSize(ProgEvalContext evalCtx)
        {
            // Font size is returned as a string; its unit or format is not checked here.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_fontSize, evalCtx);
        }

        [Category("Format")]
        public String TextPosition
        {
            get
            {
                return Format(_textPosition);
            }
            set
            {
                _textPosition = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property textPosition
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public String GetTextPosition(ProgEvalContext evalCtx)
        {
            // Text position is a free string at this level; no value list is enforced in this
            // class.
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetStringValue(_textPosition, evalCtx);
        }

        /// <summary>
        /// Although listed after the format attributes, hasImageLabel is placed in the
        /// BaseParameter category.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
        public String HasImageLabel
        {
            get
            {
                return Format(_hasImageLabel);
            }
            set
            {
                _hasImageLabel = Parse(value);
            }
        }

        /// <summary>
        /// Evaluate the property hasImageLabel
        /// </summary>
        /// <param name="evalCtx">the evaluation context</param>
        public Boolean GetHasImageLabel(ProgEvalContext evalCtx)
        {
            // An unset label flag evaluates to false without calling GetBooleanValue.
            if (_hasImageLabel == null)
            {
                return false;
            }
            return Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetBooleanValue(_hasImageLabel, evalCtx);
        }

        #endregion

        #region Expression
        /// <summary>
        /// Compiles all expression attached to this component
        /// </summary>
        /// <param name="compileContext">the compilation context</param>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // The base class compiles its own expressions first, then each of the thirteen
            // attributes follows in the order the fields are declared.
            base.CompileExpression(compileContext);
            // Each call passes a key of the form "valdaza_imagebrowser@attribute", the current
            // stored value and the context, and the field is overwritten with the result, so the
            // Get methods evaluate the compiled form from then on; a new attribute needs a field,
            // a property, a Get method, a line here, a line in PropagateOperationToExpression and
            // a descriptor in Factory.
            _rootDir = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@rootDir", _rootDir, compileContext);
            _folderName = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@folderName", _folderName, compileContext);
            _imageAction = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@imageAction", _imageAction, compileContext);
            _colNumber = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@colNumber", _colNumber, compileContext);
            _emptyError = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@emptyError", _emptyError, compileContext);
            _hasSection = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@hasSection", _hasSection, compileContext);
            _sectionHeader = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@sectionHeader", _sectionHeader, compileContext);
            _tableHeader = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@tableHeader", _tableHeader, compileContext);
            _thumbnailHeight = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@thumbnailHeight", _thumbnailHeight, compileContext);
            _thumbnailWidth = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@thumbnailWidth", _thumbnailWidth, compileContext);
            _fontSize = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@fontSize", _fontSize, compileContext);
            _textPosition = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@textPosition", _textPosition, compileContext);
            _hasImageLabel = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_imagebrowser@hasImageLabel", _hasImageLabel, compileContext);
        }

        /// <summary>
        /// Propagates params to expressions of this component (to the root resource for structured context)
        /// </summary>
        /// <param name="operation">operation</param>
        /// <param name="parameter">parameter</param>
        /// <returns>operation result</returns>
        public override Boolean PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The && chain short-circuits: if the base call returns false, no field is visited,
            // and if ApplyTo returns false for _colNumber, the fields from _emptyError to
            // _hasImageLabel are skipped and the method returns false; the leading and trailing
            // true keep every field line in the same form.
            return true &&
                    base.PropagateOperationToExpression(operation, parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_rootDir), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_folderName), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_imageAction), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_colNumber), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_emptyError), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_hasSection), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_sectionHeader), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_tableHeader), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_thumbnailHeight), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_thumbnailWidth), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_fontSize), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_textPosition), parameter) &&
                    operation.ApplyTo(Valdaza.Kernel.Core.CoreElements.ValdazaElement.GetExpression(_hasImageLabel), parameter) &&
                    true;
        }

        #endregion

        #region factory

        /// <summary>
        /// This class is a core object that ensure the management of valdaza_imagebrowser valdaza tag
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderContainerElement.Factory
        {
            /// <summary>
            /// One read-only descriptor per attribute; the names given to them in the constructor
            /// match the suffixes of the Compile keys in CompileExpression.
            /// </summary>
            public readonly UbiValdazaProperty RootDirProperty;
            public readonly UbiValdazaProperty FolderNameProperty;
            public readonly UbiValdazaProperty ImageActionProperty;
            public readonly UbiValdazaProperty ColNumberProperty;
            public readonly UbiValdazaProperty EmptyErrorProperty;
            public readonly UbiValdazaProperty HasSectionProperty;
            public readonly UbiValdazaProperty SectionHeaderProperty;
            public readonly UbiValdazaProperty TableHeaderProperty;
            public readonly UbiValdazaProperty ThumbnailHeightProperty;
            public readonly UbiValdazaProperty ThumbnailWidthProperty;
            public readonly UbiValdazaProperty FontSizeProperty;
            public readonly UbiValdazaProperty TextPositionProperty;
            public readonly UbiValdazaProperty HasImageLabelProperty;

            /// <summary>
            /// Constructs the valdaza_imagebrowser factory
            /// </summary>
            /// <param name="name">aliased core name</param>
            /// <param name="valdazaTagName">valdaza tag name</param>
            /// <param name="valdazaTagPrefix">valdaza tag prefix</param>
            /// <param name="tp">valdaza tag type</param>
            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Arguments are the owning factory, the attribute name twice, the value domain and
                // the expression mode; all thirteen use UbiString.DefaultDomain, even colNumber
                // and the two flags, so the typed conversion happens only in the Get methods.
                RootDirProperty = new UbiValdazaProperty(this, "rootDir", "rootDir", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                FolderNameProperty = new UbiValdazaProperty(this, "folderName", "folderName", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                ImageActionProperty = new UbiValdazaProperty(this, "imageAction", "imageAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                ColNumberProperty = new UbiValdazaProperty(this, "colNumber", "colNumber", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                EmptyErrorProperty = new UbiValdazaProperty(this, "emptyError", "emptyError", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                HasSectionProperty = new UbiValdazaProperty(this, "hasSection", "hasSection", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                SectionHeaderProperty = new UbiValdazaProperty(this, "sectionHeader", "sectionHeader", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                TableHeaderProperty = new UbiValdazaProperty(this, "tableHeader", "tableHeader", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                ThumbnailHeightProperty = new UbiValdazaProperty(this, "thumbnailHeight", "thumbnailHeight", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                ThumbnailWidthProperty = new UbiValdazaProperty(this, "thumbnailWidth", "thumbnailWidth", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "fontSize", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                TextPositionProperty = new UbiValdazaProperty(this, "textPosition", "textPosition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                HasImageLabelProperty = new UbiValdazaProperty(this, "hasImageLabel", "hasImageLabel", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
            }

            /// <summary>
            /// The factory is able to create a valdaza_imagebrowser instance
            /// </summary>
            /// <returns>valdaza_imagebrowser</returns>
            public override UbiSerializableObject CreateObject(Object parent)
            {
                // The new instance receives the parent, and its constructor hands the static
                // FACTORY to the base, not the factory on which CreateObject was called.
                return new valdaza_imagebrowser(parent);
            }

            /// <summary>
            /// Returns false for this tag, whereas the include tag's factory returns true.
            /// </summary>
            public override bool IsEditEnabled
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Reports the tag as concrete rather than abstract.
            /// </summary>
            public override bool IsAbstract
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion    
    }
}
