using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Callbacks of the host for a registered master (tag repository): it adds its domains to the
    /// expression compiler and its variables to each site.
    /// </summary>
    public interface MasterEventCB
    {
        void RegisterValdazaDomains(UbiValdazaExpressionCompiler compiler);

        void RegisterValdazaVariables(ValdazaSite site);
    }
}
