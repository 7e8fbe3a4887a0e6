/*
 * Provides four script methods that read and write per-session navigation state. GetSubSection and
 * SetSubSection pass a name and a value straight to the session's sub-section store.
 * GetCurrentSelectMenuNode and SetCurrentSelectMenuNode fetch a menu widget's state from the
 * StateManager by menu name, with an empty third key. A left-menu state works through SelectNode
 * and a strip-menu state through SelectTab. Any other state type is left untouched and "" is
 * returned.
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

using Valdaza.Kernel.Tags.Menu.Helpers;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	#region
	internal sealed class GetSubSectionMethod : MethodDeclaration
	{
		readonly Parameter _subSectionName;

		public GetSubSectionMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"GetSubSection", "string")
		{
			_subSectionName = CreateParameter(context, "subSectionName", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			string subSectionName = (string)_subSectionName.GetValue(context);
			ValdazaSession session = ((ProgEvalContext)context.ExpressionContext).Session;

			// The value comes from the session store unchanged, so this can be paired with
			// SetSubSection under the same name.
			return session.GetSubSection(subSectionName);
		}
	}

	internal sealed class SetSubSectionMethod : MethodDeclaration
	{
		readonly Parameter _subSectionName;
		readonly Parameter _subSectionVal;

		public SetSubSectionMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"SetSubSection", "void")
		{
			_subSectionName = CreateParameter(context, "subSectionName", UbiString.DefaultDomain);
			_subSectionVal = CreateParameter(context, "subSectionVal", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			string subSectionName = (string)_subSectionName.GetValue(context);
			string subSectionVal = (string)_subSectionVal.GetValue(context);
			ValdazaSession session = ((ProgEvalContext)context.ExpressionContext).Session;

			session.SetSubSection(subSectionName, subSectionVal);

			return null;
		}
	}

	internal sealed class GetCurrentSelectMenuNode : MethodDeclaration
	{
		readonly Parameter _menuName;

		public GetCurrentSelectMenuNode(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0,
			context, "GetCurrentSelectMenuNode", "string")
		{
			_body = null;
			_menuName = CreateParameter(context, "menuName", UbiString.DefaultDomain);
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			ValdazaSession session = ((ProgEvalContext)context.ExpressionContext).Session;
			string menuName = (string)_menuName.GetValue(context);

			// The concrete state type decides which selection to return. A missing or unrelated
			// state gives "".
			ValdazaState state = session.StateManager.GetWidgetState(session.RenderingContext, menuName, "");
			if (state is ValdazaLeftMenuExtState)
			{
				return ((ValdazaLeftMenuExtState)state).SelectNode;
			}
			else if (state is ValdazaStripMenuExtState)
			{
				return ((ValdazaStripMenuExtState)state).SelectTab;
			}

			return "";
		}
	}

	internal sealed class SetCurrentSelectMenuNode : MethodDeclaration
	{
		readonly Parameter _menuName;
		readonly Parameter _nodeId;

		public SetCurrentSelectMenuNode(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0,
			context, "SetCurrentSelectMenuNode", "string")
		{
			_body = null;
			_menuName = CreateParameter(context, "menuName", UbiString.DefaultDomain);
			_nodeId = CreateParameter(context, "nodeId", UbiString.DefaultDomain);
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			ValdazaSession session = ((ProgEvalContext)context.ExpressionContext).Session;
			string menuName = (string)_menuName.GetValue(context);

			ValdazaState state = session.StateManager.GetWidgetState(session.RenderingContext, menuName, "");

			// The node id is read only after the state has been fetched. It is used raw for a
			// strip menu and encoded for a left menu.
			string nodeId = (string)_nodeId.GetValue(context);

			if (state is ValdazaLeftMenuExtState)
			{
				// Only the left-menu path passes the id through StringEncoder.EncodeName. The same
				// id can therefore be stored in different forms for the two menu kinds.
				nodeId = StringEncoder.EncodeName(nodeId);
				ValdazaLeftMenuExtState lmState = (ValdazaLeftMenuExtState)state;

				// In single-open mode, the node that is currently open is closed first, so at most
				// one node ends up open. In multi-open mode, other open nodes stay open.
				if (!lmState.IsMultiOpen)
				{
					lmState.CloseOpenNode();
				}

				// The selection is set first and then the same encoded id is marked open, so the
				// selected node is always expanded.
				lmState.SelectNode = nodeId;
				lmState.SetIsOpen(nodeId, true);
			}
			else if (state is ValdazaStripMenuExtState)
			{
				((ValdazaStripMenuExtState)state).SelectTab = nodeId;
			}

			return "";
		}
	}
	#endregion
}
