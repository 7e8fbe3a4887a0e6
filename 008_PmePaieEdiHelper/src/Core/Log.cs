/*
 * Static error channel from the helpers to the subscribed managers. Plain errors raise OnError
 * with a message, and API failures raise OnWebError with the full exception. The events start with
 * empty handlers and, being static, they reach the subscribers of every manager instance.
 */
using PmePaieEdiHelper.Core.CustomException;
using System;

namespace PmePaieEdiHelper.Core
{
    public static class Log
    {
        public delegate void ErrorEventHandler(string message);

        public static event ErrorEventHandler OnError = e =>
        {
        };

        public delegate void WebErrorEventHandler(ApiClientException e);

        public static event WebErrorEventHandler OnWebError = e =>
        {
        };


        /// <summary>
        /// Represente une erreur
        /// </summary>
        public static void Error(string message)
        {
            OnError?.Invoke(message);
        }

        /// <summary>
        /// Represente une erreur
        /// </summary>
        /// <param name="e">Exception</param>
        public static void Error(Exception e)
        {
            // An ApiClientException raises only OnWebError and never OnError. Any other exception
            // is reduced to its message.
            if (e is ApiClientException)
            {
                OnWebError?.Invoke((ApiClientException)e);
                return;
            }

            Error(e.Message);
        }
    }
}
