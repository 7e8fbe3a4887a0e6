/*
 * Builds one runtime menu entry that acts as an action source, from a parsed option element, from
 * a tab page, or from a bare action string. The option constructor evaluates each option attribute
 * once against the given context and stores the result. The getters then pass those stored values
 * through ValdazaElement.GetStringValue for the caller's context. Many action-source members
 * return fixed answers: not async, no confirm alert, no parent resource, an empty name, and a
 * condition that is always true. Children and IsSelected stay settable, so a menu builder can
 * attach sub-entries and mark selection after construction.
 */
namespace Valdaza.Kernel.Tags.Menu.Helpers
{
	using System;
	using System.ComponentModel;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;
	using Valdaza.Kernel.Core.CoreInterface;
	using Valdaza.Kernel.Core.Resource;
	using Valdaza.Kernel.Tags.Tab;
	using Valdera.Kernel.Core;
	
	public sealed class MenuNodeInfo : UbiScriptable, ValdazaActionSource
	{
		/// <summary>
		/// Only the option constructor assigns these readonly fields, so nodes built from a tab
		/// page or an action string keep them null.
		/// </summary>
		private readonly Object _image;

		private readonly Object _destination;

		private readonly Object _target;

		private readonly Object _onclick;
		
		/// <summary>
		/// The action is the one mutable value; Action, SetAction and the tab-page constructor can
		/// each replace it.
		/// </summary>
		private string _action;

		private readonly Object _tooltip;

		public MenuNodeInfo()
		{
			Children = null;
			ActionMode = ValdazaActionModeEnum.Toggle;
		}

		public MenuNodeInfo(string action)
		{
			Children = null;
			_action = action;
			ActionMode = ValdazaActionModeEnum.Toggle;
		}

		/// <summary>
		/// Each option getter runs once here against ctx; IsSelected comes from the option's isOpen
		/// flag, which is false when unset.
		/// </summary>
		public MenuNodeInfo(ProgEvalContext ctx, ValdazaOption opt)
		{
			valdazaOption	= opt;
			_image		= opt.GetImage(ctx);
			_destination = opt.GetDestination(ctx);
			_target		= opt.GetTarget(ctx);
			_onclick	= opt.GetOnClick(ctx);
			_action		= opt.GetActionResult(ctx);
			_tooltip	= opt.GetToolTip(ctx);
			IsSelected	= opt.GetIsOpen();
			subOptionMenu = opt.GetSubOptionMenu(ctx);
			subOption	= opt.GetSubOption(ctx);
			ActionMode	= opt.GetActionMode();
		}

		/// <summary>
		/// ActionMode is never assigned on this path, so tab-built nodes report a null mode.
		/// </summary>
		public MenuNodeInfo(ProgEvalContext ctx, ValdazaTabPage tabPage)
		{
			_action		= tabPage.GetActionResult(ctx);
			IsSelected	= tabPage.GetIsDefault();
			String subpage = tabPage.GetSubPage();
			// Reads the name or id of the parent of the tab's parent resource; both links must be
			// non-null here.
			String navName = tabPage.ParentResource.Parent.GetNameOrId(ctx);
			// A script call is built only when the tab has no action but names a sub page, e.g.
			// navName "main" and subpage "details" give session.SetSubSection('main', 'details');
			// SubPage stays null in every other case.
			if(String.IsNullOrEmpty(_action)) {
				if(!String.IsNullOrEmpty(subpage)) {
					_action = "session.SetSubSection('" + navName + "', '" + subpage + "')";
					SubPage = subpage;
				}
			}
		}

		public string GetImage(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_image, ctx);
		}

		public string GetDestination(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_destination, ctx);
		}

		public string GetTarget(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_target, ctx);
		}

		public string GetOnClick(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_onclick, ctx);
		}

		public string GetActionResult(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_action, ctx);
		}

		public string GetToolTip(ProgEvalContext ctx)
		{
			return ValdazaElement.GetStringValue(_tooltip, ctx);
		}

		public bool GetIsAsync() { return false; }

		public string GetAsyncPage() { return null;	}

		public bool GetSimplifyUrl() { return true;	}

		public string GetConfirmAlert(ProgEvalContext evalCtx) { return null; }

		/// <summary>
		/// Set only by the option constructor; null for the other constructors.
		/// </summary>
		public ValdazaOption valdazaOption { get; }

		public ValdazaResource ParentResource => null;

		public ValdazaResource ParentRootResource => null;

		public string GetNameOrId(ProgEvalContext evalCtx)
		{
			return "";
		}

		public bool GetDefaultEnterKey(ProgEvalContext evalCtx)	{ return false; }

		public bool GetActionCondition(ProgEvalContext evalCtx)	{ return true; }

		public ValdazaActionModeEnum? ActionMode { get; }

		public ValdazaIndexModeEnum? IndexMode => ValdazaIndexModeEnum.Off;

		public string GetActionScript(ProgEvalContext evalCtx) { return null; }

		[ReadOnly(true)]
		[Browsable(false)]
		public UbiDatasource Children { get; set; }
		
		[ReadOnly(true)]
		[Browsable(false)]
		public bool IsSelected	{ get; set; }

		/// <summary>
		/// The sub page the node's action names to the session, null when it names none.
		/// </summary>
		public string SubPage { get; }

		/// <summary>
		/// Action and SetAction both overwrite the same field, including any action built from a
		/// tab sub page.
		/// </summary>
		public string Action { set { _action = value; } }

		public void SetAction(string action) { _action = action;}

		/// <summary>
		/// Hold the already evaluated sub-option strings from the option constructor, typed as
		/// object.
		/// </summary>
		public object subOption	{ get; }

		public object subOptionMenu	{ get; }

		public	bool	GetUseSecurityProvider()	{
			return false;
		}
	}

}
