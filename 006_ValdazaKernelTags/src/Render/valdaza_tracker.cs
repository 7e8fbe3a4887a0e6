using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Sage.Shared.Core;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;



namespace Valdaza.Kernel.Tags.Render
{
	/// <summary>
    /// valdaza_tracker element implementation.
	/// </summary>
	public sealed class valdaza_tracker : ValdazaRenderElement
	{
		
				/// <summary>
				/// Holds the trackerId value as parsed from the template text; CompileExpression
				/// later replaces it with its compiled form, so the type held here changes over the
				/// element's life.
				/// </summary>
				private object _trackerId;
		/// <summary>
		/// Factory management class.
		/// </summary>
		#region public class Factory : ValdazaRenderElement.Factory
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderElement.Factory
		{
			#region Properties
	        /// <summary>
	        /// Describes the trackerId attribute to the framework; it is created with
	        /// valdazaEditExpressionMode, like the tree-view properties that are compiled.
	        /// </summary>
	        public readonly UbiValdazaProperty TrackerIdProperty;
			#endregion Properties
			/// <summary>
			/// Factory constructor.
			/// </summary>
			/// <param name="name"></param>
			/// <param name="valdazaTagName"></param>
			/// <param name="valdazaTagPrefix"></param>
			/// <param name="tp"></param>
			#region public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Create generic VALDAZA properties.
				TrackerIdProperty = new UbiValdazaProperty(this, "trackerId", "trackerId", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
			}
			#endregion public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
	
			////////////////////////////////////////////////////////////////////////
			// UbiClass overrides.
			////////////////////////////////////////////////////////////////////////
			#region Class Overrides
			public override bool IsEditEnabled { get { return (true); } }
			public override bool IsAbstract { get { return (false); } }
			/// <summary>
			/// Called by the framework to build a new tracker under the given parent; every
			/// instance is bound to the shared FACTORY.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent)
			{
				return (new valdaza_tracker(parent));
			}
			#endregion
		}
		#endregion public class Factory : ValdazaRenderElement.Factory
	
		/// <summary>
		/// Factory instance.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_tracker", "tracker", "valdaza-render", typeof(valdaza_tracker));
	
		/// <summary>
		/// Secured valdaza_tracker element constructor.
		/// </summary>
		/// <param name="parent">Element parent object.</param>
		#region public valdaza_tracker(object parent)
		public valdaza_tracker(object parent)
		:base (FACTORY, parent)
		{
		}
		#endregion public valdaza_tracker(object parent)
		
		#region BaseParameter Category Parameters
		/// <summary>
		///  trackerId parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("BaseParameter")]
		public string TrackerId
		{
			// Returns the stored value in text form, whether it is still parsed or already
			// compiled, so editing round-trips the attribute.
			get { return (Format(_trackerId)); }
			set { _trackerId = ValdazaElement.Parse(value); }
		}
		/// <summary>
		/// Evaluates trackerId against the given evaluation context; use this when rendering rather
		/// than the TrackerId text property.
		/// </summary>
		public string GetTrackerId(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_trackerId, evalCtx));
		}
		#endregion BaseParameter Category Parameters
		/// <summary>
		/// The base expressions are compiled first and trackerId after it; the label
		/// "valdaza_tracker@trackerId" names the attribute when compiling.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			// Compile default expressions.
			base.CompileExpression(compileContext);
			// Compile 'trackerId' parameter.
			_trackerId = ValdazaElement.Compile("valdaza_tracker@trackerId", _trackerId, compileContext);
		}
		
		////////////////////////////////////////////////////////////////////////
		// UbiExpression Override
		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Apply method.
		/// </summary>
		/// <param name="operation"></param>
		/// <param name="parameter"></param>
		/// <returns></returns>
		#region public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// Short-circuits: if the base call returns false, the operation is never applied to
			// the trackerId expression and false is returned.
			return (true
			&& base.PropagateOperationToExpression(operation, parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_trackerId), parameter));
		}
		#endregion public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
	}
}
