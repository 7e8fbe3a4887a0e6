/*
 * Provides the script methods GetTabView and SetTabView, which keep a tab view's value in the
 * session's sub-section store under a key scoped to the current page and section. The key is
 * CurrentPageName + "." + CurrentSection + "." + the given name. For example, page "Home", section
 * "Main" and name "tabs" give "Home.Main.tabs", so the same tab-view name on different pages keeps
 * separate values.
 */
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
	internal sealed class GetTabViewMethod : MethodDeclaration
	{
		readonly Parameter _tabViewName;

		public GetTabViewMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"GetTabView", "string")
		{
			// The script argument is exposed under the name "subSectionName", even though the
			// field is _tabViewName.
			_tabViewName = CreateParameter(context, "subSectionName", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			ProgEvalContext ctx = (ProgEvalContext)context.ExpressionContext;
			// A null CurrentSection concatenates as empty, giving for example "Home..tabs".
			// SetTabView builds the key the same way, so both methods meet on one entry.
			string tabViewName = ctx.Session.CurrentPageName + "." + ctx.Session.CurrentSection + "."
				+ (string)_tabViewName.GetValue(context);

			return ctx.Session.GetSubSection(tabViewName);
		}
	}

	internal sealed class SetTabViewMethod : MethodDeclaration
	{
		readonly Parameter _tabViewName;
		readonly Parameter _subSectionVal;

		public SetTabViewMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"SetTabView", "void")
		{
			_tabViewName = CreateParameter(context, "subSectionName", UbiString.DefaultDomain);
			_subSectionVal = CreateParameter(context, "subSectionVal", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			ProgEvalContext ctx = (ProgEvalContext)context.ExpressionContext;
			string tabViewName = ctx.Session.CurrentPageName + "." + ctx.Session.CurrentSection + "."
				+ (string)_tabViewName.GetValue(context);
			string subSectionVal = (string)_subSectionVal.GetValue(context);

			// The value is stored under the scoped key, not under the bare name that SetSubSection
			// would use.
			ctx.Session.SetSubSection(tabViewName, subSectionVal);

			return null;
		}
	}

	#endregion
}
