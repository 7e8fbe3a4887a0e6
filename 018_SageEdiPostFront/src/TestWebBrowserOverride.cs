/*
 * Shows the OAuth library's interactive login page in a WPF WebBrowserWindow and passes its
 * navigation back to the base override. The base class calls OpenWebBrowser to start a login and
 * CloseWebBrowser to end it. Opening throws when user interaction is not allowed; otherwise the
 * window runs on a dedicated STA thread with its own dispatcher loop, unless the caller is already
 * on an STA thread. Every navigation is checked through OnBeforeNavigateToURL, and a user closing
 * the window triggers CancelExisting. Any Internet Explorer emulation setting made while opening
 * is restored on close, and UserInteracted tells OAuthHelper whether the window was actually
 * shown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SageID.OAuthClientLibrary;
using SageID.OAuthClientLibrary.Interfaces;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Standard web browser override
    /// </summary>
    public class TestWebBrowserOverride : BaseOAuthWebBrowserOverride
    {
        /// <summary>
        /// True only after OpenWebBrowser has shown the window and started navigation; reset at the
        /// start of every open attempt.
        /// </summary>
        public bool UserInteracted { get; private set; }
        /// <summary>
        /// Volatile because the window and thread are assigned on the STA thread and read from the
        /// caller's thread.
        /// </summary>
        private volatile WebBrowserWindow _webBrowserWindow;
        private volatile Thread _thread;
        private readonly bool _userInteraction;
        /// <summary>
        /// Non-null only when OpenWebBrowser set the emulation itself; CloseWebBrowser restores
        /// this value and clears it so the restore happens once.
        /// </summary>
        private InternetExplorerBrowserEmulation.BrowserEmulationVersion? _existingEmulationVersion;

        public TestWebBrowserOverride(bool userInteraction)
        {
            UserInteracted = false;
            _userInteraction = userInteraction;
        }

        /// <summary>
        /// Implementation for OpenWebBrowser.
        /// </summary>
        /// <param name="initialURL">The intial URL.</param>
        /// <param name="options">OAuth options.</param>
        /// <exception cref="System.Exception">Thrown when user interaction is not allowed.</exception>
        protected override void OpenWebBrowser(Uri initialURL, OAuthOptions options)
        {
            UserInteracted = false;
            if (!_userInteraction)
            {
                // Thrown when interaction was disallowed, so Connect(false) fails instead of
                // showing a login page.
                throw new Exception("User not logged");
            }
            // Any window from an earlier open is closed first, so only one login window exists at
            // a time.
            CloseWebBrowser(options);

            if (!InternetExplorerBrowserEmulation.IsBrowserEmulationSet())
            {
                _existingEmulationVersion = InternetExplorerBrowserEmulation.SetBrowserEmulationVersion();
            }

            // The returned thread is null when the caller is already on an STA thread;
            // CloseWebBrowser uses that to decide whether to shut down a dispatcher.
            _thread = Invoke(
                () =>
                {
                    _webBrowserWindow = new WebBrowserWindow();
                    _webBrowserWindow.Closed += WindowClosed;
                    _webBrowserWindow.Show();
                    // The Navigating handler is attached before Navigate, so the first request
                    // also passes through OnBeforeNavigateToURL.
                    _webBrowserWindow.WebBrowser.Navigating += WebBrowserNavigating;
                    string headers = $"X-SageIDClientLibraryVersion: {OAuthConstants.SageIDClientLibraryVersionHeaderValue}";
                    _webBrowserWindow.WebBrowser.Navigate(initialURL, "_self", null, headers);
                    UserInteracted = true;
                });
        }

        /// <summary>
        /// WebBrowse close.
        /// </summary>
        /// <param name="options">OAuth options.</param>
        protected override void CloseWebBrowser(OAuthOptions options)
        {
            if (this._existingEmulationVersion != null)
            {
                InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(this._existingEmulationVersion.Value);
                this._existingEmulationVersion = null;
            }

            if (_webBrowserWindow != null)
            {
                // The window may only be touched on its own dispatcher thread, so cleanup is
                // marshalled there.
                Invoke(_webBrowserWindow,
                    () =>
                    {
                        _webBrowserWindow.WebBrowser.Navigating -= WebBrowserNavigating;
                        _webBrowserWindow.Closed -= WindowClosed;
                        _webBrowserWindow.Close();
                        _webBrowserWindow = null;
                        if (_thread != null)
                        {
                            // Runs on the window's thread, so it stops the Dispatcher.Run loop
                            // started in Invoke(Action) and lets that background thread end.
                            Dispatcher.CurrentDispatcher.InvokeShutdown();
                            _thread = null;
                        }
                    });
            }
        }

        private void WindowClosed(object sender, EventArgs eventArguments)
        {
            // A window closed by the user is reported to the base class through CancelExisting;
            // CloseWebBrowser detaches this handler first, so its own Close does not trigger it.
            CancelExisting();
        }

        private void WebBrowserNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs eventArguments)
        {
            // Navigation is cancelled whenever the base class check returns false.
            eventArguments.Cancel = !OnBeforeNavigateToURL(eventArguments.Uri);
        }

        private static void Invoke(Window window, Action action)
        {
            // Runs the action directly when already on the window's dispatcher thread and
            // otherwise waits for it there.
            if (!window.Dispatcher.CheckAccess())
            {
                window.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Invoke will execute an Action on a STA thread.
        /// </summary>
        /// <param name="action"></param>
        /// <returns>the thread for internal use only.</returns>
        private static Thread Invoke(Action action)
        {
            // WPF windows need an STA thread; from any other thread a new background STA thread
            // runs the action, then Dispatcher.Run keeps its message loop alive until
            // CloseWebBrowser shuts it down. Being a background thread, it does not keep the
            // process alive.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                Thread t = new Thread(
                    () =>
                    {
                        action();
                        Dispatcher.Run();
                    });
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start();
                return t;
            }

            action();
            return null;
        }
    }
}
