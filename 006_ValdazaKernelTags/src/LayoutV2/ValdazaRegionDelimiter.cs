/*
 * Defines the region delimiter element for the "regionDelimiter" tag, whose factory declares ten
 * string attributes. During compilation it reads the start and end tag references, types and
 * counts plus the zone name, and requires the zone name and both types. It maps each type text to
 * a number and registers a start and an end delimiter on the parent ValdazaLayout's BaseLayout,
 * linking the end back to the start. The three DesignTime properties are read-only, hidden from
 * the grid and not read during compilation.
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
using Valdaza.Kernel.Tags;
using Valdaza.Kernel.Tags.LayoutV2;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;


namespace Valdaza.Kernel.Tags.LayoutV2
{
    public sealed class ValdazaRegionDelimiter : ValdazaElement
    {
		#region Factory [Public Static]
		
		/// <summary>
		/// The shared factory for the "regionDelimiter" tag under the "valdaza-layout" prefix.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaRegionDelimiter", "regionDelimiter", "valdaza-layout", typeof(ValdazaRegionDelimiter));

        /// <summary>
        /// Ten attribute descriptors, all free strings; unlike the table factory, both names of
        /// each pair are identical.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.LayoutV2.ValdazaLayoutStringsBase")]
        public class Factory : ValdazaElement.Factory
        {
			#region Members[Public ReadOnly]

			public readonly UbiValdazaProperty StartTagRefProperty;
			public readonly UbiValdazaProperty StartTagTypeProperty;
			public readonly UbiValdazaProperty StartTagCountProperty;
			public readonly UbiValdazaProperty EndTagRefProperty;
			public readonly UbiValdazaProperty EndTagTypeProperty;
			public readonly UbiValdazaProperty EndTagCountProperty;
			public readonly UbiValdazaProperty ZoneNameProperty;
			public readonly UbiValdazaProperty ValdazaEditGroupProperty;
			public readonly UbiValdazaProperty ValdazaEditImageProperty;
			public readonly UbiValdazaProperty ValdazaEditParentElementProperty;

			#endregion

			#region Constructor[Public]

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tHandler) : base(name, valdazaTagName, valdazaTagPrefix, tHandler)
            {
				StartTagRefProperty             = new UbiValdazaProperty(this, "startTagRef", "startTagRef", UbiString.DefaultDomain);
				StartTagTypeProperty            = new UbiValdazaProperty(this, "startTagType", "startTagType", UbiString.DefaultDomain);
				StartTagCountProperty           = new UbiValdazaProperty(this, "startTagCount", "startTagCount", UbiString.DefaultDomain);
				EndTagRefProperty               = new UbiValdazaProperty(this, "endTagRef", "endTagRef", UbiString.DefaultDomain);
				EndTagTypeProperty              = new UbiValdazaProperty(this, "endTagType", "endTagType", UbiString.DefaultDomain);
				EndTagCountProperty             = new UbiValdazaProperty(this, "endTagCount", "endTagCount", UbiString.DefaultDomain);
				ZoneNameProperty                = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
				ValdazaEditGroupProperty            = new UbiValdazaProperty(this, "valdazaEditGroup", "valdazaEditGroup", UbiString.DefaultDomain);
				ValdazaEditImageProperty            = new UbiValdazaProperty(this, "valdazaEditImage", "valdazaEditImage", UbiString.DefaultDomain);
				ValdazaEditParentElementProperty    = new UbiValdazaProperty(this, "valdazaEditParentElement", "valdazaEditParentElement", UbiString.DefaultDomain);
			}

			#endregion

			#region Methods[Overrided Public]  
            /// <summary>
            /// Builds a delimiter under the given parent; the delimiter's constructor ties it to
            /// the shared FACTORY.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaRegionDelimiter(parent);
            }

			#region Properties [Override Public]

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

			#endregion
			#endregion
		}
		#endregion

		/// <summary>
		/// Base compilation runs first, then the attributes become a pair of delimiters on the
		/// parent layout. Every missing-attribute error is thrown before any delimiter is added.
		/// </summary>
		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            base.CompileI(compileContext, ignoreChild);

			// The parent must be an ValdazaLayout; any other parent makes this cast throw.
			Baselayout baselayout = ((ValdazaLayout)this.Parent).BaseLayout;

			// References and counts may stay null; the checks below treat a null zone name or tag
			// type as a missing attribute.
			string startTagRef	  = GetStringValue(this.StartTagRef, null);
			string startTagType	  = GetStringValue(this.StartTagType, null);
			string startTagCount  = GetStringValue(this.StartTagCount, null);
			string endTagRef	  = GetStringValue(this.EndTagRef, null);
			string endTagType	  = GetStringValue(this.EndTagType, null);
			string endTagCount	  = GetStringValue(this.EndTagCount, null);
			string zoneName       = GetStringValue(this.ZoneName, null);

			if (zoneName == null)
				throw new UbiException(EngineLocalizedStrings.ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_ZONE_NAME, this.BaseType));

			if (startTagType == null)
				throw new UbiException(EngineLocalizedStrings.ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_START_TAG_TYPE, this.BaseType));

			if (endTagType == null)
				throw new UbiException(EngineLocalizedStrings.ERR_MISSING_ATTRIBUTE_ON(LayoutStrings.ATTR_END_TAG_TYPE, this.BaseType));

			// Type codes: ID and NAME both give 0, TYPE gives 1 and ALL gives 2. A value matching
			// none of them keeps the default 0.
			int sTagType = 0;
			int eTagType = 0;

			// id type, default value
			if (startTagType.Equals(LayoutStrings.TARGET_TYPE_ID)) 
				sTagType = 0;

			// name type
			else if (startTagType.Equals(LayoutStrings.TARGET_TYPE_NAME))
				sTagType = 0;

			// type name
			else if (startTagType.Equals(LayoutStrings.TARGET_TYPE_TYPE))
				sTagType = 1;
				
			// All
			else if (startTagType.Equals(LayoutStrings.TARGET_TYPE_ALL)) 
				sTagType = 2;
		
			// Same mapping for the end tag; for example an end type equal to TARGET_TYPE_TYPE
			// gives eTagType 1.
			if (endTagType.Equals(LayoutStrings.TARGET_TYPE_ID)) 
				eTagType = 0;

			else if	(endTagType.Equals(LayoutStrings.TARGET_TYPE_NAME))
				eTagType = 0;

			else if	(endTagType.Equals(LayoutStrings.TARGET_TYPE_TYPE))
				eTagType = 1;	

			else if	(endTagType.Equals(LayoutStrings.TARGET_TYPE_ALL))
				eTagType = 2;

			// Counts default to 1 when the attribute is absent; otherwise the text is passed to
			// UbiInteger.Parse.
			int sCount = 1;
			int eCount = 1;


			if (startTagCount != null) 
			{
				sCount = UbiInteger.Parse(startTagCount);
			}

			if (endTagCount != null)
			{
				eCount = UbiInteger.Parse(endTagCount);
			}

			// The start is added before the end, both under the same zone name. Setting dEnd.Assoc
			// then pairs the end delimiter with its start.
			DelimiterDescriptor dBegin = baselayout.AddDelimiter(Baselayout.DELIMITER_REGION_START,sTagType, startTagRef, sCount, zoneName);
			DelimiterDescriptor dEnd   = baselayout.AddDelimiter(Baselayout.DELIMITER_REGION_END,eTagType, endTagRef, eCount, zoneName);
			dEnd.Assoc = dBegin;
        }

		#region ResourceType

		/// <summary>
		/// Reports the layout resource type for this element.
		/// </summary>
		public override string ResourceType
		{
			get
			{
				return ValdazaResourceStrings.LAYOUT_RESOURCE;
			}
		}

		#endregion

		/// <summary>
		/// Every instance is bound to the static FACTORY.
		/// </summary>
		public ValdazaRegionDelimiter(object parent) : base(ValdazaRegionDelimiter.FACTORY, parent)
		{

		}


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

		#region Property[Category(Layout)]
		/// <summary>
		/// Layout attributes are read-only in the property grid and hold raw text; CompileI is what
		/// interprets them.
		/// </summary>
		[ReadOnly(true)]
		[Category("Layout")]
		public string StartTagRef 
		{ 
			get;
			set;
		}

		public string GetStartTagRef()
		{
			return this.StartTagRef;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string StartTagType 
		{ 
			get;
			set;
		}

		public string GetStartTagType()
		{
			return this.StartTagType;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string StartTagCount 
		{ 
			get;
			set;
		}

		public string GetStartTagCount()
		{
			return this.StartTagCount;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string EndTagRef 
		{ 
			get;
			set;
		}

		public string GetEndTagRef()
		{
			return this.EndTagRef;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string EndTagType 
		{ 
			get;
			set;
		}

		public string GetEndTagType()
		{
			return this.EndTagType;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string EndTagCount 
		{ 
			get;
			set;
		}

		public string GetEndTagCount()
		{
			return this.EndTagCount;
		}
		[ReadOnly(true)]
		[Category("Layout")]
		public string ZoneName 
		{ 
			get;
			set;
		}

		public string GetZoneName()
		{
			return this.ZoneName;
		}
		/// <summary>
		/// The DesignTime attributes are hidden from the grid and are not read by CompileI.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("DesignTime")]
		public string ValdazaEditGroup 
		{ 
			get;
			set;
		}

		public string GetValdazaEditGroup()
		{
			return this.ValdazaEditGroup;
		}
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("DesignTime")]
		public string ValdazaEditImage 
		{ 
			get;
			set;
		}

		public string GetValdazaEditImage()
		{
			return this.ValdazaEditImage;
		}
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("DesignTime")]
		public string ValdazaEditParentElement 
		{ 
			get;
			set;
		}

		public string GetValdazaEditParentElement()
		{
			return this.ValdazaEditParentElement;
		}
		#endregion

		#region Methodes(Overrides/Public)
        /// <summary>
        /// Adds nothing of its own; compilation of expressions is left to the base class.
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
