using System;
using System.Diagnostics;
using System.Threading;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Process-wide kernel facts and checks.
    /// </summary>
    public static class UbiCore
    {
        /// <summary>
        /// True when the kernel runs inside a designer rather than in the program.
        /// </summary>
        public static bool IsDesignMode { get; set; }

        /// <summary>
        /// True when the kernel runs in the web server (the ASP.NET application domain).
        /// </summary>
        public static bool IsServerSide
        {
            get { return System.Web.Hosting.HostingEnvironment.IsHosted; }
        }

        public static bool IsDebug
        {
            get { return Debugger.IsAttached; }
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw InternalError("Assertion failed");
            }
        }

        public static Exception InternalError(string message)
        {
            return new UbiException("Internal error: " + message);
        }

        public static void Sleep(int millis)
        {
            Thread.Sleep(millis);
        }
    }
}
