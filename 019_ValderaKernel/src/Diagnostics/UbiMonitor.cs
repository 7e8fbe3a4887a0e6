using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Times the tasks of a job (start-up, rendering...) by name: how many times each ran and
    /// how long it took in all; sections do the same for larger parts. DumpPerf logs the figures.
    /// Monitors are named; Monitor is the process's general one.
    /// </summary>
    public class UbiMonitor
    {
        private static readonly Dictionary<string, UbiMonitor> _monitors = new Dictionary<string, UbiMonitor>();

        private readonly string _name;
        private readonly Dictionary<string, Timing> _timings = new Dictionary<string, Timing>();

        private UbiMonitor(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The monitor of that name, created on first use.
        /// </summary>
        public static UbiMonitor GetMonitor(string name)
        {
            lock (_monitors)
            {
                UbiMonitor monitor;
                if (!_monitors.TryGetValue(name, out monitor))
                {
                    monitor = new UbiMonitor(name);
                    _monitors[name] = monitor;
                }
                return monitor;
            }
        }

        /// <summary>
        /// The general monitor.
        /// </summary>
        public static UbiMonitor Monitor
        {
            get { return GetMonitor("global"); }
        }

        public void StartTask(string task)
        {
            Start("task " + task);
        }

        public void EndTask(string task)
        {
            End("task " + task);
        }

        public void StartMonitorSection(string section)
        {
            Start("section " + section);
        }

        /// <summary>
        /// Starts the section; logStart also logs that it starts.
        /// </summary>
        public void StartMonitorSection(string section, bool logStart)
        {
            if (logStart)
            {
                UbiLog.Debug("Monitor " + _name + ": section " + section + " starts");
            }
            StartMonitorSection(section);
        }

        public void StopMonitorSection(string section)
        {
            End("section " + section);
        }

        /// <summary>
        /// Forgets the figures.
        /// </summary>
        public void ResetMonitor()
        {
            lock (_timings)
            {
                _timings.Clear();
            }
        }

        /// <summary>
        /// Logs, for each task and section, how many times it ran and its total time.
        /// </summary>
        public void DumpPerf()
        {
            StringBuilder sb = new StringBuilder("Monitor " + _name + ":");
            lock (_timings)
            {
                foreach (KeyValuePair<string, Timing> entry in _timings)
                {
                    sb.Append(Environment.NewLine).Append("  ").Append(entry.Key).Append(": ").Append(entry.Value.Count)
                        .Append(" times, ").Append(entry.Value.Total.TotalMilliseconds).Append(" ms");
                }
            }
            UbiLog.Debug(sb.ToString());
        }

        private void Start(string key)
        {
            lock (_timings)
            {
                Timing timing;
                if (!_timings.TryGetValue(key, out timing))
                {
                    timing = new Timing();
                    _timings[key] = timing;
                }
                timing.Watch.Restart();
            }
        }

        /// <summary>
        /// Adds the time since the start; an end without a start counts nothing.
        /// </summary>
        private void End(string key)
        {
            lock (_timings)
            {
                Timing timing;
                if (_timings.TryGetValue(key, out timing) && timing.Watch.IsRunning)
                {
                    timing.Watch.Stop();
                    timing.Count++;
                    timing.Total += timing.Watch.Elapsed;
                }
            }
        }

        private sealed class Timing
        {
            public readonly Stopwatch Watch = new Stopwatch();
            public int Count;
            public TimeSpan Total;
        }
    }
}
