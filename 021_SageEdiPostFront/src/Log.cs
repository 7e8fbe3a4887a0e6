/*
 * Relays errors as static events. Error(Exception) sends a WebException whole to onWebError, and
 * sends any other exception to onError as its message only.
 */
using System;
using System.Net;

namespace Sage.EdiPostFront
{
    public static class Log
    {
        #region Events

        // Delegates
        public delegate void ErrorEventHandler(string message);
        public delegate void WebErrorEventHandler(WebException e);

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does
        /// nothing.
        /// </summary>
        public static event ErrorEventHandler onError = delegate { };
        public static event WebErrorEventHandler onWebError = delegate { };
        #endregion

        #region Methods
        public static void Error(string message)
        {
            onError?.Invoke(message);
        }
        public static void Error(Exception e)
        {
            if (e is WebException wex)
                onWebError?.Invoke(wex);
            else
                Error(e.Message);
        }
        #endregion
    }
}
