/*
 * Defines the layout table element for the "layoutTable" tag, with a static factory that declares
 * its seven attributes and builds instances. HitTestPoint lets the base class test first. If this
 * table's level bit is set, it then checks a banner strip above the top-left corner and, on a
 * selected table, the edges and corners of a box grown by 5 units, keeping the nearest hit. The
 * Update* methods copy one table edge onto the rows and cells on that side, and Renumber gives
 * rows consecutive indexes.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;


using Sage.Shared.Core;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;

using Valdera.Desktop.Design;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Tools;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.LayoutV2;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;

namespace Valdaza.Kernel.Tags.LayoutV2
{
    public sealed class ValdazaLayoutTable : ValdazaLayoutDesc
    {
		#region Factory [Public Static]

		/// <summary>
		/// One shared factory describes the "layoutTable" tag under the "valdaza-layout" prefix and
		/// creates the instances.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaLayoutTable", "layoutTable", "valdaza-layout", typeof(ValdazaLayoutTable));
        /// <summary>
        /// The factory declares the table's attributes as UbiValdazaProperty objects owned by this
        /// factory; each pairs a mixed-case name with an all-lowercase one.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
        public class Factory : ValdazaLayoutDesc.Factory  
        {
			#region Members[Public ReadOnly]

			/// <summary>
			/// Filled once in the constructor; for example cellPadding is paired with cellpadding,
			/// and all but the two alignment properties take plain strings.
			/// </summary>
			public readonly UbiValdazaProperty WidthProperty;
			public readonly UbiValdazaProperty HeightProperty;
			public readonly UbiValdazaProperty BorderProperty;
			public readonly UbiValdazaProperty CellPaddingProperty;
			public readonly UbiValdazaProperty CellSpacingProperty;
			public readonly UbiValdazaProperty AlignProperty;
			public readonly UbiValdazaProperty VAlignProperty;

			#endregion

			#region Constructor[Public]

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tHandler) : base(name, valdazaTagName, valdazaTagPrefix, tHandler)
            {
				WidthProperty		= new UbiValdazaProperty(this, "width", "width", UbiString.DefaultDomain);
				HeightProperty		= new UbiValdazaProperty(this, "height", "height", UbiString.DefaultDomain);
				BorderProperty		= new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
				CellPaddingProperty = new UbiValdazaProperty(this, "cellPadding", "cellpadding", UbiString.DefaultDomain);
				CellSpacingProperty = new UbiValdazaProperty(this, "cellSpacing", "cellspacing", UbiString.DefaultDomain);
				// Align and VAlign use domains made from ValdazaAlignEnum and ValdazaVAlignEnum
				// instead of free strings.
				AlignProperty		= new UbiValdazaProperty(this, "align", "align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
				VAlignProperty		= new UbiValdazaProperty(this, "vAlign", "valign", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVAlignEnum), true));
			}

			#endregion

			#region Methods[Overrided Public]  
            /// <summary>
            /// Builds a table under the given parent; the table's constructor ties it to the shared
            /// FACTORY, not to this factory instance.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaLayoutTable(parent);
            }

			#region Properties [Override Public]

			public override bool IsEditEnabled
			{
				get { return false;}
			}

			public override bool IsAbstract
			{
				get { return false;}
			}

			#endregion
			#endregion
		}

		#endregion

		/// <summary>
		/// Every instance is bound to the static FACTORY, whatever code creates it.
		/// </summary>
		public ValdazaLayoutTable(object parent) : base(ValdazaLayoutTable.FACTORY, parent)
		{

		}

		#region CONSTANTES [Constante Publique]
		/// <summary>
		/// The banner is a 60 by 15 strip sitting just above the table's top-left corner;
		/// HitTestPoint treats a click there as a hit on the whole table.
		/// </summary>
		public const int BANNER_SIZE_X = 60;
		public const int BANNER_SIZE_Y = 15;
		/// <summary>
		/// Equals the 5-unit margin that HitTestPoint adds around the box when testing handles.
		/// </summary>
		public const int HANDLE_DIST = 5;

		/// <summary>
		/// Distance limits for hit testing: edges use 7 by default or 15 with MODE_MAX_SIZE, and
		/// corners always use 15.
		/// </summary>
		private const int DIST_THREASOLD = 3;
		private const int DIST_THREASOLD_DIAG = 15;
		private const int DIST_THREASOLD_MEDIUM = 7;
		private const int DIST_THREASOLD_MAX = 15;
		private const int DIST_THREASOLD_IF_LIMIT_TO_BOUNDARY = 20;

		/// <summary>
		/// Bit flags combined in the mode argument; for example 3 means left border plus binding.
		/// </summary>
		private const int MODE_LEFT_BORDER = 1;
		private const int MODE_BINDING = 2;
		private const int MODE_RIGHT_BORDER = 4;
		private const int MODE_MAX_SIZE = 8;
		#endregion

		#region Properties

		#region IsSelected [Non Browsable] 

		/// <summary>
		/// Hidden from the property grid; HitTestPoint tests handles only while this is true, and
		/// ResetSelection clears it.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public bool IsSelected
		{
			get;
			set;
		}

		#endregion

		#endregion

		#region Metodos(Public)



		/// <summary>
		/// Test si le points (mx, my)(coordoneés layout souris) est dans la region frontiere de la boite GUI
		/// </summary>
		public override HitResult HitTestPoint(int mx, int my, int borderLevel, int levelAct, int mode, HitResult result)
		{
			// Each nesting step adds one to the level, and the base call already receives the
			// raised value.
			levelAct++;
			result = base.HitTestPoint(mx, my, borderLevel, levelAct, mode, result);
			// Bit for this level; for example levelAct 3 gives 8. If borderLevel lacks that bit,
			// the base result is returned untouched.
			int levelBits = (int)Math.Pow(2, levelAct);

			if ((borderLevel & levelBits) == 0)
				return result;

			// Test de la banniere, accessible meme en mode plein
			if (mx> _x1 && mx < _x1 + BANNER_SIZE_X && my> _y1 - BANNER_SIZE_Y && my< _y1 && (mode & MODE_BINDING) == 0)
			{
				// Banner hit, allowed only while the binding bit is clear. With _x1 = 100 and _y1
				// = 200, the mouse must be strictly inside x 101..159 and y 186..199. The method
				// returns at once and skips the selection checks.
				result.hitCode = HIT_TABLE;
				result.hitObject = this;
				result.exactMatch = true;
				result.hitLevel = levelAct;
				return result;
			}

			bool testBorderL      = (mode & MODE_LEFT_BORDER) == MODE_LEFT_BORDER;
			bool testBorderR      = (mode & MODE_RIGHT_BORDER) == MODE_RIGHT_BORDER;
			bool testBorderMax    = (mode & MODE_MAX_SIZE) == MODE_MAX_SIZE;
			bool testAssociatedOR = (mode & MODE_BINDING) == MODE_BINDING;

			// Handles are tested only on a selected table, and only while the left-border and
			// binding bits are both clear.
			if (this.IsSelected == false) return result;
			if (testBorderL) return result;
			if (testAssociatedOR) return result;


			// After those early returns, the threshold stays 7 unless MODE_MAX_SIZE is set, which
			// raises it to 15.
			int distThreasold = DIST_THREASOLD_MEDIUM;

			if (testBorderL)
				distThreasold = DIST_THREASOLD_IF_LIMIT_TO_BOUNDARY;

			if (testBorderR)
				distThreasold = DIST_THREASOLD_MEDIUM;

			if (testBorderMax)
				distThreasold = DIST_THREASOLD_MAX;


			#region Test d'une poignee de la boite

            // Handle lines sit 5 units outside the box; for example _x1 = 100 puts the west line
            // at 95.
            double xh1 = _x1 - 5;
			double xh2 = _x2 + 5;
			
			double yh1 = _y1 - 5;
			double yh2 = _y2 + 5;


			// The result may already hold a nearer hit from the base call, and _testBoundary only
			// replaces it with something closer.
			result = _testBoundary(result, mx, my, xh1, yh1, xh2, yh2, levelAct, borderLevel, distThreasold);

			#endregion

			return result;
		}



		/// <summary>
		/// Compares the mouse with the four handle lines and the four outer corners. A candidate
		/// replaces result only when it is both nearer than result.hitDist and under its limit, so
		/// the nearest match wins and an earlier test keeps an exact tie.
		/// </summary>
		private HitResult _testBoundary(HitResult result, int mx, int my, double xh1, double yh1, double xh2, double yh2, int levelAct, int borderLevel, int distThreasold)
		{
			// Bordure ou angle
			if (mx > xh1 && mx < xh2)
			{
				// North and south are tested only while mx lies strictly between the west and east
				// lines, using the vertical distance alone.
				double dist = Math.Abs(my - yh1);
				if (dist < result.hitDist && dist < distThreasold)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_NORTH;
					result.hitObject = this;
				}

				dist = Math.Abs(my - yh2);
				if (dist < result.hitDist && dist < distThreasold)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_SOUTH;
					result.hitObject = this;
				}
			}
				
			// West and east use the horizontal distance and are tested while my lies strictly
			// between the north and south lines.
			if (my > yh1 && my < yh2)
			{
				double dist = Math.Abs(mx - xh1);
				if (dist < result.hitDist && dist < distThreasold)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_WEAST;
					result.hitObject = this;
				}

				dist = Math.Abs(mx - xh2);
				if (dist < result.hitDist && dist < distThreasold)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_EAST;
					result.hitObject = this;
				}
			}

			// Angle, on test aussi un angle un peu en dehors de la boite
			if (mx < xh1 && my < yh1)
			{
				// Ok on est dans une zone en dehors de la boite, on prend l'angle le plus proche
				double dist = Math.Sqrt(Math.Pow(Math.Abs(mx - xh1), 2) + Math.Pow(Math.Abs(my - yh1), 2));

				// The four corner regions are mutually exclusive, so at most one corner is
				// measured. The distance is Euclidean: mouse (85, 190) against corner (95, 195)
				// gives sqrt(100 + 25), about 11.2, which is under 15.
				if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_NW;
					result.hitObject = this;
				}
			}
			else
			if (mx < xh1 && my > yh2)
			{
				// Ok on est dans une zone en dehors de la boite, on prend l'angle le plus proche
				double dist = Math.Sqrt(Math.Pow(Math.Abs(mx - xh1), 2) + Math.Pow(Math.Abs(my - yh2), 2));

				if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_SW;
					result.hitObject = this;
				}
			}
			else
			if (mx > xh2 && my > yh2)
			{
				// Ok on est dans une zone en dehors de la boite, on prend l'angle le plus proche
				double dist = Math.Sqrt(Math.Pow(Math.Abs(mx - xh2), 2) + Math.Pow(Math.Abs(my - yh2), 2));

				if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_SE;
					result.hitObject = this;
				}
			}
			else
			if (mx > xh2 && my < yh1)
			{
				// Ok on est dans une zone en dehors de la boite, on prend l'angle le plus proche
				double dist = Math.Sqrt(Math.Pow(Math.Abs(mx - xh2), 2) + Math.Pow(Math.Abs(my - yh1), 2));

				if (dist < result.hitDist && dist < DIST_THREASOLD_DIAG)
				{
					result.hitDist = dist;
					result.hitCode = HIT_TABLE_BOUNDARY_NE;
					result.hitObject = this;
				}
			}

			return result;
		}

		/// <summary>
		/// A mode of exactly MODE_LEFT_BORDER becomes 3 (left border plus binding) before the base
		/// sees it; any other value passes through unchanged.
		/// </summary>
		public override int UpdateSelection(ValdazaLayoutDesc start, ValdazaLayoutDesc end,int mode)
		{
			if (mode == MODE_LEFT_BORDER)
				mode = MODE_LEFT_BORDER | MODE_BINDING;

			return base.UpdateSelection(start, end, mode);
		}

		/// <summary>
		/// Clears the table's own flag first, then lets the base reset the rest.
		/// </summary>
		public override void ResetSelection()
		{
			this.IsSelected = false;
			base.ResetSelection();
		}
		#endregion

		#region Methodes(Public)

        /// <summary>
        /// Copies the table top (_y1) onto the first row and each of its cells, and leaves
        /// everything unchanged when there are no rows. The row's top is set inside the cell loop,
        /// so a row with no cells keeps its old top.
        /// </summary>
        public void UpdateNorth()
        {
            if (ChildrenCount == 0)
                return;

            // The cast throws if the first child is not a ValdazaLayoutRow, and each cell cast
            // below throws the same way.
            ValdazaLayoutRow row = (ValdazaLayoutRow)GetChild(0);

            IEnumerator it = row.GetChildrenEnumerator();

            while (it.MoveNext())
            {
                ValdazaLayoutCell cell = (ValdazaLayoutCell)it.Current;

                row._y1 = this._y1;
                cell._y1 = this._y1;
            }
        }

        /// <summary>
        /// Mirrors UpdateNorth: the last row and its cells take the table bottom (_y2), and a row
        /// with no cells keeps its old bottom.
        /// </summary>
        public void UpdateSouth()
        {
            if (ChildrenCount == 0)
                return;

            ValdazaLayoutRow row = (ValdazaLayoutRow)GetChild(ChildrenCount - 1);

            IEnumerator it = row.GetChildrenEnumerator();

            while (it.MoveNext())
            {
                ValdazaLayoutCell cell = (ValdazaLayoutCell)it.Current;

                row._y2 = this._y2;
                cell._y2 = this._y2;
            }
        }

        /// <summary>
        /// Sets _x1 on every row and on that row's first cell to the table's left edge; rows with
        /// no cells are skipped.
        /// </summary>
        public void UpdateWeast()
        {
            IEnumerator it = GetChildrenEnumerator();

            while (it.MoveNext())
            {
                ValdazaLayoutRow row = (ValdazaLayoutRow)it.Current;

                if (row.ChildrenCount != 0)
                {
                    ValdazaLayoutCell cell = (ValdazaLayoutCell)row.GetChild(0);

                    row._x1 = this._x1;
                    cell._x1 = this._x1;
                }
            }
        }

        /// <summary>
        /// Mirrors UpdateWeast, using each row's last cell and the right edge _x2.
        /// </summary>
        public void UpdateEast()
        {
            IEnumerator it = GetChildrenEnumerator();

            while (it.MoveNext())
            {
                ValdazaLayoutRow row = (ValdazaLayoutRow)it.Current;

                if (row.ChildrenCount != 0)
                {
                    ValdazaLayoutCell cell = (ValdazaLayoutCell)row.GetChild(row.ChildrenCount - 1);

                    row._x2 = this._x2;
                    cell._x2 = this._x2;
                }
            }
        }

        /// <summary>
        /// Gives each child a consecutive row index starting at rowIndex, with the same colIndex.
        /// For example, Renumber(0, 0) on three rows passes (0, 0), (1, 0) and (2, 0).
        /// </summary>
        public override void Renumber(int rowIndex, int colIndex)
        {
            IEnumerator it = GetChildrenEnumerator();

            while (it.MoveNext())
            {
                ValdazaLayoutDesc child = (ValdazaLayoutDesc)it.Current;

                child.Renumber(rowIndex, colIndex);

                rowIndex++;
            }
        }

		#endregion

		#region Properties

		#region IsElementEditable[readonly, overrided]

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable
		{
			get
			{
				return true;
			}
		}

		#endregion

		#endregion

		#region Property[Category(TableSize)]
		/// <summary>
		/// Table attributes are kept as raw strings and are not parsed or checked here; each Get*
		/// method returns its property unchanged.
		/// </summary>
		[Category("TableSize")]
		public string Width 
		{ 
			get;
			set;
		}

		public string GetWidth()
		{
			return this.Width;
		}
		[Category("TableSize")]
		public string Height
		{
			get;
			set;
		}

		public string GetHeight()
		{
			return this.Height;
		}
		[Category("TableLook")]
		public string Border
		{
			get;
			set;
		}

		public string GetBorder()
		{
			return this.Border;
		}
		[Category("TableSize")]
		public string CellPadding
		{
			get;
			set;
		}

		public string GetCellPadding()
		{
			return this.CellPadding;
		}
		[Category("TableSize")]
		public string CellSpacing
		{
			get;
			set;
		}

		public string GetCellSpacing()
		{
			return this.CellSpacing;
		}
		/// <summary>
		/// Nullable so that alignment can stay unset, paired with UbiNullEnumConverter for the
		/// property grid.
		/// </summary>
		[Category("Format")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaAlignEnum? Align
		{
			get;
			set;
		}
		
		public ValdazaAlignEnum? GetAlign()
		{
			return this.Align;
		}
		[Category("Format")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaVAlignEnum? VAlign
		{
			get;
			set;
		}

		public ValdazaVAlignEnum? GetVAlign()
		{
			return this.VAlign;
		}
		#endregion

		#region Methodes(Overrides/Public)



        /// <summary>
        /// Adds nothing of its own; compilation is left to the base class.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

            
        }

        #region PropagateOperationToExpression(operation, parameter)

        /// <summary>
        /// Passes the operation to the base unchanged and returns its answer.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return base.PropagateOperationToExpression(operation, parameter);
		}

        #endregion
        #endregion
    }
}
