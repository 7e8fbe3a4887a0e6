using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using System;

namespace Valdaza.Kernel.Tags.Style.Helpers
{
  /// <summary>
  /// Base class of the device specific style managers attached to a session
  /// </summary>
  public abstract class IStyleExtender : ISessionExtender
  {
    protected IStyleExtender() { ; }

    /// <summary>
    /// Creates the device specific StyleManager of a session on demand
    /// </summary>
    public class Factory : IEngineExtenderFactory
    {
      public IEngineExtender GetExtender(string contextName, object param)
      {

        // Only a session context yields a manager; any other context name gets null.
        if (contextName.Equals("ValdazaSession"))
        {
          ValdazaSession session = (ValdazaSession)param;
          string device = session.Device;

          RenderEngine renderEngine = ValdazaServer.Server.RenderEngine;
          // The output package of the session's device supplies the concrete StyleManager, built
          // with the session as its only argument.
          object result = renderEngine.GetOutputPackage(device).NewInstance("StyleManager", new object[] { session });
          // A result that is null or not a session extender is turned into an engine error rather
          // than returned.
          if (!(result is ISessionExtender))
          {
            throw ErrorHelper.GetValdazaError(null, "Unable to allocate a StyleManager");
          }

          return (IEngineExtender)result;
        }
        return null;
      }
    }
  }
}
