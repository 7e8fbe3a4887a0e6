// Stand-in for the Sage.Common.Tools shared library (configuration and plug-in contracts), which can't be had here.
namespace Sage.Common.Tools.Configuration
{
    public static class SctConfiguration
    {
    }
}

namespace Sage.Common.Tools.Plugins
{
    public interface ISctPlugin
    {
    }
}
