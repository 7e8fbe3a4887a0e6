using System;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tools.Error
{
    /// <summary>
    /// Builds the engine's errors: the message, the position of the tag when known, and the cause.
    /// </summary>
    public static class ErrorHelper
    {
        /// <summary>Error with a message and an optional cause.</summary>
        public static UbiException GetValdazaError(Exception ex, string message)
        {
            return GetValdazaError(ex, message, null);
        }

        /// <summary>Error with a message, an optional cause and the position of the tag at fault.</summary>
        public static UbiException GetValdazaError(Exception ex, string message, ValdazaFilePosition position)
        {
            string text = message ?? (ex != null ? ex.Message : "");
            if (position != null)
            {
                text = text + " [" + position + "]";
            }
            return ex == null ? new UbiException(text) : new UbiException(ex, text);
        }
    }
}
