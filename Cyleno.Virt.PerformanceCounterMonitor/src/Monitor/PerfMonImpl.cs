/*
 * Turns system performance counters for virtual processors, VM memory and host totals into
 * per-machine CPU and memory percentages. MakePerfCountersForPath compares a category's reported
 * instances with those seen last time, creating counter objects for new instances and disposing
 * those whose instance vanished, all kept in the PerfToken collections. A sampling pass calls
 * ReleaseInstanceEntity to zero figures, then NextValueForCounter once per type to fold readings
 * into entities keyed by machine name and into the host entity, and finally SaveArray to record
 * histories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;

using System.ComponentModel;
using Cyleno.MP.Toolkit.Logging;


namespace Cyleno.Virt.PerformanceCounterMonitor.Monitor
{
    public class PerfMonImpl : IMonitor
    {
        #region fields and ctor
        protected static readonly ILogger Logger = LoggingProvider.Instance.GetLogger(Tid<PerfMonImpl>.Instance);

        private readonly InstanceEntity _host;

        /// <summary>
        /// Shared store for the counter map, entity map, instance-name cache, category cache and
        /// failure flags. Each method reads a collection, changes it and writes it back.
        /// </summary>
        private readonly PerfToken _perfToken = new PerfToken();

        /// <summary>
        /// Divisor that spreads a virtual processor's reading over the host's logical processors.
        /// It starts at 1 and may be set from the instance count, less _Total, while it is still 1.
        /// </summary>
        private long _hostLogicalProcNumber = 1;

        private long _hostCpuCores = 1;

        /// <summary>
        /// Compared with _totalMemTotal. When they are equal, VM memory shares are subtracted from
        /// host memory and host CPU is taken as read. Otherwise VM CPU is added into host CPU, and
        /// host CPU is scaled by cores over logical processors.
        /// </summary>
        private double _hostMemTotal = double.NaN;

        private double _totalMemTotal = double.NaN;

        private double _hostCpuFrq = double.NaN;

        private string _hostName = string.Empty;

        public PerfMonImpl(long totlaCpuCount, long hostCpuCount, double hostMemory, string hostName, double totalMemTotal)
        {
            _hostLogicalProcNumber = totlaCpuCount;
            _hostCpuCores = hostCpuCount;
            _hostMemTotal = hostMemory;
            _totalMemTotal = totalMemTotal;

            _host = new InstanceEntity {Name = "HOST", Type = EntityType.Host};

            _hostName = hostName;
        }
        #endregion

        /// <summary>
        /// Zeroes the running figures of every entity and of the host so the next pass sums from
        /// scratch. Entities stay in the map and keep their histories.
        /// </summary>
        public void ReleaseInstanceEntity()
        {
            if (_perfToken.GetCollectionByType(PerfTokenTypes.InstanceEntity) is Dictionary<string, InstanceEntity> buf)
            {
                foreach (var instanceEntity in buf.Values)
                {
                    instanceEntity.Clear();
                }
                _perfToken.SetCollectionByType(PerfTokenTypes.InstanceEntity,buf);
            }

            _host?.Clear();
        }

        /// <summary>
        /// Reads every system counter of the requested type across all paths, maps each one to a
        /// machine name and folds its value into that machine's entity or the host. A failing read
        /// is logged and the loop goes on, so one vanished instance does not stop the pass.
        /// </summary>
        public void NextValueForCounter(CounterType ctype)
        {
            var paths = _perfToken.GetCollectionByType(PerfTokenTypes.Counter) as Dictionary<string, HashSet<ICounter>>;
            var instanceEntityBuff = _perfToken.GetCollectionByType(PerfTokenTypes.InstanceEntity) as Dictionary<string, InstanceEntity>;

            if (paths != null && instanceEntityBuff != null)
            {
                // Flattens the per-path sets into one sequence of system counters of this type.
                // Non-Counter entries and other types are skipped.
                var perfCounters = paths.Values.SelectMany(counters => counters.OfType<Counter>().Where(c => c != null && c.Type == ctype)).SelectMany(c => c.PerfCounter);

                foreach (var pc in perfCounters)
                {
                    try
                    {
                        if (pc != null)
                        {
                            var value = pc.NextValue();
                            var instname = GetInstname(ctype, pc);
                            var instanceEntity = GetInstanceEntity(instname, ctype, instanceEntityBuff, value);

                            // Host types return null and empty names are skipped, so only VM
                            // entities are written back; new ones are added here.
                            if (instanceEntity != null && !string.IsNullOrEmpty(instname))
                            {
                                instanceEntityBuff[instname] = instanceEntity;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine(e.ToString());
                    }
                }
                _perfToken.SetCollectionByType(PerfTokenTypes.InstanceEntity,instanceEntityBuff);
            }

          
        }

        /// <summary>
        /// Must run after a pass's NextValueForCounter calls, since it records the summed Cpu and
        /// Memory of each entity and of the host.
        /// </summary>
        public void SaveArray()
        {
            if (_perfToken.GetCollectionByType(PerfTokenTypes.InstanceEntity) is Dictionary<string, InstanceEntity> entityBuf)
            {
                foreach (var ie in entityBuf.Values)
                {
                    ie.SaveNextValues();
                }
            }

            _host.SaveNextValues();
        }

        
        /// <summary>
        /// Adds one reading into the figures for its type. It returns the entity to store, or null
        /// when the name is empty or the reading belongs to the host. Cpu and Memory readings also
        /// adjust the host entity, so the order of types within a pass matters.
        /// </summary>
        private InstanceEntity GetInstanceEntity(string instname, CounterType ctype, IDictionary<string, InstanceEntity> instanceEntityBuff, float value)
        {
            InstanceEntity instanceEntity = null;

            if (!string.IsNullOrEmpty(instname))
            {
                if (!instanceEntityBuff.TryGetValue(instname, out instanceEntity))
                {
                    instanceEntity = new InstanceEntity {Type = EntityType.VM};
                }

                instanceEntity.Name = instname;

                switch (ctype)
                {
                    case CounterType.Cpu:
                        if (_hostLogicalProcNumber > 0)
                        {
                            // Each virtual processor adds its share. For example, two processors
                            // of one VM reading 80 and 40 on 8 logical processors give 10 + 5 =
                            // 15.
                            instanceEntity.Cpu = Math.Round(instanceEntity.Cpu + value / _hostLogicalProcNumber, 1);
                        }

                        // When total and host memory differ, each virtual processor's share is
                        // also added into the host CPU, once.
                        if (Math.Abs(_totalMemTotal - _hostMemTotal) != 0 && _hostLogicalProcNumber > 0)
                        {
                            _host.Cpu = Math.Round(_host.Cpu + value / _hostLogicalProcNumber, 1);
                        }

                        instanceEntity.CpuCount += 1;
                        break;
                    case CounterType.Memory:
                        if (_hostMemTotal > 0)
                        {
                            // Percentage of total memory. For example, a reading of 2048 with a
                            // total of 16 gives 2048 / 16384 * 100 = 12.5. The value is assigned,
                            // so a second reading for the same machine replaces the first.
                            instanceEntity.Memory = Math.Round(value / (_totalMemTotal * 1024) * 100, 1);
                        }

                        if (Math.Abs(_totalMemTotal - _hostMemTotal) == 0)
                        {
                            // Host memory starts at zero each pass, so each VM share is subtracted
                            // first and the later HostMemory reading is added on top.
                            _host.Memory = Math.Round(_host.Memory - instanceEntity.Memory, 1);
                        }
                        break;
                    case CounterType.VisibleMemory:
                         instanceEntity.VisibleMemory = Math.Round(value / 1024f, 1);
                        break;

                    case CounterType.HostMemory:
                        instanceEntity = null;
                        // Used host memory as a share of the total. With host and total both 16
                        // and a reading of 4096: (16384 - 4096) / 16384 * 100 = 75.
                        _host.Memory = Math.Round(_host.Memory + (_hostMemTotal * 1024 - value) / (_totalMemTotal * 1024) * 100, 1);
                        break;

                    case CounterType.HostCpu:
                        instanceEntity = null;

                        if (Math.Abs(_totalMemTotal - _hostMemTotal) != 0)
                        {
                            // For example, a reading of 50 with 4 cores and 8 logical processors
                            // adds 25.
                            _host.Cpu = Math.Round(_host.Cpu + value * _hostCpuCores / _hostLogicalProcNumber, 1);
                        }
                        else
                        {
                            _host.Cpu = Math.Round(_host.Cpu + value, 1);
                        }
                        break;
                }
            }

            return instanceEntity;
        }

        /// <summary>
        /// For Cpu, the instance name is cut at the last ':Hv VP' marker, and any '#' suffix after
        /// the marker is kept, so 'vm:Hv VP 0#1' becomes 'vm#1'. A name without the marker, or with
        /// it at the start, yields an empty name, which callers skip.
        /// </summary>
        private string GetInstname(CounterType ctype, PerformanceCounter pf)
        {
            string instname = "";

            if (ctype == CounterType.Cpu)
            {
                if (pf.InstanceName.LastIndexOf(":Hv VP", System.StringComparison.Ordinal) > 0)
                {
                    instname = pf.InstanceName.Remove(pf.InstanceName.LastIndexOf(":Hv VP", System.StringComparison.Ordinal));
                    if (pf.InstanceName.Substring(pf.InstanceName.LastIndexOf(":Hv VP", System.StringComparison.Ordinal)).Contains("#"))
                    {
                        instname += pf.InstanceName.Substring(pf.InstanceName.LastIndexOf("#", System.StringComparison.Ordinal));
                    }
                }
            }
            else
            {
                instname = pf.InstanceName;
            }

            return instname;
        }

        /// <summary>
        /// Brings the counter objects for one category and type in line with the instances the
        /// machine reports. The cached name set splits current names into new and existing, and
        /// cached names no longer reported count as removed. Only new instances get counter
        /// objects; PutResult merges them and disposes those of removed instances. With an empty
        /// machine name or no cache, only PutResult runs, with nothing new or removed.
        /// </summary>
        public void MakePerfCountersForPath(string categoryName, string machineName, HashSet<ICounter> counters, CounterType ctype)
        {
            HashSet<ICounter> newCounters = new HashSet<ICounter>();
            HashSet<string> newInstanceNames = new HashSet<string>();
            HashSet<string> existingInstanceNames = new HashSet<string>();
            HashSet<string> removedInstanceNames = new HashSet<string>();
            var categoriesInstances = _perfToken.GetCollectionByType(PerfTokenTypes.Instanc) as Dictionary<string, HashSet<string>>;

            if (!string.IsNullOrEmpty(machineName) && categoriesInstances != null)
            {
                // The cache key joins category and type name, so one category is tracked
                // separately for each type.
                if (!categoriesInstances.ContainsKey(categoryName + ctype))
                {
                    categoriesInstances[categoryName + ctype] = new HashSet<string>();
                }

                var instanceNames = new HashSet<string>(InstanceNames(categoryName, ctype.ToString(), machineName));

                foreach (var name in instanceNames)
                {
                    if (categoriesInstances[categoryName + ctype].Contains(name))
                    {
                        existingInstanceNames.Add(name);
                    }
                    else
                    {
                        newInstanceNames.Add(name);
                    }
                }

                foreach (var name in categoriesInstances[categoryName + ctype].Where(name => !instanceNames.Contains(name)))
                {
                    removedInstanceNames.Add(name);
                }

                switch (ctype)
                {
                    case CounterType.HostCpu:
                        AddTotalCounter(categoryName, machineName, counters, ctype, newCounters, newInstanceNames);
                        // For example, 9 instances including _Total give 8. This only counts names
                        // new in this call.
                        if (_hostLogicalProcNumber == 1)
                        {
                            _hostLogicalProcNumber = newInstanceNames.Count - 1;
                        }
                        break;

                    case CounterType.HostMemory:
                        AddTotalCounter(categoryName, machineName, counters, ctype, newCounters, newInstanceNames);
                        break;

                    // These three cases return before the name cache is saved and before
                    // PutResult. Nothing is stored, and every call treats all instances as new.
                    case CounterType.HostTotalMemory:
                        _hostMemTotal = JustGetValueFromTotal(categoryName, machineName, counters, ctype, newInstanceNames) / 1024;
                        return;

                    case CounterType.HostCpuFrq:
                        _hostCpuFrq = JustGetValueFromTotal(categoryName, machineName, counters, ctype, newInstanceNames);
                        return;

                    case CounterType.HostCpuCores:
                        _hostCpuCores = newInstanceNames.Count - 1;
                        return;

                    default:
                        var getCounter = from counter in counters.OfType<Counter>().Where(counter => counter != null && counter.Type == ctype) select counter;
                        foreach (var counter in getCounter)
                        {
                            counter.PerfCounter = counter.PerfCounter ?? new HashSet<PerformanceCounter>();

                            foreach (var instanceName in newInstanceNames)
                            {
                                // One system counter is made per new instance. The same Counter is
                                // added to newCounters once per instance, and the set keeps it
                                // once.
                                var performanceCounter = new PerformanceCounter(categoryName, counter.CounterName, instanceName, machineName)
                                {
                                    MachineName = machineName
                                };

                                counter.PerfCounter.Add(performanceCounter);
                                newCounters.Add(counter);
                            }
                        }

                        break;
                }

                // Replacing the cached set with the current names makes the next call see only
                // later additions and removals.
                categoriesInstances[categoryName + ctype] = new HashSet<string>(instanceNames);
                _perfToken.SetCollectionByType(PerfTokenTypes.Instanc, categoriesInstances);
            }

            PutResult(categoryName, ctype, newCounters, removedInstanceNames);
        }

        /// <summary>
        /// Reads one value from the _Total instance through a short-lived counter that is disposed
        /// at once. It returns NaN when no Counter of this type exists; with several, the last
        /// reading wins. The counter name comes from the first Counter in the set.
        /// </summary>
        private static float JustGetValueFromTotal(string categoryName, string machineName, HashSet<ICounter> counters, CounterType ctype, IEnumerable<string> newInstanceNames)
        {
            var val = float.NaN;
            var total = newInstanceNames.FirstOrDefault(v => v == "_Total");

            var counter = counters.OfType<Counter>().FirstOrDefault();
            if (counter != null)
            {
                var getCounter = from c in counters.OfType<Counter>().Where(c => c != null && c.Type == ctype) select c;
                foreach (var c in getCounter)
                {
                    c.PerfCounter = c.PerfCounter ?? new HashSet<PerformanceCounter>();

                    using var performanceCounter = new PerformanceCounter(categoryName, counter.CounterName, total, machineName) {MachineName = machineName};
                    val =  performanceCounter.NextValue();
                }
            }

            return val;
        }

        /// <summary>
        /// Attaches a _Total counter to each Counter of this type, but only when _Total is among
        /// the names new in this call, so it is made once per category and type. A creation failure
        /// is rethrown with a Perfmon error prefix.
        /// </summary>
        private static void AddTotalCounter(string categoryName, string machineName, HashSet<ICounter> counters, CounterType ctype, HashSet<ICounter> nCounters, IEnumerable<string> newInstanceNames)
        {
            var total = newInstanceNames.FirstOrDefault(v => v == "_Total");

            var counter = counters.OfType<Counter>().FirstOrDefault();
            if (counter != null && total != null)
            {
                var getCounter = from c in counters.OfType<Counter>().Where(c => c != null && c.Type == ctype) select c;
                foreach (var c in getCounter)
                {
                    c.PerfCounter = c.PerfCounter ?? new HashSet<PerformanceCounter>();

                    PerformanceCounter performanceCounter;
                    try
                    {
                        performanceCounter = new PerformanceCounter(categoryName, counter.CounterName, total, machineName) { MachineName = machineName };
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Perfmon error: " + e.Message);
                    }

                    c.PerfCounter.Add(performanceCounter);
                    nCounters.Add(c);
                }
            }
        }

        /// <summary>
        /// A category not yet in the map gets the given set itself. Otherwise, counters of this
        /// type are added, and counters for removed instances are taken out and disposed. For
        /// Memory, removed names also drop their entities, which share those names as keys.
        /// </summary>
        private void PutResult(string categoryName, CounterType ctype, HashSet<ICounter> nCounters, ICollection<string> removedInstanceNames)
        {
            var tmCounters = _perfToken.GetCollectionByType(PerfTokenTypes.Counter) as Dictionary<string, HashSet<ICounter>>;
            if (tmCounters != null)
            {
                if (!tmCounters.ContainsKey(categoryName))
                {
                    tmCounters[categoryName] = nCounters;
                }
                else
                {
                    foreach (var counter in nCounters.Where(counter => counter.Type == ctype))
                    {
                        tmCounters[categoryName].Add(counter);
                    }

                    if (removedInstanceNames.Count > 0)
                    {
                        foreach (var counter in tmCounters[categoryName].OfType<Counter>().Where(counter => counter != null && counter.Type == ctype))
                        {
                            // Iterates a copy because items are removed from the set inside the
                            // loop.
                            foreach (var performanceCounter in new HashSet<PerformanceCounter>(counter.PerfCounter).Where(pc => removedInstanceNames.Contains(pc.InstanceName)))
                            {
                                counter.PerfCounter.Remove(performanceCounter);
                                performanceCounter.Dispose();
                            }
                        }
                    }
                }
            }

            _perfToken.SetCollectionByType(PerfTokenTypes.Counter, tmCounters);

            if (ctype == CounterType.Memory)
            {
                var ieBuf = _perfToken.GetCollectionByType(PerfTokenTypes.InstanceEntity) as Dictionary<string, InstanceEntity>;
                if (ieBuf != null)
                {
                    foreach (var name in removedInstanceNames)
                    {
                        ieBuf.Remove(name);
                    }
                }
                _perfToken.SetCollectionByType(PerfTokenTypes.InstanceEntity, ieBuf);
            }
        }

        /// <summary>
        /// Caches the category object under category plus type. It looks the category up again when
        /// it is not cached or the last attempt failed. A non-Win32 failure marks the attempt
        /// failed and rethrows; the flags are written back in finally. An unknown category gives no
        /// names.
        /// </summary>
        private IEnumerable<string> InstanceNames(string categoryName, string ctype, string machineName)
        {
            var instanceFailedBuff = _perfToken.GetCollectionByType(PerfTokenTypes.InstanceFailed) as Dictionary<string, bool>;
            var categoryBuf = _perfToken.GetCollectionByType(PerfTokenTypes.Category) as Dictionary<string, PerformanceCounterCategory>;

            if (categoryBuf != null && instanceFailedBuff != null)
            {
                try
                {
                    if (!categoryBuf.ContainsKey(categoryName + ctype) || instanceFailedBuff[categoryName + ctype])
                    {
                        categoryBuf[categoryName + ctype] = PerformanceCounterCategory.GetCategories(machineName).FirstOrDefault(c => c.CategoryName == categoryName);
                    }

                    instanceFailedBuff[categoryName + ctype] = false;
                    _perfToken.SetCollectionByType(PerfTokenTypes.Category, categoryBuf);
                    return categoryBuf[categoryName + ctype] != null ? categoryBuf[categoryName + ctype].GetInstanceNames() : new string[0];
                }
                catch (Win32Exception e)
                {
                    Logger.WriteLine(e.ToString());

                    var errorCode = e.NativeErrorCode;
                    // Code 5 becomes an access-denied message naming the host and the current
                    // Windows user. Other Win32 codes are rethrown as they are, leaving the failed
                    // flag unchanged.
                    switch (errorCode)
                    {
                        case 5:
                            var user = WindowsIdentity.GetCurrent();
                            throw new System.Exception($"Access denied to {_hostName}. User {user?.Name} requires membership of Performance Log Users local group on the {_hostName}");
                        default:
                            throw;
                    }
                }
                catch (System.Exception e)
                {
                    Logger.WriteLine(e.ToString());
                    instanceFailedBuff[categoryName + ctype] = true;
                    throw;
                }
                finally
                {
                    _perfToken.SetCollectionByType(PerfTokenTypes.InstanceFailed, instanceFailedBuff);
                }
            }

            return new string[0];
        }

        public void RemovePath(string categoryName)
        {         
            _perfToken.RemovePath(categoryName);
        }

        #region properties

        /// <summary>
        /// Adds the host entry to a copy of the map, so each read shows it once and the stored map
        /// never holds it; only a machine already named HOST puts it under a count-prefixed key.
        /// </summary>
        public Dictionary<string, InstanceEntity> InstanceEntityValue
        {
            get
            {
                var buf = _perfToken.GetCollectionByType(PerfTokenTypes.InstanceEntity) as Dictionary<string, InstanceEntity>;
                if (buf != null)
                {
                    try
                    {
                        if (!buf.ContainsKey(_host.Name))
                        {
                            buf.Add(_host.Name, _host);
                        }
                        else
                        {
                            // For example, a map of three entries that already holds HOST adds it
                            // again as '3:HOST'. An Add failure is logged and the map is returned
                            // anyway.
                            buf.Add($"{buf.Count}:{_host.Name}", _host);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.WriteLine(e.ToString());
                    }
                }

                return buf;
            }
        }

        public InstanceEntity Host => _host;

        public long HostLogicalCoresNumber => _hostLogicalProcNumber;

        public long HostCpuCores => _hostCpuCores;

        public double HostCpuFrq => _hostCpuFrq;

        public double HostMemory => _hostMemTotal;

        #endregion
    }
}
