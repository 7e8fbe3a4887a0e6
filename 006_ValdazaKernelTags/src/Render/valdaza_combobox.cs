using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Schema;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
	/// <summary>
	/// This is a combo box.
	/// </summary>
	public sealed class valdaza_combobox : valdaza_formelement_chained
	{

		/// <summary>
		/// Default factory for a valdaza_combobox.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_combobox", "combobox", "valdaza-render", typeof(valdaza_combobox));

		/// <summary>
		/// Factory for a valdaza_combobox.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : valdaza_formelement_chained.Factory
		{
			/// <summary>
			/// Property definition 'Selected'.
			/// </summary>
			public readonly UbiValdazaProperty SelectedProperty;
			/// <summary>
			/// Property definition 'FirstIndex'.
			/// </summary>
			public readonly UbiValdazaProperty FirstIndexProperty;
			/// <summary>
			/// Property definition 'LastIndex'.
			/// </summary>
			public readonly UbiValdazaProperty LastIndexProperty;
			/// <summary>
			/// Property definition 'RowBeginAction'.
			/// </summary>
			public readonly UbiValdazaProperty RowBeginActionProperty;
			/// <summary>
			/// Property definition 'RowEndAction'.
			/// </summary>
			public readonly UbiValdazaProperty RowEndActionProperty;
			/// <summary>
			/// Property definition 'DefaultValue'.
			/// </summary>
			public readonly UbiValdazaProperty DefaultValueProperty;
			/// <summary>
			/// Property definition 'VerifCase'.
			/// </summary>
			public readonly UbiValdazaProperty VerifCaseProperty;

			/// <summary>
			/// Create.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
			{

				// The property name and the XML attribute name are the same string; BindToWrite
				// lets the attribute hold a binding that the control writes back into, not only a
				// value to read.
				SelectedProperty = new UbiValdazaProperty(this, "selected", "selected", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BindToWrite);

				FirstIndexProperty = new UbiValdazaProperty(this, "firstIndex", "firstIndex", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BindToWrite);

				LastIndexProperty = new UbiValdazaProperty(this, "lastIndex", "lastIndex", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BindToWrite);

				// Row actions are declared as Expression, so they are scripts to run, not
				// bindings; their fields are cast to UbiExpression in the setters.
				RowBeginActionProperty = new UbiValdazaProperty(this, "rowBeginAction", "rowBeginAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);

				RowEndActionProperty = new UbiValdazaProperty(this, "rowEndAction", "rowEndAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);

				DefaultValueProperty = new UbiValdazaProperty(this, "defaultValue", "defaultValue", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BindToWrite);

				// VerifCase takes the boolean domain and no expression mode, which matches the
				// plain object property below that is never parsed or compiled.
				VerifCaseProperty = new UbiValdazaProperty(this, "verifCase", "verifCase", UbiBoolean.DefaultDomain);

			}

			/// <inheritdoc/>
			public override UbiSerializableObject CreateObject(object parent)
			{
				return new valdaza_combobox(parent);
			}


			/// <inheritdoc/>
			public override bool IsEditEnabled
			{
				get
				{
					return true;
				}
			}


			/// <inheritdoc/>
			public override bool IsAbstract
			{
				get
				{
					return false;
				}
			}

		}



		/// <summary>
		/// Create.
		/// </summary>
		/// <param name="parent">The parent of this item.</param>
		public valdaza_combobox(object parent) : base(FACTORY, parent)
		{
		}

 
		private object _selected = null;

		/// <summary>
		/// Property 'Selected'.
		/// </summary>
		[Category("BaseParameter")]
		public string Selected
		{
			get
			{
				// Format turns the parsed value or expression back into its source text, so
				// reading and then writing the property reparses the same content.
				return base.Format(_selected);
			}
			set

			{
				// Parse may return a literal or an expression object; the field keeps either,
				// which is why it is typed object.
				_selected = ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté Selected.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetSelected(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_selected, evalCtx);
		}

 
		private object _firstIndex = null;

		/// <summary>
		/// Property 'FirstIndex'.
		/// </summary>
		[Category("BaseParameter")]
		public string FirstIndex
		{
			get
			{
				return base.Format(_firstIndex);
			}
			set

			{
				_firstIndex = ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté FirstIndex.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetFirstIndex(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_firstIndex, evalCtx);
		}

 
		private object _lastIndex = null;

		/// <summary>
		/// Property 'LastIndex'.
		/// </summary>
		[Category("BaseParameter")]
		public string LastIndex
		{
			get
			{
				return base.Format(_lastIndex);
			}
			set

			{
				_lastIndex = ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté LastIndex.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetLastIndex(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_lastIndex, evalCtx);
		}

 
		private UbiExpression _rowBeginAction = null;

		/// <summary>
		/// Property 'RowBeginAction'.
		/// </summary>
		[Category("Scripting")]
		public string RowBeginAction
		{
			get
			{
				return base.Format(_rowBeginAction);
			}
			set

			{
				// The cast fails if Parse returns something that is not a UbiExpression, so a row
				// action must parse as an expression.
				_rowBeginAction = (UbiExpression) ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté RowBeginAction.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetRowBeginAction(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_rowBeginAction, evalCtx);
		}

 
		private UbiExpression _rowEndAction = null;

		/// <summary>
		/// Property 'RowEndAction'.
		/// </summary>
		[Category("Scripting")]
		public string RowEndAction
		{
			get
			{
				return base.Format(_rowEndAction);
			}
			set

			{
				_rowEndAction = (UbiExpression) ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté RowEndAction.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetRowEndAction(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_rowEndAction, evalCtx);
		}

 
		private object _defaultValue = null;

		/// <summary>
		/// Property 'DefaultValue'.
		/// </summary>
		[Category("BaseParameter")]
		public string DefaultValue
		{
			get
			{
				return base.Format(_defaultValue);
			}
			set

			{
				_defaultValue = ValdazaElement.Parse(value);
			}
		}

		/// <summary>
		/// Retour la valeur de la proprieté DefaultValue.
		/// </summary>
		/// <param name="evalCtx"></param>
		public string GetDefaultValue(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_defaultValue, evalCtx);
		}

		/// <summary>
		/// Property 'VerifCase'.
		/// </summary>
		[Category("BaseParameter")]
		public object VerifCase
		{
			get;
			set;
		}

		/// <summary>
		/// Retour la valeur de la proprieté VerifCase.
		/// </summary>
		public bool GetVerifCase()
		{
			// An unset VerifCase means no case check; only a non-null value is unboxed.
			if (VerifCase == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(VerifCase);
		}


		/// <inheritdoc/>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// Value bindings are compiled during this element's own compile step, with names of
			// the form "tag@attribute" to label each expression.
			_selected = ValdazaElement.Compile("valdaza_combobox@selected", _selected, compileContext);
			_firstIndex = ValdazaElement.Compile("valdaza_combobox@firstIndex", _firstIndex, compileContext);
			_lastIndex = ValdazaElement.Compile("valdaza_combobox@lastIndex", _lastIndex, compileContext);
			_defaultValue = ValdazaElement.Compile("valdaza_combobox@defaultValue", _defaultValue, compileContext);

		}


		/// <inheritdoc/>
		public override void CompileExpressionAfterThis(ProgCompileContext compileContext)
		{
			// The base pass runs first so that whatever it sets up after this element is in place
			// before the row scripts compile.
			base.CompileExpressionAfterThis(compileContext);
			// Row scripts are compiled after the element itself rather than with the value
			// bindings.
			_rowBeginAction = (UbiExpression) ValdazaElement.Compile("valdaza_combobox@rowBeginAction", _rowBeginAction, compileContext);
			_rowEndAction = (UbiExpression) ValdazaElement.Compile("valdaza_combobox@rowEndAction", _rowEndAction, compileContext);
		}


		/// <inheritdoc/>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The && chain stops at the first false, so a refused operation skips the remaining
			// expressions; every expression field is visited here, including the row scripts
			// compiled later.
			return true &&
				base.PropagateOperationToExpression(operation, parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_selected), parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_firstIndex), parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_lastIndex), parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_rowBeginAction), parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_rowEndAction), parameter) &&
				operation.ApplyTo(ValdazaElement.GetExpression(_defaultValue), parameter);
		}


		/// <summary>
		/// Return true if a first index is set on the element.
		/// </summary>
		public bool IsIntBound
		{
			get
			{
				// Index bounds are taken as set whenever firstIndex has an initial value;
				// lastIndex is not checked.
				return ValdazaElement.GetInitialValue(_firstIndex) != null;
			}
		}


		/// <inheritdoc/>
		public override string SubResourceType
		{
			get
			{
				// The combo box reports the list resource type for its sub-resources.
				return ValdazaResourceStrings.LIST_RESOURCE;
			}
		}

	}
}
