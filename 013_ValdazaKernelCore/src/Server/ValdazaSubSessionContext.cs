/*
 * Defines the base for request-scoped sub-session contexts, which can be linked into a chain
 * through ChainedContext. Each subclass supplies the request and rendering hooks, and
 * GetSessionContext walks the chain to find a context of one exact type.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;

using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreEnums;

using Valdaza.Kernel.Tools.StringHelpers;

namespace Valdaza.Kernel.Core.Server
{
   public abstract class ValdazaSubSessionContext
   {
      public string Key { get; set; }

      public bool ForceNoResetForm { get; set; }

      public abstract void InitRequestProcessing(ValdazaSession session, ValdazaConnector req);

      public abstract void DispatchRequestAction(ValdazaSession session, ValdazaConnector req);

      public abstract bool IgnoreActionTick { get; }

      public abstract string ForceSection { get; }

      public object ThisObj { get; set; }

#pragma warning disable RECS0021
#pragma warning disable RECS0017
      /// <summary>
      /// Walks from subCtx along ChainedContext and returns the first context whose runtime type
      /// equals tp exactly, so a subclass of tp does not match. A null tp returns subCtx itself,
      /// and reaching the end of the chain returns null.
      /// </summary>
      public static ValdazaSubSessionContext GetSessionContext(ValdazaSubSessionContext subCtx, System.Type tp)
      {
         if (subCtx == null) {
            return null;
         }

         if (tp == null) {
            return subCtx;
         }

         if (subCtx.GetType() == tp) {
            return subCtx;
         }
         return GetSessionContext(subCtx.ChainedContext, tp);
      }

#pragma warning restore RECS0021
#pragma warning restore RECS0017

      public ValdazaSubSessionContext ChainedContext { get; set; }

      #region ValdazaSubSession page section

      public string CurrentPage { get; set; }

      public string CurrentSection { get; set; }

      #endregion

      #region Rendering

      public virtual bool CanSimplify
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// True only when this context and every context after it can simplify. Because CanSimplify
      /// is false unless overridden, one such context in the chain makes the whole result false.
      /// </summary>
      public virtual bool CanSimplifies
      {
         get
         {
            return CanSimplify && (ChainedContext == null || ChainedContext.CanSimplifies);
         }
      }

      public abstract void BeginRender(RenderingContext ctx);

      public abstract void EndRender(RenderingContext ctx);

      public abstract void GenerateOutput(RenderingContext ctx);

      public abstract bool MayNeedResetState();

      public abstract bool SupportOutputGeneration();

      public abstract void InitContextAsMainContextTarget();

      public abstract bool MayChained();

      #endregion

   }
}
