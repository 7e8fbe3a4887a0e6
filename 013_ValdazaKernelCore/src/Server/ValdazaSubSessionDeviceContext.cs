/*
 * Holds the target device settings, meaning device name, format, orientation and zoom, as a
 * context whose request and rendering hooks do nothing and which writes no output.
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
   public class ValdazaSubSessionDeviceContext : ValdazaSubSessionContext
   {
      public string Device { get; set; }
      public string DeviceFormat { get; set; }
      /// <summary>
      /// Starts as portrait, and the zoom factor below starts at 1.0, until a caller sets other
      /// values.
      /// </summary>
      public ValdazaOrientationEnum? DeviceOrientation { get; set; } = ValdazaOrientationEnum.Portrait;

      public double ZoomFactor { get; set; } = 1.0;

      #region Request processing

      public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
      {
         // Nothing to do
      }

      public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
      {
         // Nothing to do
      }

      public override bool IgnoreActionTick
      {
         get { return false; }
      }

      /// <summary>
      /// Returns true, where the action and async contexts in this namespace return false.
      /// </summary>
      public override bool MayChained()
      {
         return true;
      }

      #endregion

      #region Rendering

      public override string ForceSection
      {
         get { return null; }
      }

      public override void BeginRender(RenderingContext ctx)
      {
         // nothing to do
      }

      public override void EndRender(RenderingContext ctx)
      {
         // nothing to do
      }

      public override void GenerateOutput(RenderingContext ctx)
      {
         // nothing to do
      }

      public override bool MayNeedResetState()
      {
         return false;
      }

      public override bool SupportOutputGeneration()
      {
         // With output generation unsupported, the empty BeginRender, EndRender and GenerateOutput
         // add nothing to the rendered result.
         return false;
      }

      public override void InitContextAsMainContextTarget()
      {
         // nothing to do
      }
      #endregion

   }
}
