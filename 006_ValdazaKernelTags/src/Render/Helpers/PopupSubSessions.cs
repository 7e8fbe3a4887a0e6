/*
 * Defines two sub-session contexts that change how a request is rendered, one for a popup and one
 * for printing. The popup context counts the requests it has processed in _popupRenderCount, which
 * InitContextAsMainContextTarget resets and InitRequestProcessing increments. It picks up the
 * source value, the output value and a result from request arguments. Until a result arrives, it
 * renders PopupObject with ThisObj pushed on the evaluation stack. The print context renders the
 * session's current section, or the current page if there is no section, with an onload handler
 * that calls window.print(). Both contexts report MayChained as true.
 */
using System;
using System.Drawing.Imaging;
using System.Diagnostics;

using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using UCollections = Valdera.Kernel.Collections;
using UMeta = Valdera.Kernel.Meta;

using Valdaza.Kernel.Tools.StringHelpers;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Connector;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	#region
	public class ValdazaSubSessionPopupContext : ValdazaSubSessionContext
	{
		public ValdazaSubSessionPopupContext()
		{
			Init();
		}

		#region Process

		public void Init()
		{
			// Init replaces the table, so any registered parameters are dropped. The constructor
			// calls it, so the table is never null after construction.
			_popupParam = new UCollections.UbiHashtable();
		}

		public void RegisterPopupParam(string popupName, string paramName, UbiExpression exp)
		{
			// The key is paramName alone and popupName takes no part in it. A second registration
			// with the same paramName replaces the first, whichever popup registered it.
			_popupParam[paramName] = exp;
		}

		public UbiExpression GetPopupParam(string popupName, string paramName)
		{
			return (UbiExpression)_popupParam[paramName];
		}

		public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
		{
			// Counts the requests processed since the last reset: the first gives 1 and the second
			// gives 2.
			_popupRenderCount++;
		}

		public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
		{
			// Once set, the source and output values keep their first non-null value for later
			// requests. The result, by contrast, is replaced whenever the request carries the
			// argument.
			if (PopupSourceValue == null)
				PopupSourceValue = req.StringArg("__valdaza_popupSourceValue", (string)null);
			if (PopupOutputValue == null)
				PopupOutputValue = req.StringArg("__valdaza_popupOutputValue", (string)null);
			// The result the popup ends with, which the opener then reads (popup.popupResult).
			string result = req.StringArg("__valdaza_popupResult", (string)null);
			if (result != null)
				PopupResult = result;
		}

		public override void GenerateOutput(RenderingContext ctx)
		{
			ProgEvalContext eval = ctx.EvalContext;
			// Pushes ThisObj so that the title, the name and the popup's rendering evaluate
			// against it. The pop in the finally block keeps the stack balanced if
			// BeginRenderPopup throws.
			if (this.ThisObj != null)
				ctx.EvalContext.PushThis(this.ThisObj);
			string title = PopupObject.GetTitle(eval);
			String name = PopupObject.GetNameOrId(eval);
			// The title is URL-encoded before it becomes the meta title. The name fallback is used
			// unchanged.
			if (title != null)
				ctx.AddMeta("title",UbiString.UrlEncode(title));
			else if (name != null)
				ctx.AddMeta("title", name);

			try
			{
				PopupObject.BeginRenderPopup(ctx);
			}
			finally
			{
				if (this.ThisObj != null)
					ctx.EvalContext.PopThis();
			}
		}

		public override bool MayNeedResetState()
		{
			// For example, with PopupObject set, counts 0 and 1 return true, and from the second
			// processed request on the method returns false.
			if (PopupObject != null && _popupRenderCount < 2)
				return true;

			return false;
		}

		public void Clean()
		{
			PopupObject = null;
		}

		#endregion

		#region Obj

		int _popupRenderCount = 0;

		public override string ForceSection
		{
			// Returns the popup's resource name, so rendering is forced onto that section.
			get { return this.PopupResource; }
		}

		public string PopupResource{ get; set; }

		public override bool IgnoreActionTick
		{
			get
			{
				return true;
			}
		}

		public string PopupResult { get; private set; }

		public string PopupSourceValue { get; private set; }

		public string PopupOutputValue { get; private set; }

		public bool PopupIsReadOnlyOutput { get; set; }

		public valdaza_includepopup PopupObject { get; set; }

		public override void InitContextAsMainContextTarget()
		{
			_popupRenderCount = 0;
		}

		public bool PopupIsNotFirstOpen
		{
			get
			{
				// True from the second processed request after a reset, which marks the popup as
				// already opened once.
				return _popupRenderCount > 1;
			}
		}

		#endregion

		#region Others
		/// <summary>
		/// The popup renders its page until it ends with a result; the opener's page is then
		/// rendered.
		/// </summary>
		public override bool SupportOutputGeneration()
		{
			return PopupResult == null;
		}

		public override bool MayChained()
		{
			return true;
		}

		public override void BeginRender(RenderingContext ctx)
		{
		}

		public override void EndRender(RenderingContext ctx)
		{
		}

		/// <summary>
		/// Maps parameter names to expressions, filled by RegisterPopupParam and read by
		/// GetPopupParam.
		/// </summary>
		UCollections.UbiHashtable _popupParam;

		#endregion
	}


	public class ValdazaSubSessionPrintContext : ValdazaSubSessionContext
	{
		public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
		{
		}

		public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
		{
		}

		public override void InitContextAsMainContextTarget()
		{
		}

		public override void GenerateOutput(RenderingContext ctx)
		{
			ValdazaSession session = ctx.Session;
			// Falls back to the current page name when no section is set. If neither gives a page,
			// the method throws instead of rendering.
			String section = session.CurrentSection;

			if (section == null)
				section = session.CurrentPageName;

			ValdazaResource page = session.GetPage(section);

			if (page == null)
				throw new UbiException("internal error, can't find resource");

			ctx.AddMeta("title", "Printing ...");
			RenderEngine rnd = ctx.RenderEngine;
			//Au onLoad, on lance l'impression.
			ctx.ScriptManager.RegisterGlobalEvent("window", "onload", "", "window.print();");
			// The print handler is registered before the page is rendered.
			rnd.Render(ctx, page);
		}

		public override bool MayChained()
		{
			return true;
		}

		public override bool MayNeedResetState()
		{
			return false;
		}

		public void Clean()
		{
		}

		public override string ForceSection
		{
			get { return null; }
		}

		public override bool IgnoreActionTick
		{
			get
			{
				return false;
			}
		}

		public override bool SupportOutputGeneration()
		{
			return true;
		}

		public override void BeginRender(RenderingContext ctx)
		{
		}

		public override void EndRender(RenderingContext ctx)
		{
		}
	}

	#endregion
}
