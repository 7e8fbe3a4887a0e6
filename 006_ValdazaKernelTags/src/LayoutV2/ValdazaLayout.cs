/*
 * Defines a layout resource tag. Its compile step evaluates the string-valued layoutType,
 * forceBorder and borderLevel attributes, builds a Baselayout from the type, copies the border
 * settings onto it, runs the base resource compile and then freezes the layout's structure. The
 * nested Factory registers the tag, declares the four serializable properties behind the string
 * attributes and creates instances for a parent. BaseLayout is assigned only by CompileI, so it is
 * null on any object that has not yet compiled.
 */
using System;
using System.ComponentModel;
using Sage.Shared.Core;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;

namespace Valdaza.Kernel.Tags.LayoutV2 {
	/// <summary>
	/// Object definition for LayoutClass
	/// </summary>
	public sealed class ValdazaLayout : ValdazaResource {
        /// <summary>
        /// Each successful compile replaces this with a fresh instance, and that instance is frozen
        /// before CompileI returns.
        /// </summary>
        public Baselayout BaseLayout { get; private set; }

        /// <summary>
        /// Throws UbiException with ERR_MISSING_LAYOUT_TYPE both when the attribute was never set
        /// and when its evaluated value is null, so a missing type fails before any Baselayout is
        /// built.
        /// </summary>
        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            if (LayoutType == null) {
                throw new UbiException(EngineLocalizedStringsBase.ERR_MISSING_LAYOUT_TYPE);
            }

            // LayoutType holds the raw attribute text and GetStringValue evaluates it; the second
            // check catches a null result even when the raw attribute is present.
            var layoutType = GetStringValue(LayoutType, null);

            if (layoutType == null) {
                throw new UbiException(EngineLocalizedStringsBase.ERR_MISSING_LAYOUT_TYPE);
            }

            this.BaseLayout = new Baselayout(layoutType);

            if (this.BaseLayout == null) {
                throw new UbiException(EngineLocalizedStringsBase.ERR_LAYOUT_LOAD_FAIL);
            }

            // Both border attributes are stored as strings on the tag and are converted here,
            // before the base compile runs; ForceBorder passes false as the last argument to
            // GetBooleanValue.
            this.BaseLayout.ForceBorder = GetBooleanValue(ForceBorder, null, false);
            this.BaseLayout.BorderLevel = GetIntValue(BorderLevel, null);

            // The base compile runs after BaseLayout is configured and before FreezeStructure, so
            // whatever it does to BaseLayout happens while the structure is not yet frozen.
            base.CompileI(compileContext, ignoreChild);

            this.BaseLayout.FreezeStructure();
        }

        /// <summary>
        /// Cache invalidation for this resource is handled through the base class's child
        /// invalidation.
        /// </summary>
        public override void InvalidateCache()
        {
            base.InvalidateChild();
        }
		/// <summary element class="resource"> used as resource type for this class </summary>
		public override String ResourceType {
			get {
				return ValdazaResourceStrings.LAYOUT_RESOURCE ;
			}
		}
		/// <summary element class="resource"> used as resource type for this class </summary>
		public override String SubResourceType {
			// Returns the same LAYOUT_RESOURCE value as ResourceType, so a layout's type and
			// sub-type never differ.
			get {
				return ValdazaResourceStrings.LAYOUT_RESOURCE ;
			}
		}

		/// <summary>
		/// Reports the resource as editable while hiding this flag from property grids and marking
		/// it read-only there.
		/// </summary>
		[ReadOnly(true), Browsable(false)]
		public override Boolean IsResourceEditable {
			get {
				return true ;
			}
		}

		/// <summary>
		/// Layouts always answer true here and in IsProductionOverloadable; neither answer depends
		/// on any attribute.
		/// </summary>
		public override bool IsThemeObject()
		{
			return true ;
		}
		public override bool IsProductionOverloadable()
		{
			return true ;
		}

		#region Constructors
		/// <summary element class="constructor"> Default Constructor </summary>
		public ValdazaLayout(object parent) : base (FACTORY, parent) {
		}


		#endregion Constructors

        #region AttributeAccesors

        /// <summary>
        /// These accessors hold the raw, unevaluated attribute text; CompileI evaluates them, and
        /// each Get method returns the stored string unchanged.
        /// </summary>
        [ReadOnly(true)]
        [Category("Layout")]
        public String LayoutType { get; set; }
        public String GetLayoutType()
        {
            return this.LayoutType;
        }

        [ReadOnly(true)]
        [Category("Layout")]
        public String ForceBorder { get; set; }
        public String GetForceBorder()
        {
            return this.ForceBorder;
        }

        [ReadOnly(true)]
        [Category("Layout")]
        public String BorderLevel { get; set; }
        public String GetBorderLevel()
        {
            return this.BorderLevel;
        }

        /// <summary>
        /// Hidden from property grids under the DesignTime category; CompileI never reads it.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("DesignTime")]
        public String DesignDefaultGroup { get; set; }
        public String GetDesignDefaultGroup()
        {
            return this.DesignDefaultGroup;
        }

        #endregion AttributeAccesors

        #region Factory

        /// <summary>
        /// Registers the layout tag under the valdaza-layout prefix. The block element shares this
        /// prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaLayout", "layout", "valdaza-layout", typeof(ValdazaLayout));

		/// <summary element class="factory"> Serializable object factory for this class </summary>
		[GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
		public class Factory : ValdazaResource.Factory {

            /// <summary>
            /// One descriptor per string attribute; the constructor creates each one with this
            /// factory as its owner and the plain string domain.
            /// </summary>
            public readonly UbiValdazaProperty LayoutTypeProperty;
            public readonly UbiValdazaProperty ForceBorderProperty;
            public readonly UbiValdazaProperty BorderLevelProperty;
			public readonly UbiValdazaProperty DesignDefaultGroupProperty;

			public Factory (String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base (name, valdazaTagName, valdazaTagPrefix, tp) {
                // layoutType is paired with the shorter name type, while the other three
                // properties use the same name for both arguments.
                LayoutTypeProperty = new UbiValdazaProperty(this, "layoutType", "type", UbiString.DefaultDomain);
                ForceBorderProperty = new UbiValdazaProperty(this, "forceBorder", "forceBorder", UbiString.DefaultDomain);
                BorderLevelProperty = new UbiValdazaProperty(this, "borderLevel", "borderLevel", UbiString.DefaultDomain);
				DesignDefaultGroupProperty = new UbiValdazaProperty(this,"designDefaultGroup", "designDefaultGroup", UbiString.DefaultDomain);
			}

			/// <summary element class="factory"> Generic creator for this class </summary>
			public override UbiSerializableObject CreateObject (object parent) {
                // The ValdazaLayout constructor binds each new object to the static FACTORY, not
                // to this factory instance, so objects created by any other Factory instance are
                // still tied to FACTORY.
                return new ValdazaLayout(parent);
			}




			/// <summary>
			/// Editing through the factory is reported as off, and the type is reported as not
			/// abstract.
			/// </summary>
			public override bool IsEditEnabled {
				get {
					return false;
				}
			}
			public override bool IsAbstract {
				get {
					return false;
				}
			}

		}
		#endregion Factory

        #region Expressions
        /// <summary>
        /// Both expression overrides only forward to the base class, so layouts keep the base
        /// compile and operation behavior.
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
