/*
 * Exposes a script method, declared as returning "string" and having no script body, that returns
 * the action of a named item inside a named menu resource. GetValuei reads both arguments as
 * strings, looks the menu up through the current session's site, takes the child with the given
 * item name and returns that child's Action.
 */
using System;
using System.Drawing.Imaging;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Tools.StringHelpers;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.State;

using Valdaza.Kernel.Tags.Progs.Scripting;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	#region
	internal sealed class GetActionFromItem : MethodDeclaration
	{
		readonly Parameter _resourceName;
		readonly Parameter _itemName;

		/// <summary>
		/// The base call registers the method under the script name "GetActionFromItem". The null
		/// _body means evaluation goes through GetValuei.
		/// </summary>
		public GetActionFromItem(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0,
			context, "GetActionFromItem", "string")
		{
			_body = null;
			_resourceName = CreateParameter(context, "resourceName", UbiString.DefaultDomain);
			_itemName = CreateParameter(context, "itemName", UbiString.DefaultDomain);
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			ValdazaSession session = ((ProgEvalContext)context.ExpressionContext).Session;
			string menuName = (string)_resourceName.GetValue(context);
			string itemName = (string)_itemName.GetValue(context);

			// The casts require the resource to be a ValdazaElement and the child to be a
			// ValdazaRenderActionElement; any other type throws InvalidCastException.
			return ((ValdazaRenderActionElement)((ValdazaElement)session.Site.GetResource("menu", menuName))
				.GetChild(itemName)).Action;
		}
	}
	#endregion
}
