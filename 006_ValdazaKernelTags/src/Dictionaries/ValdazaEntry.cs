/*
 * Describes one dictionary entry: an identifier inherited from ValdazaElement plus a value that
 * may mix literal text and expressions. Value parses the text it is given and formats the stored
 * form back to text. CompileExpression then swaps the stored form for its compiled version, and
 * GetValue evaluates it to a string. ValdazaDictionary reads GetValue with no context while
 * compiling and recreates entries through Value in UpdateElement; EntryType and Choice hold
 * design-time data only.
 */
using System;
using System.ComponentModel;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Tags.Dictionaries
{
	/// <summary>
	/// ValdazaEntry. 
	/// </summary>
	public sealed class ValdazaEntry : ValdazaElement
	{
		/// <summary>
		/// Allocator and identifier of the Design Kernel Element
		/// </summary>
		public static ValdazaEntry.Factory FACTORY = 
			new ValdazaEntry.Factory("ValdazaEntry", "entry", "valdaza-dictionary", typeof(ValdazaEntry)	);

		/// <summary>
		/// A factory that instantiates class ValdazaEntry
		/// </summary>
		public class Factory : ValdazaElement.Factory
		{

			public readonly UbiValdazaProperty ValueProperty; 
			public readonly UbiValdazaProperty EntryTypeProperty; 
			public readonly UbiValdazaProperty ChoiceProperty; 

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : 
			base(name, valdazaTagName, valdazaTagPrefix, tp) 
			{ 
				// The value is declared in MIXED expression mode; the type and choice properties
				// map their public names onto their own markup names.
				ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MIXED); 
				EntryTypeProperty = new UbiValdazaProperty(this, "entryType", "type", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaEntryTypeEnum), true)); 		
				ChoiceProperty = new UbiValdazaProperty(this, "choice", "choice", UbiString.DefaultDomain); 		
			} 
			#region Methods

			public override UbiSerializableObject CreateObject(object parent) 
			{
				return new ValdazaEntry(parent);
			}
			#endregion

			#region Properties

			public override bool IsEditEnabled 
			{
				get 
				{
					return 	false;			
				}
			}

			public override  bool IsAbstract 
			{
				get 
				{
					return 	false;			
				}
			}
			#endregion
		}

		#region Class dependent interface

		#region Access _isEditable status

		/// <summary>
		/// Reported as editable, while the attributes hide it from the property grid.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable 
		{
			get 
			{
				return true;			
			}
		}


		public override  string ResourceType 
		{
			get 
			{
				return 
				ValdazaResourceStrings.DICTIONARY_RESOURCE;
			}
		}
		#endregion

		#region State

		/// <summary>
		/// Holds the parsed value until CompileExpression replaces it with the compiled one; null
		/// until Value is set.
		/// </summary>
		private object _value = null;
		#endregion
		#region Constructors

		/// <summary>
		/// Constructor for class ValdazaEntry. 
		/// </summary>
		public ValdazaEntry(Object parent) : base(FACTORY, parent)
		{
		}
		#endregion

		#region Properties
		#region Property value

		[Category("BaseParameter")]
		public string Value 
		{
			// Assigning text replaces any compiled form with a freshly parsed one.
			set { _value = Parse(value); }

			get { return
				Format(_value);
			}
		}


		/// <summary>
		/// Evaluates the stored expression against the given context; ValdazaDictionary passes null
		/// here at compile time.
		/// </summary>
		public string GetValue(ProgEvalContext evalCtx) 
		{
			return
				GetStringValue(_value, evalCtx);
		}
		#endregion
		#region design-time-only property entryType

		[Browsable(false),
		ReadOnly(true), 
		Category("BaseParameter"),
		TypeConverter(typeof(UbiNullEnumConverter))] 
		public ValdazaEntryTypeEnum? EntryType 
		{
			get;set;
		}


		/// <summary>
		/// Returns the same nullable value as EntryType; null when no type was set.
		/// </summary>
		public ValdazaEntryTypeEnum? GetEntryType() 
		{
			return this.EntryType;		
		}
		#endregion
		#region design-time-only property Choice

		[Browsable(false),
		ReadOnly(true), 
		Category("BaseParameter")] 
		public String Choice 
		{
			get;set;
		}


		public string GetChoice() 
		{
			return Choice;			
		}
		#endregion
		#endregion

		#region Compilation

		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);

			// Replaces the parsed value with its compiled form; the label names the property being
			// compiled.
			_value = Compile("ValdazaEntry@value", _value, compileContext);
		}
		#endregion

		#region Operations

		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The && chain stops at the first false, so when the base returns false the value's
			// expression is not visited.
			return
			true 
				&& base.PropagateOperationToExpression(operation, parameter) 
				&& operation.ApplyTo(GetExpression(_value), parameter);
		}
		#endregion
		#endregion
	}
}
