/*
 * Keeps registered counters per category path behind a reader-writer lock and drives the monitor
 * through a sampling pass. NextValue registers the VM memory, virtual processor and visible memory
 * counters on every call; this only creates counter objects for instances new since the last call.
 * It then has the monitor clear, read each type in a fixed order, save histories and hand back its
 * entities. Callers receive clones, so later passes do not change what they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyleno.MP.Toolkit.Logging;
using Cyleno.Virt.PerformanceCounterMonitor.Monitor;


namespace Cyleno.Virt.PerformanceCounterMonitor
{
    /// <summary>
    /// Класс отвечающий за производительность счетчиков.
    /// </summary>
    public class PerformanceCounterHelper
    {
        #region fields
        protected static readonly ILogger Logger = LoggingProvider.Instance.GetLogger(Tid<PerfMonImpl>.Instance);

        private readonly IMonitor _monitor;

        private readonly string _hostName;

        /// <summary>
        /// Held for writing across a whole add or remove, so the map and its counter sets change
        /// one caller at a time; Path takes it again inside, hence the recursion.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Maps each category path to its counters. The Path getter copies only the dictionary, so
        /// the HashSets inside are shared with the stored map.
        /// </summary>
        private Dictionary<string, HashSet<ICounter>> _path = new Dictionary<string, HashSet<ICounter>>();

        #endregion
        #region ctor

        public PerformanceCounterHelper(IMonitor monitor, string hostName)
        {
            _monitor = monitor;
            _hostName = hostName;
        }

        #endregion

        private  Dictionary<string, HashSet<ICounter>> Path
        {
            get
            {
                using (new ReadLock(_lock, Timeout.Infinite))
                {
                    return new Dictionary<string, HashSet<ICounter>>(_path);
                }
            }
            set
            {
                using (new WriteLock(_lock, Timeout.Infinite))
                {
                    _path = value;
                }
            }
        }

        /// <summary>
        /// Registers a counter name under a path unless that name is already there, then has the
        /// monitor make counter objects for the path's set and the given type. The write lock stays
        /// held through the monitor call. Errors are logged and rethrown.
        /// </summary>
        public void AddCounter(string path, string counterName, CounterType counterType)
        {
            try
            {
                using var change = new WriteLock(_lock);
                var paths = Path;

                if (paths.TryGetValue(path, out var counters))
                {
                    var oldCounter = counters.FirstOrDefault(counter => counter.CounterName == counterName);
                    if (oldCounter == null)
                    {
                        counters.Add(new Counter { Path = path, CounterName = counterName, Type = counterType });
                    }
                    paths[path] = counters;
                }
                else
                {
                    counters = new HashSet<ICounter> { new Counter { Path = path, CounterName = counterName, Type = counterType } };
                    paths.Add(path, counters);
                }

                Path = paths;
                _monitor.MakePerfCountersForPath(path, _hostName, counters, counterType);
            }
            catch (Exception e)
            {
                Logger.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Passes a one-off set to the monitor without adding it to the map or taking the lock. For
        /// types the monitor only reads a value from, the set is used once and dropped.
        /// </summary>
        public void JustGetValue(string path, string counterName, CounterType counterType)
        {
            try
            {
                var counters = new HashSet<ICounter>();
                counters.Add(new Counter { Path = path, CounterName = counterName, Type = counterType });
                _monitor.MakePerfCountersForPath(path, _hostName, counters, counterType);
            }
            catch (Exception e)
            {
                Logger.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Single throws unless exactly one counter has this name. That error, like any other here,
        /// is logged and not rethrown, unlike in AddCounter. Removing the last counter drops the
        /// path from the map and from the monitor; otherwise the monitor rescans the path with type
        /// None.
        /// </summary>
        public void RemoveCounter(string path, string counterName)
        {
            try
            {
                using var change = new WriteLock(_lock);
                var paths = Path;
                if (paths.TryGetValue(path, out var counters))
                {
                    var counter = counters.Single(c => c.CounterName == counterName);
                    if (counter != null)
                    {
                        counters.Remove(counter);

                        if (counters.Count == 0)
                        {
                            paths.Remove(path);
                            _monitor.RemovePath(path);
                        }
                        else
                        {
                            paths[path] = counters;
                            _monitor.MakePerfCountersForPath(path, _hostName, counters, CounterType.None);
                        }
                    }
                }

                Path = paths;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e.ToString());
            }
        }

        public List<InstanceEntity> NextValue()
        {
            List<InstanceEntity> instanceEntityValue = new List<InstanceEntity>();

            try
            {
                // Repeated on each call so machines started since the last pass gain counter
                // objects.
                AddCounter("Hyper-V Dynamic Memory VM", @"Physical Memory", CounterType.Memory);
                AddCounter("Hyper-V Hypervisor Virtual Processor", @"% Total Run Time", CounterType.Cpu);
                AddCounter("Hyper-V Dynamic Memory VM", @"Guest Visible Physical Memory", CounterType.VisibleMemory);

                // Order matters. Figures are zeroed first, and Memory runs before HostMemory, so
                // VM shares are subtracted before the host reading is added. SaveArray comes last
                // to record the sums.
                _monitor.ReleaseInstanceEntity();
                _monitor.NextValueForCounter(CounterType.Memory);
                _monitor.NextValueForCounter(CounterType.Cpu);
                _monitor.NextValueForCounter(CounterType.HostMemory);
                _monitor.NextValueForCounter(CounterType.HostCpu);
                _monitor.NextValueForCounter(CounterType.VisibleMemory);
                _monitor.SaveArray();


                if (_monitor.InstanceEntityValue != null)
                {
                    // Clones each entity so later passes do not change the caller's copies. If
                    // anything fails before this assignment, the list returned is empty.
                    instanceEntityValue = _monitor.InstanceEntityValue.Values.Select(ie => ie.Clone()).ToList();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e.ToString());
            }

            return instanceEntityValue;
        }
    }
}
