/*
 * Answers the polling requests of an asynchronous action with a small XML document.
 * DispatchRequestAction loads the wait page named by AsyncWaitPage. BeginRender writes a doc
 * element holding a state flag taken from the session and, unless the site is down, opens a
 * refresh element. GenerateOutput fills that element with the rendered wait page, and EndRender
 * closes it. Once the session reports completion, Phase becomes End, and InitRequestProcessing
 * then turns output off for the following request.
 */
using System;
using System.Xml;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

using Valdaza.Kernel.Tools.StringHelpers;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Connector;

namespace Valdaza.Kernel.Core.Server
{
   public class ValdazaSubSessionAsyncContext : ValdazaSubSessionContext
   {
      private ValdazaResource _asyncWaitPageResource;
      private int _pValue;
      private string _pTitle;
      private bool _supportOutputGeneration;

      public ValdazaSubSessionAsyncContextPhaseEnum Phase { get; set; } = ValdazaSubSessionAsyncContextPhaseEnum.Start;

      public ValdazaSubSessionAsyncContext()
      {
         Init();
      }

      #region sub session process

      public void Init()
      {
         this.AsyncWaitPage = null;
      }

      #endregion

      #region Request processing

      public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
      {
         // Output stays on for every request until the phase reaches End.
         _supportOutputGeneration = true;
         if (Phase == ValdazaSubSessionAsyncContextPhaseEnum.End) {
            _supportOutputGeneration = false;
            return;
         }
      }

      public string AsyncWaitPage { get; set; }

      #endregion

      #region ProgressBar

      public override bool MayChained()
      {
         return false;
      }

      public int PValue
      {
         get { return _pValue; }
         set
         {
            // Values above 100 are stored as 100, so 150 reads back as 100; lower values are kept
            // as given.
            if (value > 100) {
               value = 100;
            }

            _pValue = value;
         }
      }

      public string PTitle
      {
         get { return _pTitle; }
         set
         {
            // Ampersands are escaped for XML, so "A & B" becomes "A &amp; B"; null is stored as
            // is.
            if (value != null) {
               _pTitle = UbiString.Replace(value, "&", "&amp;");
            }
            else {
               _pTitle = value;
            }
         }
      }

      public string PMessage1 { get; set; }

      public string PMessage2 { get; set; }

      public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
      {
        _asyncWaitPageResource = session.GetPage(AsyncWaitPage);

         // A missing resource stops the request with UbiException instead of rendering nothing.
         if (_asyncWaitPageResource == null) {
            throw new UbiException("internal error, can't find resource");
         }
      }

      public override void BeginRender(RenderingContext ctx)
      {
         if (!_supportOutputGeneration) {
            return;
         }
         ctx.ValdazaConnector.ContentType = "text/xml";
         XmlElement root = ctx.CreateNewElement("doc");
         ctx.PushElement(root);
         
         XmlElement ele = ctx.CreateNewElement("state");
         ctx.PushElement(ele);
         bool isComplete = ctx.Session.IsAsyncActionComplete;
         if (isComplete) {
            Phase = ValdazaSubSessionAsyncContextPhaseEnum.End;
         }

         // The flag is written as the text "True" or "False".
         ctx.CreateNewText(isComplete.ToString());
         ctx.PopElement();

         // When the site is down, doc gets the text "parent.location=" instead of a refresh
         // element.
         if (ctx.Site.IsDown) {
            ctx.CreateNewText("parent.location=");
            return;
         }

         ele = ctx.CreateNewElement("refresh");
         ctx.PushElement(ele);
      }

      public override void EndRender(RenderingContext ctx)
      {
         if (!_supportOutputGeneration) {
            return;
         }

         // Both render methods check Site.IsDown, so refresh is popped only when BeginRender
         // pushed it, and then doc is closed.
         if (!ctx.Site.IsDown) {
            ctx.PopElement();
         }

         ctx.PopElement();
      }

      public override void GenerateOutput(RenderingContext ctx)
      {
         // Renders the resource found in DispatchRequestAction, so that call must come first.
         ctx.RenderEngine.Render(ctx, _asyncWaitPageResource);
      }

      public override bool MayNeedResetState()
      {
         return false;
      }

      public void Clean()
      {
      }

      #endregion

      #region  ISIMPLIFIED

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

      #endregion

      public override void InitContextAsMainContextTarget()
      {
         ;
      }
   }


}
