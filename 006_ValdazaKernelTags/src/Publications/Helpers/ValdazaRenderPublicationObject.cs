/*
 * Abstract render element that resolves which publication object a render step works on. The
 * Factory reports itself abstract and refuses to allocate, so only subclasses reach the public
 * constructor. The compile, propagate and GetName members pass straight through to
 * ValdazaRenderChainedElement.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications.Helpers
{
	public class ValdazaRenderPublicationObject : ValdazaRenderChainedElement, IPubObject
	{
		public ValdazaRenderPublicationObject(Factory factory, object parent) : base(factory, parent)
		{
		}

		public static Factory FACTORY = new Factory("ValdazaRenderPublicationObject", "null", "null", typeof(ValdazaRenderPublicationObject));

		protected override void CompileExpression(ProgCompileContext ctx)
		{
			base.CompileExpression(ctx);
		}

		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return (base.PropagateOperationToExpression(operation, parameter));
		}

		string IPubObject.GetName(ProgEvalContext ctx)
		{
			return (base.GetName(ctx));
		}

		public class Factory : ValdazaRenderChainedElement.Factory
		{
			internal Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type javaType) : base(name, valdazaTagName, valdazaTagPrefix, javaType)
			{
			}

			public override bool IsAbstract => true;

			public override UbiSerializableObject CreateObject(object parent)
			{
				// Throws on every call, matching IsAbstract; a concrete subclass needs its own
				// Factory that overrides CreateObject.
				throw (new UbiException("cannot alloc instance of an abstract class"));
			}
		}

		// getPubObject impl
		public IPubObject GetPubObject(RenderingContext ctx)
		{
			// With no data source the element stands for itself, and an IPubObject source replaces
			// it. Any other kind of data yields null, so callers must handle a null result.
			object data = GetDataSource(ctx);

			if (data == null) {
				return this;
			}
			else if (data is IPubObject) {
				return (IPubObject)data;
			}
			else {
				return null;
			}
		}
	}
}
