/*
 * Handles a service call passed in the query string. DispatchRequestAction splits
 * "__valdaza_service" into program and method, copies the query values, and points the program
 * resource's DataSource at a "valdaza-prog:" call with one quoted argument. Rendering only sets a
 * plain text content type, and this context writes no body itself.
 */
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using System.Collections.Generic;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaSubSessionJSONContext : ValdazaSubSessionContext
    {
        private readonly Dictionary<string, string> _actionParams = new Dictionary<string, string>();
        private string _progName;
        private string _methodName;
        private ValdazaResource _r;
        private bool _supportOutputGeneration = true; // For future may vary...

        public string ActionDatasource { get; set; }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
            // Reset on each request and changed nowhere else, so SupportOutputGeneration reports
            // true.
            this._supportOutputGeneration = true;
        }

        public override bool MayChained()
        {
            return false;
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            ActionDatasource = req.QueryStringValues["__valdaza_service"];
            if (!string.IsNullOrEmpty(ActionDatasource) && ActionDatasource.IndexOf(".") >= 0)
            {
                _progName = ActionDatasource.Substring(0, ActionDatasource.IndexOf("."));
                // The method keeps its leading dot: "orders.list" gives program "orders" and
                // method ".list". A value with no dot leaves both fields as they were.
                this._methodName = ActionDatasource.Substring(ActionDatasource.IndexOf("."));
            }
            foreach (string key in req.QueryStringValues.AllKeys)
            {
                // The dictionary is never cleared and Dictionary.Add throws on a key already
                // present, so each instance can dispatch only once.
                this._actionParams.Add(key, req.QueryStringValues[key]);
            }
            var r = session.GetResource(ValdazaResourceStrings.PROG_RESOURCE, _progName);
            // The value is passed as a quoted text literal, its backslashes and quotes escaped.
            string arg = req.QueryStringValues.Count > 2 ? req.QueryStringValues[2] ?? string.Empty : string.Empty;
            // For service "orders.list" the source reads valdaza-prog:orders.list(...). The
            // parentheses hold the third query value by position, quoted, or an empty string when
            // there are two or fewer values.
            r.DataSource = "valdaza-prog:" + ActionDatasource + "(" + UbiString.Quote(arg) + ")";
            _r = r;
        }


        public override void BeginRender(RenderingContext ctx)
        {
            // A site marked down gets no content type set here.
            if (ctx.Site.IsDown)
            {
                return;
            }

            ctx.ValdazaConnector.ContentType = "text/plain";
            _ = ctx.Session.IsAsyncActionComplete;
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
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
            get { return false; }
        }

        public override bool SupportOutputGeneration()
        {
            return _supportOutputGeneration;
        }

        public override void InitContextAsMainContextTarget()
        {
        }
    }
}
