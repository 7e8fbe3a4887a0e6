/*
 * Limit context for partial refreshes. It renders only its limiter elements, wraps each one's
 * output in an XML element named after it, and binds each element to a form registered under its
 * element id. It does not chain, and when the session needs a datasource reload it switches off
 * both self rendering and IsActive before base processing.
 */
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using System.Xml;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaSubSessionAjaxContext : ValdazaSubSessionLimitContext
    {
        private UbiHashtable _currentForm;

        public override bool MayChained()
        {
            return false;
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
            if (session.NeedReloadDatasource)
            {
                SelfRender = false;
                // Set before the base call so SupportOutputGeneration, which returns SelfRender,
                // already reports false for this request.
                IsActive = false;
            }

            base.InitRequestProcessing(session, req);
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            base.DispatchRequestAction(session, req);
        }

        public override void BeginRender(RenderingContext ctx)
        {
            if (!SupportOutputGeneration())
            {
                return;
            }

            ctx.ValdazaConnector.ContentType = "text/html";
        }

        public override void EndRender(RenderingContext ctx)
        {
            if (!SupportOutputGeneration())
            {
                return; // not our job...
            }
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
            var re = ctx.RenderEngine;
            foreach (LimitersDesc l in _limiters)
            {
                var elm = l.LimitElement;
                // Limiters must be resolved by DispatchRequestAction first, because LimitElement
                // is set only there. An element without a registered form leaves ctx.Form null.
                ctx.Form = GetCurrentForm(l.LimitElementId);
                BeginRenderElement(ctx, elm);
                re.Render(ctx, elm);
                EndRenderElement(ctx, elm);
            }
        }

        public ValdazaBindingContainerObject CurrentForm
        {
            get
            {
                if (_currentForm == null)
                {
                    return null;
                }
                // Returns the first entry the table enumerates, which is a predictable choice only
                // when a single form has been registered.
                var it = _currentForm.GetEnumerator();
                if (it.MoveNext())
                {
                    return (ValdazaBindingContainerObject)it.Value;
                }
                return null;
            }
        }

        public void AddCurrentForm(string elementName, ValdazaBindingContainerObject form)
        {
            if (_currentForm == null)
            {
                _currentForm = new UbiHashtable();
            }
            // The table is created on first use. A second form under the same element name
            // replaces the first.
            _currentForm[elementName] = form;
        }

        public ValdazaBindingContainerObject GetCurrentForm(string elementName)
        {
            return (ValdazaBindingContainerObject)_currentForm?[elementName];
        }

        public override void BeginRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
            XmlElement tagElm = ctx.CreateNewElement(elm.GetNameOrId(ctx.EvalContext));
            // Pushed here and popped in EndRenderElement, so everything rendered for the element
            // lands inside this tag.
            ctx.PushElement(tagElm);
        }

        public override void EndRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
            ctx.PopElement();
        }
    }
}
