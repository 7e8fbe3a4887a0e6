/*
 * Exposes two script methods, both declared "void", that hand mail requests to the server
 * singleton ValdazaServer.Server. MailCurrentPage takes from and to. MailPage takes from, to, cc,
 * icc, subject and page and forwards them in that order. Each reads its parameters as strings,
 * calls ProcessMailRequest and returns null. The mailing itself is done by the server.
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
	#region MailCurrentPage

	/// <summary>
	/// Script method MailCurrentPage(from, to). It has no script body, so every call runs
	/// GetValuei.
	/// </summary>
	internal sealed class MailCurrentPageMethod : MethodDeclaration
	{
		readonly Parameter _from;
		readonly Parameter _to;

		public MailCurrentPageMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"MailCurrentPage", "void")
		{
			_from = CreateParameter(context, "from", UbiString.DefaultDomain);
			_to = CreateParameter(context, "to", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			string from = (string)_from.GetValue(context);
			string to = (string)_to.GetValue(context);

			// The explicit (string) cast on null binds the call to the three-argument
			// ProcessMailRequest overload whose third parameter is a string.
			ValdazaServer.Server.ProcessMailRequest(from, to, (string)null);

			return null;
		}
	}

	#endregion

	#region MailPage

	/// <summary>
	/// Script method MailPage(from, to, cc, icc, subject, page). The parameters are created in this
	/// order, matching the order of the arguments passed to the server.
	/// </summary>
	internal sealed class MailPageMethod : MethodDeclaration
	{
		readonly Parameter _from;
		readonly Parameter _to;
		readonly Parameter _cc;
		readonly Parameter _icc;
		readonly Parameter _subject;
		readonly Parameter _page;

		public MailPageMethod(ScriptExpression parent, ProgCompileContext context) : base(null, parent, 0, context,
			"MailPage", "void")
		{
			_from = CreateParameter(context, "from", UbiString.DefaultDomain);
			_to = CreateParameter(context, "to", UbiString.DefaultDomain);
			_cc = CreateParameter(context, "cc", UbiString.DefaultDomain);
			_icc = CreateParameter(context, "icc", UbiString.DefaultDomain);
			_subject = CreateParameter(context, "subject", UbiString.DefaultDomain);
			_page = CreateParameter(context, "page", UbiString.DefaultDomain);
			_body = null;
		}

		protected override object GetValuei(SbfContext context, object thisObj)
		{
			// Each value is cast to string, so a non-string argument throws InvalidCastException,
			// while a null argument passes through as null.
			string from = (string)_from.GetValue(context);
			string to = (string)_to.GetValue(context);
			string cc = (string)_cc.GetValue(context);
			string icc = (string)_icc.GetValue(context);
			string subject = (string)_subject.GetValue(context);
			string page = (string)_page.GetValue(context);

			ValdazaServer.Server.ProcessMailRequest(from, to, cc, icc, subject, page);

			return null;
		}
	}

	#endregion
}
