/*
 * Holds five string-keyed dictionaries of monitoring state behind one reader-writer lock:
 * instances, a flag per key, counters, per-instance results and performance counter categories.
 * Callers pick one with a PerfTokenTypes value. GetCollectionByType hands back a copy taken under
 * a read lock, and SetCollectionByType swaps in a whole dictionary under a write lock. RemovePath
 * is the only member that edits a stored dictionary in place, so outside code changes state by
 * fetching a copy, editing it and setting it back.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

#pragma warning disable 1591

namespace Cyleno.Virt.PerformanceCounterMonitor.Monitor
{
    public class PerfToken
    {
        #region Properties
        /// <summary>
        /// NoRecursion makes a thread that already holds this lock unable to take it again, so
        /// these members must not be called from code running while the same thread holds it.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        private Dictionary<string, HashSet<string>> _instances = new Dictionary<string, HashSet<string>>();
        private Dictionary<string, bool> _instanceFailed = new Dictionary<string, bool>();
        private Dictionary<string, HashSet<ICounter>> _counters = new Dictionary<string, HashSet<ICounter>>();
        private Dictionary<string, InstanceEntity> _instanceEntity = new Dictionary<string, InstanceEntity>();
        private Dictionary<string, PerformanceCounterCategory> _category = new Dictionary<string, PerformanceCounterCategory>();

        /// <summary>
        /// The getter returns a shallow copy, so adding or removing keys on it leaves the stored
        /// dictionary alone, but the values are not cloned. The setter stores the given reference
        /// as is, so later edits to that dictionary by the caller show up here.
        /// </summary>
        private Dictionary<string, InstanceEntity> InstanceEntityValue
        {
            get
            {
                return new Dictionary<string, InstanceEntity>(_instanceEntity);
            }
            set
            {
                _instanceEntity = value;
            }
        }

        /// <summary>
        /// The inner HashSet objects are shared between a fetched copy and the stored dictionary,
        /// so adding to one of them through the copy changes stored state without any lock.
        /// </summary>
        private Dictionary<string, HashSet<ICounter>> Counters
        {
            get
            {
                return new Dictionary<string, HashSet<ICounter>>(_counters);
            }
            set
            {
                _counters = value;
            }
        }

        private Dictionary<string, PerformanceCounterCategory> Category
        {
            get
            {
                return new Dictionary<string, PerformanceCounterCategory>(_category);
            }
            set
            {
                _category = value;
            }
        }

        private Dictionary<string, bool> InstanceFailed
        {
            get
            {
                return new Dictionary<string, bool>(_instanceFailed);
            }
            set
            {
                _instanceFailed = value;
            }
        }

        private Dictionary<string, HashSet<string>> Instances
        {
            get
            {
                return new Dictionary<string, HashSet<string>>(_instances);
            }
            set
            {
                _instances = value;
            }
        }
        #endregion

        /// <summary>
        /// Removes only the counters entry for this key; any category, instance, flag or result
        /// entries under the same key are kept.
        /// </summary>
        public void RemovePath(string categoryName)
        {
            using (new WriteLock(_lock))
            {
                _counters.Remove(categoryName);
            }
        }

        /// <summary>
        /// Returns a copy of the chosen collection taken under the read lock; a tokenType matching
        /// no case yields a plain new object, which no dictionary cast accepts.
        /// </summary>
        public object GetCollectionByType(PerfTokenTypes tokenType)
        {
            object result = new object();
            using (new ReadLock(_lock))
            {
                switch (tokenType)
                {
                    case PerfTokenTypes.Category:
                        result = Category;
                        break;
                    case PerfTokenTypes.Counter:
                        result = Counters;
                        break;
                    case PerfTokenTypes.Instanc:
                        result = Instances;
                        break;
                    case PerfTokenTypes.InstanceEntity:
                        result = InstanceEntityValue;
                        break;
                    case PerfTokenTypes.InstanceFailed:
                        result = InstanceFailed;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// A null value is ignored and the stored collection stays as it was. Otherwise value must
        /// be the dictionary type of the chosen collection, or the cast throws InvalidCastException
        /// before anything is replaced.
        /// </summary>
        public void SetCollectionByType(PerfTokenTypes tokenType, object value)
        {
            if (value != null)
            {
                using (new WriteLock(_lock))
                {
                    switch (tokenType)
                    {
                        case PerfTokenTypes.Category:
                            Category = (Dictionary<string, PerformanceCounterCategory>)value;
                            break;
                        case PerfTokenTypes.Counter:
                            Counters = (Dictionary<string, HashSet<ICounter>>)value;
                            break;
                        case PerfTokenTypes.Instanc:
                            Instances = (Dictionary<string, HashSet<string>>)value;
                            break;
                        case PerfTokenTypes.InstanceEntity:
                            InstanceEntityValue = (Dictionary<string, InstanceEntity>)value;
                            break;
                        case PerfTokenTypes.InstanceFailed:
                            InstanceFailed = (Dictionary<string, bool>)value;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
