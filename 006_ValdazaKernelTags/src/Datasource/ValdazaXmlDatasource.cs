/*
 * Exposes an XML node held as DataSourceObject as a datasource whose rows are its child nodes.
 * Compiling strips comment and text children, so the rows that ValdazaXmlDatasourceIterator reads,
 * in full or by page, are the remaining markup nodes. SortedBy builds a separate
 * ValdazaXmlDatasource from deep copies of the rows in the requested order and leaves this one
 * untouched. Count and XmlNode cast DataSourceObject on each call, so they expect it to hold an
 * XmlNode.
 */
using System;
using System.Xml;
using System.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Datasource.Helpers;

namespace Valdaza.Kernel.Tags.Datasource
{
	/// <summary>
	/// ValdazaXmlDatasource. 
	/// </summary>
	public sealed class ValdazaXmlDatasource : ValdazaResource, UbiDatasource, IEnumerable
	{
		/// <summary>
		/// Allocator and identifier of the Design Kernel Element
		/// </summary>
		public static ValdazaXmlDatasource.Factory FACTORY = 
			new ValdazaXmlDatasource.Factory("ValdazaXmlDatasource", "xml", "valdaza-datasource", typeof(ValdazaXmlDatasource)	);		
		
		/// <summary>
		/// A factory that instantiates class ValdazaXmlDatasource
		/// </summary>
		public class Factory : ValdazaResource.Factory
		{

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : 
			base(name, valdazaTagName, valdazaTagPrefix, tp) 
			{ 
			} 
			#region Methods

			public override UbiSerializableObject CreateObject(object parent) 
			{
				return new ValdazaXmlDatasource(parent);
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

		#region Methods

		
		/// <summary>
		/// The ignoreChild argument is not forwarded; the base compile always runs with true. A
		/// DataSourceObject that is not an XmlNode, including null, aborts compilation.
		/// </summary>
		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) 
		{
			base.CompileI(compileContext, true);

			//compile the datasourceobject, remove any comment or text node
			object o = this.DataSourceObject;
			if (!(o is XmlNode)) 
				throw(new UbiException("invalid child type in xmlDataSource"));

			XmlNode xmlDs = (XmlNode)o;
			
			for (int i = 0; i < xmlDs.ChildNodes.Count; i++) 
			{
				XmlNode child = xmlDs.ChildNodes[i];
				if (child.NodeType == XmlNodeType.Comment || child.NodeType == XmlNodeType.Text)
				{
					xmlDs.RemoveChild(child);
					// RemoveChild shifts the later siblings down one place, so the index steps
					// back to revisit the slot; without it, in [comment, text, element] the text
					// node would be skipped.
					i--;
				}
			}
		}


		/// <summary>
		/// Page numbers count from 0; the iterator's constructor turns page, length and
		/// lastPageLength into the range of child indexes.
		/// </summary>
		public IEnumerator GetPageIterator(int page, int length, int lastPageLength) 
		{			
			return new ValdazaXmlDatasourceIterator(this, page, length, lastPageLength);
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for class ValdazaXmlDatasource. 
		/// </summary>
		public ValdazaXmlDatasource(Object parent) : base(FACTORY, parent)
		{
		}

		#region Properties

		#region Class dependent interface

		public override string SubResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DATASOURCE_RESOURCE;
			}
		}


		public override  string ResourceType
		{
			get 
			{
				return 
				ValdazaResourceStrings.DATASOURCE_RESOURCE;
			}
		}


		public int MatchObject(UbiExpression keyExp, UbiEvaluationContext evalCx, string str, bool ignoreCase) 
		{
			throw new UbiException("NIY");
		}

		public IEnumerator GetEnumerator() 
		{
			return new ValdazaXmlDatasourceIterator(this);
		}


		/// <summary>
		/// Counts every child node, so before CompileI has run, comment and text nodes are
		/// included.
		/// </summary>
		public int Count 
		{
			get { return ((XmlNode)this.DataSourceObject).ChildNodes.Count;}

		}
		#endregion

		public XmlNode XmlNode 
		{
			get
			{
				return (XmlNode) DataSourceObject;
			}
		}

		public UbiDomain ElementDomain 
		{
			get
			{
				return UbiDomain.ForType(typeof(XmlElement));
			}
		}

		#region CLASS IMPL Datasource

		/// <summary>
		/// The same rows sorted by the attributes the text names, each with its direction:
		/// "+name-zip" sorts by name ascending, then by zip descending.
		/// </summary>
		public UbiDatasource SortedBy(string str) 
		{
			// Each match is an optional sign plus a name that runs to the next sign: "+name-zip"
			// yields ("+", "name") and ("-", "zip"), and a name with no sign sorts ascending.
			// Attribute names containing + or - cannot be expressed.
			System.Text.RegularExpressions.MatchCollection keys = System.Text.RegularExpressions.Regex.Matches(str, "([+-]?)([^+-]+)");
			var rows = new System.Collections.Generic.List<XmlNode>();
			foreach (XmlNode row in XmlNode.ChildNodes)
			{
				rows.Add(row);
			}
			Comparison<XmlNode> compare = (a, b) =>
			{
				foreach (System.Text.RegularExpressions.Match key in keys)
				{
					string name = key.Groups[2].Value.Trim();
					// GetAttribute returns an empty string for a missing attribute, so in
					// ascending order the rows lacking it come first. A row that is not an
					// XmlElement makes the cast throw.
					int c = string.Compare(((XmlElement)a).GetAttribute(name), ((XmlElement)b).GetAttribute(name), StringComparison.CurrentCulture);
					if (c != 0)
					{
						return key.Groups[1].Value == "-" ? -c : c;
					}
				}
				// When every key ties, the original order decides, which keeps the sort stable
				// although List.Sort itself is not.
				return rows.IndexOf(a) - rows.IndexOf(b);
			};
			// The copy is the one sorted, so rows keeps the original order that the tie-break
			// above looks up.
			var sorted = new System.Collections.Generic.List<XmlNode>(rows);
			sorted.Sort(compare);
			// The shallow clone keeps the container's name and attributes but not its children;
			// each row is deep-cloned so the new datasource shares no nodes with this one.
			XmlNode data = XmlNode.CloneNode(false);
			foreach (XmlNode row in sorted)
			{
				data.AppendChild(row.CloneNode(true));
			}
			var result = new ValdazaXmlDatasource(Parent);
			result.SetDataSource(data);
			return result;
		}	
		#endregion
		#endregion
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
