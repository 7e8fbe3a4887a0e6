/*
 * Formats kernel log entries and hands them to System.Diagnostics.Trace, choosing the Trace method
 * by severity. The helpers only build a category text and pass it to Log. Domain overloads join
 * the domain and sub-category with "/". Exception overloads log the whole chain of inner
 * exceptions. No state is kept, so calls need no order.
 */
using System;
using System.Diagnostics;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Kernel log. Each entry is written to the trace listeners as one line
    /// "severity [domain/category] message".
    /// </summary>
    public static class UbiLog
    {
        /// <summary>
        /// The enum name becomes the first part of the category; for example, Locks with
        /// sub-category "Wait" gives "[Locks/Wait]".
        /// </summary>
        public enum LogDomains
        {
            Locks,
            Memory,
            CacheInvalidation,
            DistributedCache,
            DataBaseUpgrade
        }

        /// <summary>
        /// The name of the value is the first word of each line. Only Warning, Error and Exception
        /// change which Trace method is called.
        /// </summary>
        public enum SeverityEnum
        {
            Debug,
            Data,
            Info,
            Warning,
            Error,
            Exception
        }

        public static void Log(SeverityEnum severity, string category, string message)
        {
            // Severity turns into its enum name; for example, Warning, "Cache", "full" gives
            // "Warning [Cache] full".
            string line = severity + " [" + category + "] " + message;
            switch (severity)
            {
                case SeverityEnum.Error:
                case SeverityEnum.Exception:
                    Trace.TraceError(line);
                    break;
                case SeverityEnum.Warning:
                    Trace.TraceWarning(line);
                    break;
                // Debug, Data and Info go to WriteLine, which carries no error or warning level
                // for listeners.
                default:
                    Trace.WriteLine(line);
                    break;
            }
        }

        public static void Info(string category, string message) { Log(SeverityEnum.Info, category, message); }
        public static void Info(string domain, string subCategory, string message) { Log(SeverityEnum.Info, domain + "/" + subCategory, message); }
        public static void Info(LogDomains domain, string subCategory, string message) { Info(domain.ToString(), subCategory, message); }

        public static void Warning(string category, string message) { Log(SeverityEnum.Warning, category, message); }
        /// <summary>
        /// Joining the enum with a string writes its name, so this gives the same category text as
        /// the string overloads.
        /// </summary>
        public static void Warning(LogDomains domain, string subCategory, string message) { Log(SeverityEnum.Warning, domain + "/" + subCategory, message); }

        public static void Error(string category, string message) { Log(SeverityEnum.Error, category, message); }
        public static void Error(string domain, string subCategory, string message) { Log(SeverityEnum.Error, domain + "/" + subCategory, message); }
        public static void Error(LogDomains domain, string subCategory, string message) { Error(domain.ToString(), subCategory, message); }

        /// <summary>
        /// The text holds the type, message and stack trace of every exception in the chain, so one
        /// entry spans several lines.
        /// </summary>
        public static void Exception(Exception ex) { Log(SeverityEnum.Exception, "Exception", UbiException.GetFullStackTrace(ex)); }
        public static void Exception(LogDomains domain, Exception ex) { Log(SeverityEnum.Exception, domain.ToString(), UbiException.GetFullStackTrace(ex)); }

        public static void Debug(string message) { Log(SeverityEnum.Debug, "Debug", message); }
        public static void Debug(Exception ex) { Log(SeverityEnum.Debug, "Debug", UbiException.GetFullStackTrace(ex)); }

        public static void DataLog(string category, string message) { Log(SeverityEnum.Data, category, message); }
        public static void DataLog(LogDomains domain, string message) { Log(SeverityEnum.Data, domain.ToString(), message); }
    }
}
