/*
 * Drives PerformanceCounterHelper over PerfMonImpl against text files that the stub
 * PerformanceCounter reads as hosts. It then tests the lock wrappers and InstanceEntity's history
 * on their own. Each sampling test writes its own host file (m1, m2, m3), so the tests share no
 * counter data. Failures are checked through the shared log that ToolkitTests.ReadLog reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cyleno.Virt.PerformanceCounterMonitor;
using Cyleno.Virt.PerformanceCounterMonitor.Monitor;
using Xunit;
using Lock = Cyleno.Virt.PerformanceCounterMonitor.Lock;

namespace Cyleno.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// vm1 has two virtual-processor instances, named "&lt;vm&gt;:Hv VP &lt;n&gt;", plus a
        /// _Total line. The first sample expects CpuCount 2 for vm1, and no entity named after
        /// _Total.
        /// </summary>
        private const string VmCounters =
            "Hyper-V Dynamic Memory VM|Physical Memory|vm1|2048\n" +
            "Hyper-V Dynamic Memory VM|Guest Visible Physical Memory|vm1|1536\n" +
            "Hyper-V Hypervisor Virtual Processor|% Total Run Time|vm1:Hv VP 0|40\n" +
            "Hyper-V Hypervisor Virtual Processor|% Total Run Time|vm1:Hv VP 1|24\n" +
            "Hyper-V Hypervisor Virtual Processor|% Total Run Time|_Total|32\n";

        private const string Vm2Counters =
            "Hyper-V Dynamic Memory VM|Physical Memory|vm2|4096\n" +
            "Hyper-V Dynamic Memory VM|Guest Visible Physical Memory|vm2|4096\n" +
            "Hyper-V Hypervisor Virtual Processor|% Total Run Time|vm2:Hv VP 0|16\n";

        private const string HostCounters =
            "Processor|% Processor Time|0|40\nProcessor|% Processor Time|1|40\nProcessor|% Processor Time|_Total|40\n" +
            "Hyper-V Dynamic Memory Balancer|Available Memory|_Total|4096\n";

        /// <summary>
        /// ToDictionary throws on a repeated name, so every sample also checks that entity names
        /// are unique.
        /// </summary>
        private static Dictionary<string, InstanceEntity> Sample(PerformanceCounterHelper helper)
        {
            return helper.NextValue().ToDictionary(e => e.Name);
        }

        [Fact]
        public void M1_NextValue_SamplesMachinesAndHost()
        {
            File.WriteAllText("m1.counters", VmCounters + Vm2Counters + HostCounters);
            var helper = new PerformanceCounterHelper(new PerfMonImpl(8, 4, 12, "m1", 16), "m1");
            helper.AddCounter("Processor", "% Processor Time", CounterType.HostCpu);
            helper.AddCounter("Hyper-V Dynamic Memory Balancer", "Available Memory", CounterType.HostMemory);

            var first = Sample(helper);
            Assert.Equal(new[] { "HOST", "vm1", "vm2" }, first.Keys.OrderBy(k => k, StringComparer.Ordinal));
            var vm1 = first["vm1"];
            // The asserts pair Physical Memory 2048 and Guest Visible Physical Memory 1536 with
            // Memory 12.5 and VisibleMemory 1.5.
            Assert.Equal((8, 12.5, 1.5, 2), (vm1.Cpu, vm1.Memory, vm1.VisibleMemory, vm1.CpuCount));
            Assert.Equal(2, first["vm2"].Cpu);
            Assert.Equal((30, 50), (first["HOST"].Cpu, first["HOST"].Memory));

            // The stub rereads the file on each call. This rewrite drops vm2 and raises vm1's
            // first processor from 40 to 80 before the next sample.
            File.WriteAllText("m1.counters", VmCounters.Replace("VP 0|40", "VP 0|80") + HostCounters);
            var second = Sample(helper);
            // A machine that has left the host is no longer reported.
            Assert.Equal(new[] { "HOST", "vm1" }, second.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // The history keeps the first sample's value (8) and adds the new one (13).
            Assert.Equal(new List<double> { 8, 13 }, second["vm1"].CpuArray);
            Assert.Equal(new List<double> { 30, 33 }, second["HOST"].CpuArray);
        }

        [Fact]
        public void M1_UnreachableHost_GivesEmptyListAndLogLine()
        {
            // No "nohost.counters" file exists, so the stub throws "Couldn't connect to machine
            // nohost." The test expects the helper to log it under the PerfMonImpl category and
            // return an empty list instead of throwing.
            var helper = new PerformanceCounterHelper(new PerfMonImpl(8, 4, 16, "nohost", 16), "nohost");

            Assert.Empty(helper.NextValue());
            Assert.Contains("PerfMonImpl System.InvalidOperationException: Couldn't connect to machine nohost.", ToolkitTests.ReadLog());
        }

        [Fact]
        public void M2_HostFactsAndCounters()
        {
            File.WriteAllText("m2.counters", HostCounters +
                "Hyper-V Hypervisor|Total Physical Memory|_Total|32768\n" +
                "Processor Information|Processor Frequency|0,0|2400\nProcessor Information|Processor Frequency|_Total|2400\n");
            var monitor = new PerfMonImpl(1, 1, 16, "m2", 32);
            var helper = new PerformanceCounterHelper(monitor, "m2");

            // Host facts are read once, before the sampled counters are added.
            helper.JustGetValue("Hyper-V Hypervisor", "Total Physical Memory", CounterType.HostTotalMemory);
            helper.JustGetValue("Processor Information", "Processor Frequency", CounterType.HostCpuFrq);
            helper.JustGetValue("Processor Information", "Processor Frequency", CounterType.HostCpuCores);
            helper.AddCounter("Processor", "% Processor Time", CounterType.HostCpu);
            helper.AddCounter("Hyper-V Dynamic Memory Balancer", "Available Memory", CounterType.HostMemory);
            // Added again, as a caller does each cycle: _Total is known by now, so nothing is added.
            helper.AddCounter("Processor", "% Processor Time", CounterType.HostCpu);

            // The asserts pair Total Physical Memory 32768 with HostMemory 32.
            // HostLogicalCoresNumber is expected to be 2 here.
            Assert.Equal((32, 2400, 1, 2), (monitor.HostMemory, monitor.HostCpuFrq, monitor.HostCpuCores, monitor.HostLogicalCoresNumber));
            var host = Sample(helper)["HOST"];
            Assert.Equal((40, 87.5), (host.Cpu, host.Memory));
        }

        [Fact]
        public void M3_RemoveCounter_StopsReadingAndLogsUnknownNames()
        {
            File.WriteAllText("m3.counters", VmCounters + HostCounters);
            var helper = new PerformanceCounterHelper(new PerfMonImpl(8, 4, 16, "m3", 16), "m3");
            helper.AddCounter("Processor", "% Processor Time", CounterType.HostCpu);
            Assert.Equal(40, Sample(helper)["HOST"].Cpu);

            // After removal, the next sample reports 0 for HOST Cpu rather than the last value
            // read.
            helper.RemoveCounter("Processor", "% Processor Time");
            Assert.Equal(0, Sample(helper)["HOST"].Cpu);

            // That counter name is not in the file. The expected log text is LINQ's message when
            // First finds no match, and a later sample still reads vm1's memory.
            helper.RemoveCounter("Hyper-V Dynamic Memory VM", "No Such Counter");
            Assert.Contains("Sequence contains no matching element", ToolkitTests.ReadLog());
            Assert.Equal(1.5, Sample(helper)["vm1"].VisibleMemory);
        }

        [Fact]
        public void M4_Locks_WaitOrTimeOut()
        {
            // NoRecursion makes a second acquisition on the same thread throw
            // LockRecursionException rather than wait. That is why every competing acquisition
            // runs on another thread.
            var rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            using (new ReadLock(rwLock))
            {
                // Readers share the lock, so this timed read succeeds while the outer read lock is
                // held.
                var otherReader = new Thread(() => { using (new ReadLock(rwLock, 100)) { } });
                otherReader.Start();
                Assert.True(otherReader.Join(5000));
                // A writer waits for readers, so with a 50 ms timeout it fails with this message.
                Assert.Equal("TryEnterWriteLock timeout.", OnOtherThread(() => Lock.WriteLock(rwLock, 50)).Message);
            }

            using (new WriteLock(rwLock))
            {
                Assert.Equal("TryEnterReadLock timeout.", OnOtherThread(() => new ReadLock(rwLock, 50)).Message);
            }

            // Both outer locks are released by now. A null result means the timed write lock was
            // taken and disposed without an exception.
            Assert.Null(OnOtherThread(() => new WriteLock(rwLock, 50).Dispose()));
            // These properties report only the calling thread's holdings.
            Assert.False(rwLock.IsReadLockHeld || rwLock.IsWriteLockHeld);
        }

        /// <summary>
        /// Runs the action on a new thread and waits for it with Join, so caught is assigned before
        /// it is returned. Record.Exception gives null when nothing is thrown.
        /// </summary>
        private static Exception OnOtherThread(Action action)
        {
            Exception caught = null;
            var thread = new Thread(() => caught = Record.Exception(action));
            thread.Start();
            thread.Join();
            return caught;
        }

        [Fact]
        public void M5_InstanceEntity_History()
        {
            var entity = new InstanceEntity { Name = "vm1", VisibleMemory = 2 };
            for (var i = 1; i <= 22; i++)
            {
                entity.Cpu = i;
                entity.Memory = 100 - i;
                entity.SaveNextValues();
            }

            // After 22 saves, only the last 21 values remain (2 to 22), so the oldest entry is
            // dropped first.
            Assert.Equal(Enumerable.Range(2, 21).Select(i => (double)i), entity.CpuArray);
            Assert.Equal(21, entity.MemoryArray.Count);

            var clone = entity.Clone();
            // Saving on the original after cloning leaves the clone's first entry at 2. The clone
            // therefore holds its own list.
            entity.SaveNextValues();
            Assert.Equal(2, clone.CpuArray[0]);
            Assert.Equal(("vm1", 22, 78), (clone.Name, clone.Cpu, clone.Memory));

            entity.Clear();
            // Clear zeroes Cpu, Memory and CpuCount but keeps VisibleMemory.
            Assert.Equal((0, 0, 0, 2), (entity.Cpu, entity.Memory, entity.CpuCount, entity.VisibleMemory));
        }
    }
}
