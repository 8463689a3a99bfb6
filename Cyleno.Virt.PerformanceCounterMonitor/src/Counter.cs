/*
 * Holds one registered counter: its category path, counter name and type, the system counter
 * objects made per instance, and its last readings.
 */
using System.Collections.Generic;
using System.Diagnostics;


namespace Cyleno.Virt.PerformanceCounterMonitor
{
    /// <summary>
    /// Класс счетчика
    /// </summary>
    public class Counter : ICounter
    {
        public string Path { get; set; }

        public string CounterName { get; set; }

        public CounterType Type { get; set; }

        public HashSet<PerformanceCounter> PerfCounter { get; set; }

        public long PrevValue { get; set; }

        public float Value { get; set; }
    }
}
