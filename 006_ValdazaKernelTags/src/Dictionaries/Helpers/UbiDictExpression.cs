using System;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Operation;

namespace Valdaza.Kernel.Tags.Dictionaries.Helpers
{
	/// <summary>
	/// UbiDictExpression. 
	/// </summary>
	public sealed class UbiDictExpression : UbiValdazaExpression
	{
		#region State
		private readonly UbiValdazaResourceExpression _target;
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for class UbiDictExpression. 
		/// </summary>
		public UbiDictExpression(UbiValdazaResourceExpression target, string id)
		{
			_target = target;
			Id = id;
		}
		#endregion

		#region methods
		public override string Format(bool exact)
		{
			// Example: a target formatted as "texts" with Id "title" gives "texts.title".
			return _target.Format(exact) + '.' + Id;
		}

		protected internal override object GetValue(SbfContext context, object thisObj)
		{
			ProgEvalContext evalCx = (ProgEvalContext) context.ExpressionContext;
			ValdazaDictionary dict = GetDictionary(evalCx, thisObj);

			// compile the dictionary so we can be sure we can read the entry
			dict.Compile(evalCx.CompileContext, false);

			object val = dict.GetEntry(Id);

			// found value, return
			if (val != null) 
				return val;
	
			//if not found, it means we are looking for a non-existing entry for that reference language, search for a master dictionary
			if ((dict = _getMasterDictionary(dict)) == null) 
				return null;
			
			dict.Compile(evalCx.CompileContext, false);

			return dict.GetEntry(Id);
		}


		//search for the _global dictionary of the same language further in chain
		private static ValdazaDictionary _getMasterDictionary(ValdazaDictionary dict) 
		{
			// A dictionary without a language has no fallback.
			string refLanguage = dict.Language;
			if (refLanguage == null)
				return null;

			// The search starts after the given node, never on it, and returns the first _global
			// dictionary with the same language.
			while ((dict = (ValdazaDictionary) dict.NextNode) != null)
			{
				if (dict.SiteName != null && dict.SiteName.Equals("_global") && dict.Language != null && dict.Language.Equals(refLanguage))
					return dict;
			}
	
			return null;
		}
		#endregion

		#region properties
		public string Id { get; }

		public ValdazaDictionary GetDictionary(UbiEvaluationContext evalCx, object thisObj)
		{
			SbfContext sbf;
			object result;
			using (sbf = SbfContext.FromExpressionContext(evalCx))
			{
				result = _target.GetValue(sbf, thisObj);
			}
			// Null if the target does not evaluate to a dictionary, which makes GetValue fail on
			// the Compile call.
			return result as ValdazaDictionary;
		}

		public override UbiDomain Domain
		{
			get
			{
				return UbiString.DefaultDomain;
			}
		}


		// declenché par UbiOperation.DoApply
		public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
		{
			return true 
				&& base.PropagateOperation(operation, parameter)
				&& operation.ApplyTo(_target, parameter);
		}
		#endregion
	}
}
