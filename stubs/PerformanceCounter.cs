// Stand-in for a Hyper-V host's performance counters: System.Diagnostics.PerformanceCounter reads
// Windows' counters only. A host's counters are the text file "<machineName>.counters" in the
// current folder, one counter a line: category|counter|instance|value, with the instance empty
// for a single-instance category. The file is read afresh at each call, so a changed file is a
// changed host; no file means the host cannot be reached.
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Diagnostics
{
    public sealed class PerformanceCounterCategory
    {
        private readonly string _machineName;

        private PerformanceCounterCategory(string categoryName, string machineName)
        {
            CategoryName = categoryName;
            _machineName = machineName;
        }

        public string CategoryName { get; }

        public static PerformanceCounterCategory[] GetCategories(string machineName)
        {
            return ReadHost(machineName).Select(f => f[0]).Distinct()
                .Select(c => new PerformanceCounterCategory(c, machineName)).ToArray();
        }

        public string[] GetInstanceNames()
        {
            return ReadHost(_machineName).Where(f => f[0] == CategoryName && f[2].Length > 0)
                .Select(f => f[2]).Distinct().ToArray();
        }

        internal static string[][] ReadHost(string machineName)
        {
            var path = machineName + ".counters";
            if (!File.Exists(path))
            {
                throw new InvalidOperationException($"Couldn't connect to machine {machineName}.");
            }

            return File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Split('|')).ToArray();
        }
    }

    public sealed class PerformanceCounter : IDisposable
    {
        private readonly string _categoryName;

        private readonly string _counterName;

        public PerformanceCounter(string categoryName, string counterName, string instanceName, string machineName)
        {
            _categoryName = categoryName;
            _counterName = counterName;
            InstanceName = instanceName ?? throw new ArgumentNullException(nameof(instanceName));
            MachineName = machineName;
        }

        public string MachineName { get; set; }

        public string InstanceName { get; }

        public float NextValue()
        {
            var fields = PerformanceCounterCategory.ReadHost(MachineName)
                .FirstOrDefault(f => f[0] == _categoryName && f[1] == _counterName && f[2] == InstanceName);
            if (fields == null)
            {
                throw new InvalidOperationException(
                    $"Counter {_counterName} of instance {InstanceName} is not in category {_categoryName} on {MachineName}.");
            }

            return float.Parse(fields[3], CultureInfo.InvariantCulture);
        }

        // Nothing to release: each reading opens the host's file afresh.
        public void Dispose()
        {
        }
    }
}
