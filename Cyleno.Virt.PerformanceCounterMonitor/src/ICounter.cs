/*
 * Defines the counter and entity kinds used to label monitored values, and the shape of one
 * counter: a path, a counter name, its kind and its last read value.
 */
#pragma warning disable 1591

namespace Cyleno.Virt.PerformanceCounterMonitor
{
    public enum CounterType
    {
        Cpu,
        Memory,
        VisibleMemory,
        HostMemory,
        HostTotalMemory,
        HostCpuFrq,
        HostCpu,
        HostCpuCores,
        None
    }

    public enum EntityType
    {
        Host,
        VM
    }

    public interface ICounter
    {
        string Path { get; set; }
        string CounterName { get; set; }
        CounterType Type { get; set; }
        float Value { get; set; }
    }
}
#pragma warning restore 1591
