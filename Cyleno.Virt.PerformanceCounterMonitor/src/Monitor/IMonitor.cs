/*
 * Declares a monitor contract: build counters for a path on a given machine, read the next value
 * per counter kind, remove paths, and expose, save or release per-instance results keyed by
 * string.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace Cyleno.Virt.PerformanceCounterMonitor.Monitor
{
    public interface IMonitor
    {
        Dictionary<string, InstanceEntity> InstanceEntityValue { get; }

        void NextValueForCounter(CounterType ctype);

        void MakePerfCountersForPath(
            string path,
            string machineName,
            HashSet<ICounter> counters,
            CounterType ctype);

        void RemovePath(string categoryName);

        void ReleaseInstanceEntity();

        void SaveArray();
    }
}
#pragma warning restore 1591
