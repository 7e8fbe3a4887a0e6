using System.Windows;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Interaction logic for WebBrowserWindow.xaml
    /// </summary>
    public partial class WebBrowserWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserWindow"/> class.
        /// </summary>
        public WebBrowserWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any URL containing RedirectToClose closes the window, checked before and after
        /// navigation so either event ends the dialog and releases the OpenRegistration wait.
        /// </summary>
        private void WebBrowser_Navigating(object sender,
            System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Handle session redirect to MyAccount Back Office
            if (e.Uri.AbsoluteUri.Contains("RedirectToClose"))
            {
                Close();
            }
        }

        private void WebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Handle session redirect to MyAccount Back Office
            if (e.Uri.AbsoluteUri.Contains("RedirectToClose"))
            {
                Close();
            }
        }
    }
}
