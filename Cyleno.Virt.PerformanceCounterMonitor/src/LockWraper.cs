using System;
using System.Threading;


namespace Cyleno.Virt.PerformanceCounterMonitor
{

    /// <summary>
    /// Base for using-scoped locks: the lock is taken in the constructor and released in Dispose,
    /// so each instance must be disposed exactly once.
    /// </summary>
    public abstract class LockWraper : IDisposable
    {
        protected ReaderWriterLockSlim _lock;
         public abstract void Dispose();
        public LockWraper(ReaderWriterLockSlim inLock)
        {
            _lock = inLock;
        }
    }

    /// <summary>
    ///     Implements lock for read. Usage:
    ///     using(ReadLock re = new ReadLock(_lock, Timeout.Infinite)){}
    /// </summary>
    public class ReadLock : LockWraper
    {
        /// <summary>
        /// If acquiring throws, no object is created and Dispose never runs, so no lock is left
        /// held.
        /// </summary>
        public ReadLock(ReaderWriterLockSlim inlock, int timeout = Timeout.Infinite) : base(inlock)
        {
            Lock.ReadLock(inlock, timeout);           
        }

        public override void Dispose()
        {
            Lock.DisposeReadLock(_lock);
        }
    }

    /// <summary>
    ///     Implements lock for put/change arrow. Usage:
    ///     using(WriteLock re = new WriteLock(_lock, Timeout.Infinite)){}
    /// </summary>
    public class WriteLock : LockWraper
    {
        public WriteLock(ReaderWriterLockSlim inlock, int timeout = Timeout.Infinite) : base(inlock)
        {
            Lock.WriteLock(inlock, timeout);
        }

        public override void Dispose()
        {
            Lock.DisposeWriteLock(_lock);
        }
    }
}
