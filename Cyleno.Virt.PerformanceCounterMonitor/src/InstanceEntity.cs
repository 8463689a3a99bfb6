/*
 * Keeps the current CPU and memory figures for one virtual machine or the host, plus rolling
 * histories of both that other threads may read while a sampling pass replaces them. Each history
 * sits behind its own reader-writer lock. The getters hand out copies, so callers can change what
 * they get without touching the stored list. A pass clears the figures, adds counter readings into
 * them, then calls SaveNextValues to append them to the histories.
 */
using System.Collections.Generic;
using System.Threading;


namespace Cyleno.Virt.PerformanceCounterMonitor
{
    public class InstanceEntity
    {
        #region fields
        /// <summary>
        /// Sample histories, oldest first; null until first set, and read back as an empty list in
        /// that case.
        /// </summary>
        private List<double> _memoryArray;
        private List<double> _cpuArray;
        /// <summary>
        /// Separate locks let the CPU and memory histories be read and replaced independently.
        /// Neither lock allows recursion, so code holding one must not enter it again.
        /// </summary>
        private readonly ReaderWriterLockSlim _lockMemory = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        private readonly ReaderWriterLockSlim _lockCpu = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        #endregion

        #region user

        public string Name { get; set; }
        public double Cpu { get; set; }
        public double CpuCount { get; set; }

        public double Memory { get; set; }

        public double VisibleMemory { get; set; }

        public EntityType Type { get; set; }

        public string Picture { get; set; }

        public List<double> CpuArray
        {
            get
            {
                using (new ReadLock(_lockCpu, Timeout.Infinite))
                {
                    return _cpuArray == null ? new List<double>() : new List<double>(_cpuArray);
                }
            }
            set
            {
                using (new WriteLock(_lockCpu, Timeout.Infinite))
                {
                    if (value != null)
                    {
                        _cpuArray = value;
                    }
                }
            }
        }

        public List<double> MemoryArray
        {
            get
            {
                using (new ReadLock(_lockMemory, Timeout.Infinite))
                {
                    return _memoryArray == null ? new List<double>() : new List<double>(_memoryArray);
                }
            }
            set
            {
                using (new WriteLock(_lockMemory, Timeout.Infinite))
                {
                    if (value != null)
                    {
                        _memoryArray = value;
                    }
                }
            }
        }

        /// <summary>
        /// Resets only the running figures that a new pass adds into. Histories, name, picture and
        /// visible memory stay as they are.
        /// </summary>
        public void Clear()
        {
            Cpu = 0;
            Memory = 0;
            CpuCount = 0;
        }

        /// <summary>
        /// Reads copies, appends, then writes them back. At 21 entries the oldest is dropped first,
        /// so a list holding 21 values keeps 21 and gains the newest; a shorter list just grows by
        /// one.
        /// </summary>
        public void SaveNextValues()
        {
            var memArray = MemoryArray;
            var cpuArray = CpuArray;

            if (memArray == null)
            {
                memArray = new List<double>();
            }

            if (memArray.Count == 21)
            {
                memArray.RemoveAt(0);
            }
            memArray.Add(Memory);

            if (cpuArray == null)
            {
                cpuArray = new List<double>();
            }

            if (cpuArray.Count == 21)
            {
                cpuArray.RemoveAt(0);
            }

            cpuArray.Add(Cpu);

            MemoryArray = memArray;
            CpuArray = cpuArray;
        }

        public InstanceEntity Clone()
        {
            var instanceEntity = new InstanceEntity
            {
                Cpu = Cpu,
                CpuArray = new List<double>(CpuArray),
                CpuCount = CpuCount,
                Memory = Memory,
                MemoryArray = new List<double>(MemoryArray),
                Name = Name,
                VisibleMemory = VisibleMemory,
                Picture = Picture,
                Type = Type
            };

            return instanceEntity;
        }
        #endregion
    }
}
