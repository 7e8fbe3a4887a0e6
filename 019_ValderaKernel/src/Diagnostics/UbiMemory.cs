using System;
using System.Diagnostics;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// Memory figures of the process: managed memory (after a full collection, or as a hint
    /// without one) and the working set, with their peaks.
    /// </summary>
    public static class UbiMemory
    {
        private static long _peakUsedMemory;
        private static long _peakUsedMemoryHint;

        /// <summary>
        /// Managed memory in use, measured after a full collection.
        /// </summary>
        public static long UsedMemory
        {
            get
            {
                long used = GC.GetTotalMemory(true);
                _peakUsedMemory = Math.Max(_peakUsedMemory, used);
                return used;
            }
        }

        /// <summary>
        /// Managed memory in use, without forcing a collection.
        /// </summary>
        public static long UsedMemoryHint
        {
            get
            {
                long used = GC.GetTotalMemory(false);
                _peakUsedMemoryHint = Math.Max(_peakUsedMemoryHint, used);
                return used;
            }
        }

        public static long PeakUsedMemory
        {
            get { return Math.Max(_peakUsedMemory, UsedMemory); }
        }

        public static long PeakUsedMemoryHint
        {
            get { return Math.Max(_peakUsedMemoryHint, UsedMemoryHint); }
        }

        public static long WorkingSet
        {
            get { return Process.GetCurrentProcess().WorkingSet64; }
        }

        public static long PeakWorkingSet
        {
            get { return Process.GetCurrentProcess().PeakWorkingSet64; }
        }

        public static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Collects, then gives the unused pages of the process back to the system.
        /// </summary>
        public static void TrimWorkingSet()
        {
            Collect();
            Process process = Process.GetCurrentProcess();
            try
            {
                process.MaxWorkingSet = process.MaxWorkingSet;
            }
            catch (Exception ex)
            {
                Valdera.Kernel.Core.UbiLog.Warning("Memory", "Could not trim the working set: " + ex.Message);
            }
        }
    }
}
