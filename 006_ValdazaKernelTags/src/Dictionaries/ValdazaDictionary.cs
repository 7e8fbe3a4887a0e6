/*
 * Holds a dictionary resource: a table from entry identifiers to string values, rebuilt from the
 * ValdazaEntry children whenever CompileI runs and made read-only outside design mode. Lookups go
 * through IsEntryFor and GetEntry, so a dictionary is compiled before it is read. UpdateElement
 * works in the other direction and replaces the children with entries made from the table, turning
 * changes made through SetEntry and RemoveEntry back into child elements. IsThemeObject uses the
 * design-time type to decide whether the dictionary counts as a theme object.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Tags.Dictionaries.Helpers;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Tags.Dictionaries
{
	/// <summary>
	/// ValdazaDictionary. 
	/// </summary>
	public sealed class ValdazaDictionary : ValdazaResource
	{
		/// <summary>
		/// Allocator and identifier of the Design Kernel Element
		/// </summary>
		public static ValdazaDictionary.Factory FACTORY = 
			new ValdazaDictionary.Factory("ValdazaDictionary", "dictionary", "valdaza-dictionary", typeof(ValdazaDictionary)	);		
		
		/// <summary>
		/// A factory that instantiates class ValdazaDictionary
		/// </summary>
		public class Factory : ValdazaResource.Factory
		{

			/// <summary>
			/// Property descriptors for the two design-time options; each pairs a public name with
			/// a design-time name and a value domain.
			/// </summary>
			public readonly UbiValdazaProperty DictionaryTypeProperty; 
			public readonly UbiValdazaProperty DictionaryGridHeightProperty; 			

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : 
			base(name, valdazaTagName, valdazaTagPrefix, tp) 
			{ 
				DictionaryTypeProperty = new UbiValdazaProperty(this, "dictionaryType", "designTimeDictionaryType", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaDictionaryTypeEnum), true)); 		
				DictionaryGridHeightProperty = new UbiValdazaProperty(this, "dictionaryGridHeight", "designTimeDictionaryGridHeight", UbiInteger.Int32Domain); 		
			} 
			#region Methods

			public override UbiSerializableObject CreateObject(object parent) 
			{
				return new ValdazaDictionary(parent);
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

		#region State

		/// <summary>
		/// Replaced, not just cleared, on every CompileI; _init creates it first, so lookups made
		/// before compiling see an empty table.
		/// </summary>
		private UbiHashtable _entries = null;
		#endregion
		#region Private Methods
		private void _init() 
		{
			_entries = new UbiHashtable();
		}
		#endregion

		#region Methods

		/// <summary>
		/// CompileI stores an empty string for a missing value, never null, so any identifier
		/// present after compiling counts as an entry.
		/// </summary>
		public bool IsEntryFor(String name) 
		{			
			return (this.GetEntry(name) != null);				
		}

		public object GetEntry(string name) 
		{			
			return _entries[name];			
		}

		/// <summary>
		/// Changes made here last only until the next CompileI, which rebuilds the table from the
		/// child entries.
		/// </summary>
		public void SetEntry(string name, string val) 
		{						
			_entries[name] = val;		 			
		}

		public void RemoveEntry(string name) 
		{			
			_entries.Remove(name);				
		}

		/// <summary>
		/// The method that compiles the dictionary
		/// </summary>
		public override  void CompileI(ProgCompileContext compileContext, bool ignoreChild) 
		{
			base.CompileI(compileContext, ignoreChild);

			//initialize entry dictionnary
			_entries = new UbiHashtable();
			// The table was just replaced by a fresh one, because an earlier compile may have made
			// the old one read-only; the Clear below therefore acts on an empty table.
			lock(_entries.SyncRoot) 
			{

				_entries.Clear();					
				//for all children
				IEnumerator iter = this.GetChildrenEnumerator(); 
				while (iter.MoveNext()) 
				{
					// Every child is cast to ValdazaEntry, so any other child type makes compilation
					// throw an invalid cast.
					ValdazaEntry childNode = (ValdazaEntry) iter.Current;
					// Duplicate identifiers are not rejected: a later child with the same
					// Identifier overwrites the earlier value.
					string paramName = childNode.Identifier;

					// Evaluated with no context, so each value is resolved once, when the
					// dictionary compiles.
					string paramVal = childNode.GetValue(null);

					//just check if node contains a value...all the rest is done in the designer
					if (paramVal == null) 
						paramVal = "";

					//add
					_entries[paramName] = paramVal;							
				}

				//set the entries read only unless we are in design mode
				if (!UbiCore.IsDesignMode) 
				{
					_entries.SetReadOnly();
				}
			}
		}

		/// <summary>
		/// Children are recreated in the table's enumeration order, which need not match the order
		/// they were read in, and each value passes through ValdazaEntry.Value, which parses it
		/// again.
		/// </summary>
		public void UpdateElement() 
		{
			//remove all entries
			this.ResetChild();

			//recreate all entries
			lock(_entries.SyncRoot) 
			{				
				IDictionaryEnumerator iter = _entries.GetEnumerator();
				
				while (iter.MoveNext()) 
				{					
					string paramName = (string)iter.Key;
					string paramVal = (string)iter.Value;

					ValdazaEntry node = new ValdazaEntry(this);
					node.Name = paramName;
					node.Value = paramVal;
					this.AddChildElement(node);
				}
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for class ValdazaDictionary. 
		/// </summary>
		public ValdazaDictionary(Object parent) : base(FACTORY, parent)
		{
			this._init();
		}
		#endregion

		#region Properties

		#region Class dependent interface

		public override string SubResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DICTIONARY_RESOURCE;
			}
		}


		//note: dictionary can be shipped inside the themes...
		public override  string ResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DICTIONARY_RESOURCE;
			}
		}

		/// <summary>
		/// Reported as editable, while the attributes hide it from the property grid.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsResourceEditable 
		{
			get 
			{
				return true;			
			}
		}
		#endregion

		#region UbiValdazaGridDesignerOptions.Options design time defined dictionary options

		//_dictionaryType
		[Browsable(false),
		ReadOnly(true), 
		Category("DesignTime"),
		TypeConverter(typeof(UbiNullEnumConverter))] 
		public ValdazaDictionaryTypeEnum? DictionaryType 
		{
			get;set;
		}


		public ValdazaDictionaryTypeEnum? GetDictionaryType() 
		{
			return this.DictionaryType;			
		}


		//_dictionaryGridHeight
		[Browsable(false),
		ReadOnly(true), 
		Category("DesignTime")] 
		public Object DictionaryGridHeight 
		{
			get;set;						
		}


		/// <summary>
		/// An unset height reads as 0; any other value is unboxed as an integer.
		/// </summary>
		public int GetDictionaryGridHeight() 
		{
			if (this.DictionaryGridHeight == null) 
				return 0;
			else 
				return UbiInteger.Unbox(this.DictionaryGridHeight);
		}
		#endregion

		/// <summary>
		/// True only for PARAMETERS dictionaries whose Name does not contain "SiteImages": a
		/// PARAMETERS dictionary named "SiteImagesHome" gives false, and a dictionary with no type
		/// set gives false.
		/// </summary>
		public override bool IsThemeObject()
		{
			//for the time beeing discriminate the dictionary product on the _dictionaryType :
			if (this.DictionaryType == ValdazaDictionaryTypeEnum.PARAMETERS) 
			{

				//AVE-0069006959 do not send siteimages dictionary...
				string name = this.Name;
				if (name != null && name.IndexOf("SiteImages") >= 0)
					return false;

				return true;
			}
			return false;
		}

		public override  bool IsProductionOverloadable() 
		{
			return true;
		}
		#endregion

		#region Compilation

		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);			
		}
		#endregion

		#region Operations

		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return base.PropagateOperationToExpression(operation, parameter);

		}
		#endregion
	}
}
