using Bratania.Shell.Desktop.Services;

namespace Bratania.Services.Declarations.Desktop
{
    /// <summary>
    /// The declarations' service of the desktop: it opens their pages and dialogs in the desktop
    /// it belongs to.
    /// </summary>
    public class EdiVatDesktopService
    {
        private readonly BrataniaDesktopManager _desktopManager;

        public EdiVatDesktopService(BrataniaDesktopManager desktopManager)
        {
            _desktopManager = desktopManager;
        }

        public BrataniaDesktopManager DesktopManager
        {
            get { return _desktopManager; }
        }
    }
}
