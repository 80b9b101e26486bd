/*
 * Wraps Monitor enter and exit on a given object, and a null object makes both no-ops. Unlock
 * releases once and then forgets the object, so later calls on that instance do nothing.
 * SyncAutoLock locks when constructed and unlocks when disposed.
 */
using System;


using System.Threading;

namespace PelteMex.Core
{
    public class SyncLock
    {
        private object _lockOnObject;

        private SyncLock() { }
        public SyncLock(object lockOnObject)
        {
            _lockOnObject = lockOnObject;
        }
        public void Lock()
        {
            if (_lockOnObject != null)
                Monitor.Enter(_lockOnObject);
        }
        public void Unlock()
        {
            if (_lockOnObject != null)
            {
                Monitor.Exit(_lockOnObject); _lockOnObject = null;
            }
        }
    }

    public class SyncAutoLock : SyncLock, IDisposable
    {
        public SyncAutoLock(object lockOnObject) : base(lockOnObject) { Lock();}
        void IDisposable.Dispose() { Unlock(); }
    }
}
