using System;
using System.Text;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Kernel exception: a message, optionally wrapping the exception that caused it.
    /// </summary>
    [Serializable]
    public class UbiException : ApplicationException
    {
        public UbiException(string message) : base(message) { }

        public UbiException(Exception inner, string message) : base(message, inner) { }

        protected UbiException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// The message of the exception itself, without its inner exceptions.
        /// </summary>
        public static string GetMessage(Exception ex)
        {
            return ex == null ? "" : ex.Message;
        }

        /// <summary>
        /// The messages of the exception and of all its inner exceptions, outermost first.
        /// </summary>
        public static string GetFullMessage(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ---> ");
                }
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The type, message and stack trace of the exception and of all its inner exceptions.
        /// </summary>
        public static string GetFullStackTrace(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.Append(e.GetType().FullName).Append(": ").Append(e.Message).Append("\n").Append(e.StackTrace).Append("\n");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// An error after which the object that raised it can no longer be used.
    /// </summary>
    [Serializable]
    public class SbfFatalException : UbiException
    {
        public SbfFatalException(Exception inner, string message) : base(inner, message) { }
    }
}
