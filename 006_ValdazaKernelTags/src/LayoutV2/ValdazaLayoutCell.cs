/*
 * Defines a table cell in a layout tree of rows inside tables. It tracks whether the cell is in a
 * selection range and hit-tests the mouse against its edges and against the enclosing table's
 * outer edges and corners. It also carries a set of string and enum properties registered through
 * a nested factory. HitTestPoint reads the parent row and grandparent table to decide whether an
 * edge belongs to the cell or to the table, and it writes into a shared HitResult only when it
 * finds a closer hit. The noWrap value is kept as a parsed expression: CompileExpression replaces
 * it with a compiled form, and GetNoWrap evaluates it against a context.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.LayoutV2
{
    /// <summary>
    /// Sealed cell node whose parent must be a ValdazaLayoutRow whose own parent is a
    /// ValdazaLayoutTable, because HitTestPoint casts both without checking.
    /// </summary>
    public sealed class ValdazaLayoutCell : ValdazaLayoutDesc
    {
        /// <summary>
        /// Edge tolerances for HitTestPoint, in the same units as the mouse coordinates. The base
        /// value of 3 applies when no mode bit changes it, and DIAG applies only to the four outer
        /// table corners.
        /// </summary>
        public const int DIST_THREASOLD = 3;
        public const int DIST_THREASOLD_DIAG = 15;
        public const int DIST_THREASOLD_MEDIUM = 7;

        /// <summary>
        /// MAX is used for Shift selection and IF_LIMIT_TO_BOUNDARY for edit mode; each replaces
        /// the base tolerance rather than adding to it.
        /// </summary>
        public const int DIST_THREASOLD_MAX = 15;
        public const int DIST_THREASOLD_IF_LIMIT_TO_BOUNDARY = 20;

        /// <summary>
        /// Single shared factory whose property descriptors every cell uses, registered under the
        /// names layoutCell and valdaza-layout.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaLayoutCell", "layoutCell", "valdaza-layout", typeof(ValdazaLayoutCell));

        /// <summary>
        /// Set by UpdateSelection and cleared by ResetSelection; hidden from the property grid.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public bool IsSelected { get; set; }

        /// <summary>
        /// The mode value acts as a counter along a walk of the layout: 0 before the start cell, 1
        /// inside the range and 2 after the end. A cell that is start or end raises it, capped at
        /// 2, and marks itself selected. Example with cells A, B, C, start A and end C: A turns 0
        /// into 1, B sees 1 and is selected, and C turns 1 into 2 and is selected. When start and
        /// end are the same cell, that cell turns 0 into 2, so later cells stay unselected.
        /// </summary>
        public override int UpdateSelection(ValdazaLayoutDesc start, ValdazaLayoutDesc end, int mode)
        {
            if (start == this)
            {
                IsSelected = true;
                if (mode < 2)
                {
                    mode++;
                }
            }
            if (end == this)
            {
                IsSelected = true;
                if (mode < 2)
                {
                    mode++;
                }
            }
            // A cell before the range (mode 0) or after it (mode 2) is cleared here.
            if (mode == 1 || start == this || end == this)
            {
                IsSelected = true;
            }
            else
            {
                IsSelected = false;
            }           
            // The possibly raised mode is handed to the base so the walk continues with the
            // updated range state.
            return base.UpdateSelection(start, end, mode);
        }
        /// <summary>
        /// Starts from the base result and overwrites it only when a candidate is under the
        /// tolerance and also closer than result.hitDist. A hit found earlier therefore wins unless
        /// this cell has a nearer edge. The mode bits are 1 edit, 2 Alt, 4 Ctrl and 8 Shift.
        /// </summary>
        public override HitResult HitTestPoint(int mx, int my, int borderLevel, int levelAct, int mode, HitResult result)
        {
            result = base.HitTestPoint(mx, my, borderLevel, levelAct, mode, result);
            // borderLevel is a bit mask of the levels whose borders take part. Level 2 maps to bit
            // value 4, and a clear bit returns the base result unchanged.
            int levelVal = (int)Math.Pow(2, levelAct);

            if ((borderLevel & levelVal) == 0)
            {
                return result;
            }
            
            int thresholdDist = DIST_THREASOLD;
            
            bool isEditMode, isShiftSelectMode, isAltSelectMode, isCtrlSelectMode;
            Boolean isTableSelected = false, isLeftTable = false, isUpperTable = false, isRightTable = false, isLowerTable = false;
            double dist = 0;

            isEditMode = (mode & 1) != 0;
            isShiftSelectMode = (mode & 8) != 0;
            isCtrlSelectMode = (mode & 4) != 0;
            isAltSelectMode = (mode & 2) != 0;


            // Later checks override earlier ones, so Shift beats Ctrl, which beats edit. Mode 1
            // alone gives 20, mode 1|4 gives 7 and mode 1|8 gives 15.
            if (isEditMode)
            {
                thresholdDist = ValdazaLayoutCell.DIST_THREASOLD_IF_LIMIT_TO_BOUNDARY;
            }

            if (isCtrlSelectMode)
            {
                thresholdDist = ValdazaLayoutCell.DIST_THREASOLD_MEDIUM;
            }

            if (isShiftSelectMode)
            {
                thresholdDist = ValdazaLayoutCell.DIST_THREASOLD_MAX;
            }

            // Both casts throw if the cell is not under a row that sits inside a table.
            ValdazaLayoutRow row = (ValdazaLayoutRow)Parent;
            ValdazaLayoutTable table = (ValdazaLayoutTable)Parent.Parent;
            isTableSelected = table.IsSelected;

            // The first and last rows form the table's top and bottom edges, and the first and
            // last cells of a row form its left and right edges. A table with a single cell sets
            // all four flags.
            if (table.GetChild(0) == row)
            {
                isUpperTable = true;
            }
            if (row.GetChild(0) == this)
            {
                isLeftTable = true;
            }
            if (table.GetChild(table.ChildrenCount - 1) == row)
            {
                isLowerTable = true;
            }
            if (row.GetChild(row.ChildrenCount - 1) == this)
            {
                isRightTable = true;
            }

            // Top and bottom edges are tested only while the pointer is strictly between the
            // cell's left and right sides. Example: with _y1 at 100, my at 102 and tolerance 3,
            // dist is 2, which is a hit if nothing nearer was found.
            if (mx > _x1 && mx < _x2)
            {
                dist = Math.Abs(my - _y1);
                if (dist < result.hitDist && dist < thresholdDist)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitObject = this;
                    // On an outer edge the hit becomes a table edge, or EMPTY_TABLE when the table
                    // is not selected outside edit mode. Unless Alt is held, the table rather than
                    // the cell becomes the hit object, so Alt picks the cell at the table border.
                    if (isUpperTable)
                    {
                        result.hitCode = HitResult.TABLE_TOP;
                        if (!isTableSelected && !isEditMode)
                        {
                            result.hitCode = HitResult.EMPTY_TABLE;
                        }
                        if (!isAltSelectMode)
                        {
                            result.hitObject = table;
                        }

                    }
                    else
                    {
                        result.hitCode = HitResult.CELL_TOP;
                    }
                }
                // The bottom test runs after the top one, and the hitDist comparison lets the
                // nearer of the two win on a very short cell.
                dist = Math.Abs(my - _y2);
                if (dist < result.hitDist && dist < thresholdDist)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitObject = this;
                    if (isLowerTable)
                    {
                        result.hitCode = HitResult.TABLE_BOTTOM;
                        if (!isTableSelected && !isEditMode)
                        {
                            result.hitCode = HitResult.EMPTY_TABLE;
                        }
                        if (!isAltSelectMode)
                        {
                            result.hitObject = table;
                        }
                    }
                    else
                    {
                        result.hitCode = HitResult.CELL_BOTTOM;
                    }
                }
            }
            // Left and right edges mirror the top and bottom case and are tested only while the
            // pointer is strictly between the top and bottom.
            if (my > _y1 && my < _y2)
            {
                dist = Math.Abs(mx - _x1);
                if (dist < result.hitDist && dist < thresholdDist)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitObject = this;
                    if (isLeftTable)
                    {
                        result.hitCode = HitResult.TABLE_LEFT;
                        if (!isTableSelected && !isEditMode)
                        {
                            result.hitCode = HitResult.EMPTY_TABLE;
                        }
                        if (!isAltSelectMode)
                        {
                            result.hitObject = table;
                        }
                    }
                    else
                    {
                        result.hitCode = HitResult.CELL_LEFT;
                    }
                }
                dist = Math.Abs(mx - _x2);
                if (dist < result.hitDist && dist < thresholdDist)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitObject = this;
                    // As on the other three edges, without Alt the right table edge gives the hit
                    // to the table.
                    if (isRightTable)
                    {
                        result.hitCode = HitResult.TABLE_RIGHT;
                        if (!isTableSelected && !isEditMode)
                        {
                            result.hitCode = HitResult.EMPTY_TABLE;
                        }
                        if (!isAltSelectMode)
                        {
                            result.hitObject = table;
                        }
                    }
                    else
                    {
                        result.hitCode = HitResult.CELL_RIGHT;
                    }
                }
            }


            // Corner hits happen only outside edit mode, at the table's outer corners, with the
            // pointer outside the cell on both axes; the else-if chain lets at most one corner
            // run. Distance is Euclidean from the corner: offsets 6 and 8 give 10, which is under
            // 15 and hits, while offsets 9 and 12 give exactly 15, which is not under 15 and
            // misses.
            if (mx < _x1 && my < _y1 && isLeftTable && isUpperTable && !isEditMode)
            {
                dist = Math.Sqrt(Math.Pow(Math.Abs(mx - _x1), 2) + Math.Pow(Math.Abs(my - _y1), 2));
                if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitCode = HitResult.TABLE_LEFT_UP;
                    // Corner hits always go to the table, whether or not Alt is held.
                    result.hitObject = table;
                    if (!isTableSelected && !isEditMode)
                    {
                        result.hitCode = HitResult.EMPTY_TABLE;
                    }
                }
            }
            else if (mx < _x1 && my > _y2 && isLeftTable && isLowerTable && !isEditMode)
            {
                dist = Math.Sqrt(Math.Pow(Math.Abs(mx - _x1), 2) + Math.Pow(Math.Abs(my - _y2), 2));
                if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitCode = HitResult.TABLE_LEFT_DOWN;
                    result.hitObject = table;
                    if (!isTableSelected && !isEditMode)
                    {
                        result.hitCode = HitResult.EMPTY_TABLE;
                    }
                }
            }

            else if (mx > _x2 && my > _y2 && isRightTable && isLowerTable && !isEditMode)
            {
                dist = Math.Sqrt(Math.Pow(Math.Abs(mx - _x2), 2) + Math.Pow(Math.Abs(my - _y2), 2));
                if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitCode = HitResult.TABLE_RIGHT_DOWN;
                    result.hitObject = table;
                    if (!isTableSelected && !isEditMode)
                    {
                        result.hitCode = HitResult.EMPTY_TABLE;
                    }
                }
            }
            else if (mx > _x2 && my < _y1 && isRightTable && isUpperTable && !isEditMode)
            {
                dist = Math.Sqrt(Math.Pow(Math.Abs(mx - _x2), 2) + Math.Pow(Math.Abs(my - _y1), 2));
                if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
                {
                    result.hitDist = dist;
                    result.hitLevel = levelAct;
                    result.hitCode = HitResult.TABLE_RIGHT_UP;
                    result.hitObject = table;
                    if (!isTableSelected && !isEditMode)
                    {
                        result.hitCode = HitResult.EMPTY_TABLE;
                    }
                }               
            }

            // In edit mode, EMPTY_TABLE and INSIDE_BOX are cleared to 0 so they do not count as
            // hits, whether they were set here or by the base call.
            if ((result.hitCode == HitResult.EMPTY_TABLE || result.hitCode == HitResult.INSIDE_BOX) && isEditMode)
            {
                result.hitCode = 0;
            }

            // Outside edit mode, a point strictly inside the cell that hit nothing else becomes
            // INSIDE_BOX on this cell. Any edge or corner hit, or a nonzero code from the base,
            // takes priority.
            if ( mx > _x1 && mx < _x2 && my > _y1 && my < _y2 && !isEditMode && result.hitCode == 0)
            {
                result.hitCode = HitResult.INSIDE_BOX;
                result.hitObject = this;
                result.hitLevel = levelAct;
            }

            return result;
        }

        /// <summary>
        /// Clears this cell's flag before the base reset.
        /// </summary>
        public override void ResetSelection()
        {
            this.IsSelected = false;
            base.ResetSelection();
        }


        /// <summary>
        /// Only colIndex is kept, as the cell's position in its row. rowIndex is not used, and
        /// every child is renumbered with 0, 0.
        /// </summary>
        public override void Renumber(int rowIndex, int colIndex)
        {
            _childIndex = colIndex;
            IEnumerator iterator = GetChildrenEnumerator();
            while (iterator.MoveNext())
            {
                ((ValdazaLayoutDesc)iterator.Current).Renumber(0, 0);
            }
        }

        [Browsable(false), ReadOnly(true)]
        public override bool IsElementEditable
        {
            get { return true; }
        }

        /// <summary>
        /// The parent is passed to the base together with the shared FACTORY; all properties start
        /// null and IsSelected starts false.
        /// </summary>
        public ValdazaLayoutCell(object parent) : base(FACTORY, parent)
        {
        }

        #region TableSize

        /// <summary>
        /// Size and span values are stored as raw strings and returned unchanged by their getters;
        /// nothing here parses or checks them.
        /// </summary>
        [Category("TableSize")]
        public string Width { get; set; }

        public string GetWidth()
        {
            return Width;
        }



        [Category("TableSize")]
        public string Height { get; set; }

        public string GetHeight()
        {
            return Height;
        }

        #endregion

        #region Layout


        [Category("Layout")]
        public string Text { get; set; }

        public string GetText()
        {
            return Text;
        }


        #endregion

        #region Format


        /// <summary>
        /// Null means no alignment is set, and the converter lets the property grid show and choose
        /// that empty state.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaAlignEnum? Align { get; set; }

        public ValdazaAlignEnum? GetAlign()
        {
            return Align;
        }



        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaVAlignEnum? VAlign { get; set; }

        public ValdazaVAlignEnum? GetVAlign()
        {
            return VAlign;
        }



        #endregion

        #region TableSize


        [Category("TableSize")]
        public string RowSpan { get; set; }

        public string GetRowSpan()
        {
            return RowSpan;
        }



        [Category("TableSize")]
        public string ColSpan { get; set; }

        public string GetColSpan()
        {
            return ColSpan;
        }



        #endregion

        #region Layout



        /// <summary>
        /// Image, HtmlFile and TextFile hold text picked through UbiFileEditor in the designer and
        /// are returned as stored.
        /// </summary>
        [Category("Layout")]
        [Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
        public string Image { get; set; }

        public string GetImage()
        {
            return Image;
        }

        #endregion

        #region TableSize

        /// <summary>
        /// Holds whatever ValdazaElement.Parse returned for the text and, after CompileExpression,
        /// its compiled form; it stays null when never set.
        /// </summary>
        private object _noWrap;

        [Category("TableSize")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string NoWrap
        {
            // The grid reads the value through Format and writes it through Parse, so the string
            // passes through the expression form on every edit.
            get { return Format(_noWrap); }
            set { _noWrap = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// An unset value counts as false. Otherwise the stored expression is evaluated with
        /// evalCtx, so the result can depend on the context.
        /// </summary>
        public Boolean GetNoWrap(ProgEvalContext evalCtx)
        {
            if (_noWrap == null) return false;
            return ValdazaElement.GetBooleanValue(_noWrap, evalCtx);
        }

        #endregion

        #region Layout


        [Category("Layout")]
        [Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
        public string HtmlFile { get; set; }

        public string GetHtmlFile()
        {
            return HtmlFile;
        }



        [Category("Layout")]
        [Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
        public string TextFile { get; set; }

        public string GetTextFile()
        {
            return TextFile;
        }



        /// <summary>
        /// Hidden from the property grid; stored and read back as plain text.
        /// </summary>
        [Category("layout")]
        [Browsable(false)]
        public string Valdaza { get; set; }

        public string GetValdaza()
        {
            return Valdaza;
        }



        #endregion

        /// <summary>
        /// Base expressions are compiled first. Then noWrap is compiled under the key
        /// ValdazaLayoutCell@noWrap and replaces the stored value, so later calls to GetNoWrap
        /// evaluate the compiled form.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

            _noWrap = ValdazaElement.Compile("ValdazaLayoutCell@noWrap", this._noWrap, compileContext);
        }
        /// <summary>
        /// Because of &amp;&amp;, when the base returns false the operation is never applied to the
        /// noWrap expression; the result is true only when both succeed.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter) &&
                operation.ApplyTo((UbiOperationTarget)ValdazaElement.GetExpression(_noWrap), parameter);
        }

        /// <summary>
        /// A new collection holding the EditHtml and EditText verbs is built on every read.
        /// </summary>
        [Browsable(false)]
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                AddVerb(verbs, ValdazaLayoutStringsBase.EditHtml);
                AddVerb(verbs, ValdazaLayoutStringsBase.EditText);
                return verbs;
            }
        }

        /// <summary>
        /// Declares one descriptor per cell property. Each pairs two names, such as vAlign and
        /// valign, with the domain its value must belong to.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
        public class Factory : ValdazaLayoutDesc.Factory
        {

            #region Standard Factory stuff

            public readonly UbiValdazaProperty WidthProperty;
            public readonly UbiValdazaProperty HeightProperty;
            public readonly UbiValdazaProperty TextProperty;
            public readonly UbiValdazaProperty AlignProperty;
            public readonly UbiValdazaProperty VAlignProperty;
            public readonly UbiValdazaProperty RowSpanProperty;
            public readonly UbiValdazaProperty ColSpanProperty;
            public readonly UbiValdazaProperty ImageProperty;
            public readonly UbiValdazaProperty NoWrapProperty;
            public readonly UbiValdazaProperty HtmlFileProperty;
            public readonly UbiValdazaProperty TextFileProperty;
            public readonly UbiValdazaProperty ValdazaProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                WidthProperty = new UbiValdazaProperty(this, "width", "width", UbiString.DefaultDomain);
                HeightProperty = new UbiValdazaProperty(this, "height", "height", UbiString.DefaultDomain);
                TextProperty = new UbiValdazaProperty(this, "text", "text", UbiString.DefaultDomain);
                // Align and VAlign take their domains from the C# enums. NoWrap is the only one
                // marked as an expression value, matching its parsed and compiled storage.
                AlignProperty = new UbiValdazaProperty(this, "align", "align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
                VAlignProperty = new UbiValdazaProperty(this, "vAlign", "valign", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVAlignEnum), true));
                RowSpanProperty = new UbiValdazaProperty(this, "rowSpan", "rowspan", UbiString.DefaultDomain);
                ColSpanProperty = new UbiValdazaProperty(this, "colSpan", "colspan", UbiString.DefaultDomain);
                ImageProperty = new UbiValdazaProperty(this, "image", "image", UbiString.DefaultDomain);
                NoWrapProperty = new UbiValdazaProperty(this, "noWrap", "nowrap", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ValdazaExpressionValue);
                HtmlFileProperty = new UbiValdazaProperty(this, "HtmlFile", "HtmlFile", UbiString.DefaultDomain);
                TextFileProperty = new UbiValdazaProperty(this, "TextFile", "TextFile", UbiString.DefaultDomain);
                ValdazaProperty = new UbiValdazaProperty(this, "Valdaza", "Valdaza", UbiString.DefaultDomain);
            }

            /// <summary>
            /// Creates a new cell for the given parent through the public constructor.
            /// </summary>
            public override UbiSerializableObject CreateObject(Object parent)
            {
                return new ValdazaLayoutCell(parent);
            }

            /// <summary>
            /// Reports editing as disabled for this factory; IsAbstract below reports the cell type
            /// as concrete.
            /// </summary>
            public override Boolean IsEditEnabled
            {
                get { return false; }
            }

            public override bool IsAbstract
            {
                get { return false; }
            }

            #endregion
        }
    }
}
