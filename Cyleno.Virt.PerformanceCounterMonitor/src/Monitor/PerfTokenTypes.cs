/*
 * Selects which of PerfToken's five collections GetCollectionByType and SetCollectionByType read
 * or replace.
 */
namespace Cyleno.Virt.PerformanceCounterMonitor.Monitor
{
#pragma warning disable 1591

    public enum PerfTokenTypes
    {
        Instanc,
        Category,
        Counter,
        InstanceEntity,
        InstanceFailed
    }
#pragma warning restore 1591
}
