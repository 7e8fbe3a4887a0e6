/*
 * Hosts a WPF browser window for the EDI portals. Each open method runs its window through Invoke,
 * which uses the calling thread if it is STA, or else starts a background STA thread with its own
 * dispatcher loop. OpenEdiOnline and OpenAccountLoginStatic show a modal window and block, polling
 * a flag, until it closes. OpenWebBrowser shows a non-modal window and returns at once.
 * CloseWebBrowser closes the window on its own dispatcher and stops the background dispatcher.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Net;

namespace Sage.EdiPostFront
{
    public class EdiPortalWebBrowser
    {
		[DllImport("wininet.dll", EntryPoint = "InternetSetOption", SetLastError = true)]
		private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);
		private volatile WebBrowserWindow _webBrowserWindow;
        private volatile Thread _thread;
		public string UrlEdiOnlinePortal { get; set; }
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
		string _accessToken = null;

		private WebBrowserWindow CreateWebBrowserWindows()
		{
			var webBrowserWindow = new WebBrowserWindow { Width = 925, Height = 725 };
			webBrowserWindow.WebBrowser.Navigating += WebBrowser_Navigating;
			// Asks WinINet to end the browser session with a null handle and buffer, so session
			// cookies from an earlier window are dropped before the new one opens.
			InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
			return webBrowserWindow;
		}

		public EdiPortalWebBrowser SetAccessToken(string accessToken)
		{
			_accessToken = accessToken;
			return this;
		}

		/// <summary>
		/// Display an Edi portal according to the relative url
		/// </summary>
		/// <param name="url"></param>
		public void OpenEdiOnline(string url)
        {
			if (String.IsNullOrEmpty(url))
				throw new ArgumentException("L'url de navigation EdiOnline est nulle ou vide.", nameof(url));
			
            // If Invoke ran the action inline on an STA caller, ShowDialog has already returned
            // and cleared this flag, so the wait loop is skipped.
            var shown = true;
            // Invoke new thread for window (required for STA).
            _thread = Invoke(() =>
            {
                // Create new Edi Online Browser window.
                _webBrowserWindow = CreateWebBrowserWindows();
				//// Navigate to page.
				var navigationUri = url + "from_desktop=1";
				// The marker is appended to url with no separator added. With a token T, the extra
				// header string is "Authorization:Bearer T". With no token, null is passed and
				// only the default headers are sent.
				string headrers = null;

				if (_accessToken != null)
					headrers = $"{HttpRequestHeader.Authorization}:Bearer {_accessToken}";

				_webBrowserWindow.WebBrowser.Navigate(navigationUri, null, null, headrers);
				//Show window.
				_webBrowserWindow.ShowDialog();
                shown = false;
            });

            // Wait for user to close window.
            while (shown)
                Thread.Sleep(500);
			CloseWebBrowser();
        }
		
		internal OpenAccountLoginStaticResult OpenAccountLoginStatic(string url)
        {
			if (String.IsNullOrEmpty(url))
				throw new ArgumentException("L'url de login statique est nulle ou vide.", nameof(url));
			
			var shown = true;
            var result = OpenAccountLoginStaticResult.Nothing;
			// Invoke new thread for window (required for STA).
			_thread = Invoke(() =>
            {
                var window = CreateWebBrowserWindows();
                _webBrowserWindow = window;
                window.WebBrowser.Navigate(url);
                window.ShowDialog();
                // Recupere en retour du navigateur, un code indiquant quelle action a eu lieu dans celui-ci.
				result = window.Result;
                shown = false;
            });            
			while (shown)
            	Thread.Sleep(500);

			CloseWebBrowser();
			return result;
        }

		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			// Fires when the page leaves a RegisterAccount page for an address containing
			// UrlEdiOnlinePortal. That navigation is cancelled and the window is force-closed
			// instead.
			if (_webBrowserWindow.WebBrowser.Source != null && _webBrowserWindow.WebBrowser.Source.AbsoluteUri.Contains("RegisterAccount") &&
				 e.Uri.AbsoluteUri.Contains(UrlEdiOnlinePortal))
			{
				e.Cancel = true;
				_webBrowserWindow.ForceClose = true;
				_webBrowserWindow.Close();
                CloseWebBrowser();
            }
		}

		/// <summary>
		/// Display a browser on an arbitrary url.        
		/// </summary>
		/// <param name="initialURL"></param>
		public void OpenWebBrowser(string initialURL)
		{
            OpenWebBrowser(initialURL, string.Empty);
		}

        public void OpenWebBrowser(string initialURL, string additionalHearders)
        {
            if (string.IsNullOrEmpty(initialURL))
                throw new ArgumentException("L'url de navigation du WebBrowser est nulle ou vide.", nameof(initialURL));

            // Any earlier window is closed first. This window is not built through
            // CreateWebBrowserWindows, so it keeps the WinINet session and has no Navigating
            // handler.
            CloseWebBrowser();
            _thread = Invoke(() =>
			{
				_webBrowserWindow = new WebBrowserWindow { Width = 925, Height = 725 };
				_webBrowserWindow.Show();
				_webBrowserWindow.WebBrowser.Navigate(initialURL, null, null, additionalHearders);
			});
        }

		public void CloseWebBrowser()
		{
			if (_webBrowserWindow != null)
			{
				Invoke(_webBrowserWindow, () =>
				{
					_webBrowserWindow.WebBrowser.Navigating -= WebBrowser_Navigating;
					_webBrowserWindow.Close();
					_webBrowserWindow = null;
					// _thread is non-null only when Invoke started a background thread. Since this
					// action runs on the window's thread, CurrentDispatcher there is that thread's
					// dispatcher, and shutting it ends the Dispatcher.Run loop so the thread can
					// exit.
					if (_thread != null)
					{
						// Shutdown main thread's dispatcher.
						// NOTE: Dispatcher can only be shutdown from main thread.
						Dispatcher.CurrentDispatcher.InvokeShutdown();
						_thread = null;
					}
				});
			}
		}

		private static void Invoke(Window window, Action action)
		{
			if (!window.Dispatcher.CheckAccess())
			{
				window.Dispatcher.Invoke(action);
				return;
			}
			action();
		}

		private static Thread Invoke(Action action)
		{
			// An STA caller runs the action directly and gets null, which CloseWebBrowser reads as
			// no dispatcher to shut down.
			if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
			{
				action();
				return null;
			}
			var thread = new Thread(() =>
			{
				action();
				// Start current thread's dispatcher.
				Dispatcher.Run();
			});
			thread.SetApartmentState(ApartmentState.STA);
			// Marked as background, so an open window's thread does not keep the process alive on
			// exit.
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}
    }
}
