using System;
using System.Collections.Generic;
using System.Threading;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Facts about the current thread: its id, its locale and its context variables.
    /// </summary>
    public static class UbiCurrentThread
    {
        [ThreadStatic]
        private static UbiLocale _locale;
        [ThreadStatic]
        private static Dictionary<string, object> _globalContextVariables;

        public static long ThreadId
        {
            get { return Thread.CurrentThread.ManagedThreadId; }
        }

        /// <summary>
        /// The locale set for this thread, else the one of its current culture.
        /// </summary>
        public static UbiLocale Locale
        {
            get { return _locale ?? new UbiLocale(Thread.CurrentThread.CurrentCulture); }
        }

        /// <summary>
        /// Sets the locale of this thread; with setCulture, its culture and UI culture follow.
        /// </summary>
        public static void SetLocale(UbiLocale locale, bool setCulture)
        {
            _locale = locale;
            if (setCulture && locale != null)
            {
                Thread.CurrentThread.CurrentCulture = locale.GetCulture();
                Thread.CurrentThread.CurrentUICulture = locale.GetCulture();
            }
        }

        /// <summary>
        /// Sets a variable seen by all the code running on this thread.
        /// </summary>
        public static void SetGlobalContextVariable(string key, object value)
        {
            if (_globalContextVariables == null)
            {
                _globalContextVariables = new Dictionary<string, object>();
            }
            _globalContextVariables[key] = value;
        }
    }
}
