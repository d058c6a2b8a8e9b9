/*
 * Takes a snapshot of the current process's memory counters plus the managed heap size and returns
 * them in an immutable ApplicationMemoryInfo.
 */
using System.Diagnostics;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.SystemUtilities
{
    /// <summary>
    /// Every value is in bytes and fixed at construction.
    /// </summary>
    public sealed class ApplicationMemoryInfo
    {
        public long WorkingSet64 { get; }
        public long PeakWorkingSet64 { get; }
        public long PrivateMemorySize64 { get; }
        public long GcMemory { get; }

        public ApplicationMemoryInfo(long workingSet64, long peakWorkingSet64, long privateMemorySize64, long gcMemory)
        {
            WorkingSet64 = workingSet64;
            PeakWorkingSet64 = peakWorkingSet64;
            PrivateMemorySize64 = privateMemorySize64;
            GcMemory = gcMemory;
        }
    }

    [UsedImplicitly]
    public class ApplicationMemoryManager : IApplicationMemoryManager
    {
        public ApplicationMemoryInfo GetCurrentApplicationMemoryInfo()
        {
            // Each call reads fresh values; nothing is cached between calls.
            return GetProcessMemoryInfo(Process.GetCurrentProcess());
        }

        private static ApplicationMemoryInfo GetProcessMemoryInfo(Process process)
        {
            var workingSet64 = process.WorkingSet64;
            var peakWorkingSet64 = process.PeakWorkingSet64;
            var privateMemorySize64 = process.PrivateMemorySize64;
            // Passing false reads the heap size without forcing a collection first, so the figure
            // still counts garbage not yet collected.
            var gcMemory = System.GC.GetTotalMemory(false);

            return new ApplicationMemoryInfo(workingSet64, peakWorkingSet64, privateMemorySize64, gcMemory);
        }
    }
}
