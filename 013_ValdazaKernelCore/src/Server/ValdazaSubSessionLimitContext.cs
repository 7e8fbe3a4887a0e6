/*
 * Restricts rendering to a list of elements, each given as a page resource id and an element id.
 * Limiters are added first, then DispatchRequestAction resolves each one to its render element.
 * GenerateOutput renders them in the order added and calls the BeginRenderElement and
 * EndRenderElement hooks around each, which subclasses override. Output is produced only when
 * SelfRender is true, and it starts false.
 */
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaSubSessionLimitContext : ValdazaSubSessionContext
    {
        /// <summary>
        /// Holds LimitersDesc entries in insertion order; adding does not check for duplicates.
        /// </summary>
        protected UbiArrayList _limiters;

        public bool IsActive { get; set; } = true; // default is active.

        public class LimitersDesc
        {
            public LimitersDesc(string limitResourceId, string limitElementId)
            {
                LimitResourceId = limitResourceId;
                LimitElementId = limitElementId;
            }

            public string LimitResourceId { get; set; }

            public string LimitElementId { get; set; }

            public void Resolve(ValdazaSession session, ValdazaConnector req)
            {
                var res = session.GetPage(LimitResourceId);
                if (res == null)
                {
                    throw new UbiException("internal error, can't find resource");
                }

                var elm = res.SearchElementByName(session.CompileContext, session.EvalContext, LimitElementId);
                // A missing element fails this check too, since null is never a
                // ValdazaRenderElement. Both lookup failures therefore throw rather than leave
                // LimitElement null.
                if (!(elm is ValdazaRenderElement))
                {
                    throw new UbiException("internal error, bad element type");
                }
                LimitElement = (ValdazaRenderElement)elm;
            }

            public ValdazaRenderElement LimitElement { get; private set; }
        }

        public ValdazaSubSessionLimitContext()
        {
            Init();
        }

        /// <summary>
        /// Init is public, so calling it again discards all limiters and switches self rendering
        /// off.
        /// </summary>
        public void Init()
        {
            this._limiters = new UbiArrayList();
            this.SelfRender = false;
        }

        public void AddLimiter(string limitResourceId, string limitElementId)
        {
            _limiters.Add(new LimitersDesc(limitResourceId, limitElementId));
        }

        public void AddLimiter(LimitersDesc desc)
        {
            _limiters.Add(desc);
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override bool MayChained()
        {
            return true;
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            foreach (LimitersDesc l in _limiters)
            {
                l.Resolve(session, req);
            }
        }

        public override void BeginRender(RenderingContext ctx)
        {
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public virtual void BeginRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
        }

        public virtual void EndRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
            var re = ctx.RenderEngine;
            foreach (LimitersDesc l in _limiters)
            {
                // LimitElement stays null until Resolve has run, so this loop depends on
                // DispatchRequestAction having run first.
                var elm = l.LimitElement;
                BeginRenderElement(ctx, elm);
                re.Render(ctx, elm);
                EndRenderElement(ctx, elm);
            }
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
            return SelfRender;
        }

        public bool SelfRender { get; set; }

        public override void InitContextAsMainContextTarget()
        {
        }

        public bool ContainsElement(string elmName)
        {
            // Compares element ids only, with case-sensitive ordinal equality, so the same id
            // under two resources still counts as present.
            foreach (LimitersDesc exist in _limiters)
            {
                if (exist.LimitElementId.Equals(elmName))
                {
                    return true;
                }
            }
            return false;
        }

        public int ResourceCount
        {
            // Counts limiters, not distinct resources, so a resource with several limited elements
            // is counted once per element.
            get { return _limiters.Count; }
        }

        public string GetResourceSt(int index)
        {
            // The index follows insertion order, matching ResourceCount.
            return ((LimitersDesc)_limiters[index]).LimitResourceId;
        }
    }
}
