/*
 * Static helpers that enter and leave a ReaderWriterLockSlim for the ReadLock and WriteLock
 * wrappers.
 */
using System;
using System.Threading;


namespace Cyleno.Virt.PerformanceCounterMonitor
{
    public static class Lock
    {
        public static void ReadLock(ReaderWriterLockSlim inlock, int timeout)
        {
            var enter = false;
            while (!enter)
            {
                // A positive timeout that expires throws. Timeout.Infinite blocks until entry,
                // ending the loop on the first pass. A zero timeout keeps retrying without
                // waiting.
                enter = inlock.TryEnterReadLock(timeout);
                if (!enter && timeout > 0)
                {
                    throw new Exception("TryEnterReadLock timeout.");
                }
            }
        }

        public static void DisposeReadLock(ReaderWriterLockSlim inlock)
        {
            inlock.ExitReadLock();           
        }

        public static void WriteLock(ReaderWriterLockSlim inlock, int timeout)
        {
            var enter = false;
            while (!enter)
            {
                enter = inlock.TryEnterWriteLock(timeout);
                if (!enter && timeout > 0)
                {
                    throw new Exception("TryEnterWriteLock timeout.");
                }
            }
        }

        public static void DisposeWriteLock(ReaderWriterLockSlim inlock)
        {
            inlock.ExitWriteLock(); 
        }

        /// <summary>
        /// Exits write mode, then read mode, so the calling thread must hold both or an exit
        /// throws.
        /// </summary>
        public static void DisposeAllLock(ReaderWriterLockSlim inlock)
        {
            DisposeWriteLock(inlock);
            DisposeReadLock(inlock);
        }
    }
}
