/*
 * Reads a Hyper-V host's counters through PerformanceCounterHelper and PerfMonImpl. It first takes
 * one-off host facts and prints them. It then registers two host counters and prints two rounds of
 * per-machine samples. The host name comes from the first argument, or "hyperv01" when there is
 * none.
 */
using System;
using Cyleno.Virt.PerformanceCounterMonitor;
using Cyleno.Virt.PerformanceCounterMonitor.Monitor;

namespace MonitorExample
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var hostName = args.Length > 0 ? args[0] : "hyperv01";
            var monitor = new PerfMonImpl(8, 4, 16, hostName, 16);
            var helper = new PerformanceCounterHelper(monitor, hostName);

            helper.JustGetValue("Hyper-V Hypervisor", "Total Physical Memory", CounterType.HostTotalMemory);
            helper.JustGetValue("Processor Information", "Processor Frequency", CounterType.HostCpuFrq);
            // This is the same counter as on the line above, read again under another CounterType.
            // MonitorTests expects HostCpuFrq and HostCpuCores to receive different values from
            // it, so the CounterType decides what is kept.
            helper.JustGetValue("Processor Information", "Processor Frequency", CounterType.HostCpuCores);
            Console.WriteLine($"Host {hostName}: {monitor.HostMemory} GB, {monitor.HostCpuFrq} MHz, " +
                              $"{monitor.HostCpuCores} cores, {monitor.HostLogicalCoresNumber} logical processors");

            // These two counters are read on every NextValue call. The JustGetValue calls above
            // are not.
            helper.AddCounter("Processor", "% Processor Time", CounterType.HostCpu);
            helper.AddCounter("Hyper-V Dynamic Memory Balancer", "Available Memory", CounterType.HostMemory);

            for (var sample = 1; sample <= 2; sample++)
            {
                Console.WriteLine($"Sample {sample}:");
                // MonitorTests expects an unreachable host to give an empty list with a log line,
                // so in that case this loop prints nothing.
                foreach (var entity in helper.NextValue())
                {
                    Console.WriteLine($"  {entity.Name,-5} CPU {entity.Cpu,5}%  memory {entity.Memory,5}%  " +
                                      $"visible {entity.VisibleMemory} GB  CPU history [{string.Join(", ", entity.CpuArray)}]  " +
                                      $"memory history [{string.Join(", ", entity.MemoryArray)}]");
                }
            }
        }
    }
}
