/*
 * Declares the resource type behind the "datasourceext" tag. The static FACTORY is the descriptor
 * passed to every instance's base constructor, and its CreateObject builds new instances for a
 * parent. Compilation and operation handling are inherited unchanged from ValdazaResource.
 */
using System;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Datasource
{
	/// <summary>
	/// ValdazaDatasourceext. 
	/// </summary>
	public sealed class ValdazaDatasourceext : ValdazaResource
	{
		/// <summary>
		/// Allocator and identifier of the Design Kernel Element
		/// </summary>
		public static ValdazaDatasourceext.Factory FACTORY = 
			new ValdazaDatasourceext.Factory("ValdazaDatasourceext", "datasourceext", "valdaza-datasource", typeof(ValdazaDatasourceext)	);		
		
		/// <summary>
		/// A factory that instantiates class ValdazaDatasourceext
		/// </summary>
		public class Factory : ValdazaResource.Factory
		{

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : 
			base(name, valdazaTagName, valdazaTagPrefix, tp) 
			{ 
			} 
			#region Methods

			/// <summary>
			/// The parent is handed straight to the constructor, which pairs it with FACTORY in the
			/// base class.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent) 
			{
				return new ValdazaDatasourceext(parent);
			}
			#endregion

			#region Properties

			/// <summary>
			/// Both factory flags are false for this type, as in the other tag factories here.
			/// </summary>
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

		#region Methods

		#region XmlDataSource

		public XmlNode XmlDataSource 
		{
			set
			{
			}
		}
		#endregion
		#endregion


		/// <summary>
		/// Constructor for class ValdazaDatasourceext. 
		/// </summary>
		public ValdazaDatasourceext(Object parent) : base(FACTORY, parent)
		{
		}
		#region Properties

		#region Class dependent interface

		/// <summary>
		/// SubResourceType and ResourceType both report the extended datasource resource string, so
		/// this type is filed under the same value at both levels.
		/// </summary>
		public override string SubResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE;
			}
		}


		public override  string ResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE;
			}
		}
		#endregion
		#endregion

		#region Compilation

		/// <summary>
		/// This override and PropagateOperationToExpression below only delegate to the base class;
		/// they are the places to add behaviour specific to this type.
		/// </summary>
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


		#region Production Modifications

		/// <summary>
		/// Always true for this type, as for ValdazaDictionary.
		/// </summary>
		public override  bool IsProductionOverloadable() 
		{
			return true;
		}
		#endregion
		#endregion
	}
}
