/*
 * Base for work run on its own dedicated thread, with progress and completion events posted to the
 * synchronization context captured at construction. Subclasses override DoWork, poll Aborted to
 * stop early, report through SendWorkUpdateEvent and end with base.DoWork, which sets Finished and
 * posts WorkFinished. Start can be called only once, because a Thread cannot be restarted.
 */
using System.Threading;

namespace PelteMex.Core
{
    public class Worker
    {
        private SynchronizationContext _SyncContext;
        private Thread _workerThread;
        private volatile bool _bAbort = false; //so access to these values doesn't need to be synchronized.
        private volatile bool _finsished = false;

        public delegate void WorkDoneHandler();
        public event WorkDoneHandler WorkFinished;

        public delegate void WorkUpdateHandler(string status, int percentage);
        public event WorkUpdateHandler WorkUpdate;

        protected SynchronizationContext SyncContext { get { return _SyncContext; } }
        protected Thread WorkerThread { get { return _workerThread; } }
        public bool Aborted { get { return _bAbort; } }
        public bool Finished { get { return _finsished; } }

        public Worker(System.Threading.ThreadPriority priority)
        {
            // Captured on the constructing thread; if that thread has no context, no events are
            // posted.
            _SyncContext = SynchronizationContext.Current;
            _workerThread = new Thread(new ThreadStart(DoWork));
            _workerThread.Priority = priority;
        }

        public void Start()
        {
            _finsished = false;
            _workerThread.Start();
        }

        public void Abort()
        {
            _bAbort = true;
            // Only sets a flag and waits up to 5000 ms for DoWork to notice it; the thread is not
            // stopped and may still run after the wait ends.
            _workerThread.Join(5000);
        }

        protected virtual void DoWork()
        {
            _finsished = true;
            SendWorkDoneEvent();
        }

        protected void SendWorkDoneEvent()
        {
           if (WorkFinished != null && _SyncContext != null)
           {
              _SyncContext.Post(new System.Threading.SendOrPostCallback(delegate(object state)
              {
                  // The event is read again inside the posted callback, so a handler removed
                  // before the callback runs is not called.
                  WorkDoneHandler handler = WorkFinished;
                  if (handler != null)
                      handler();
              }), null);
           }
        }

        protected void SendWorkUpdateEvent(string status, int percentage)
        {
            if (WorkUpdate != null && _SyncContext != null)
            {
                _SyncContext.Post(new System.Threading.SendOrPostCallback(delegate(object state)
                {
                    WorkUpdateHandler handler = WorkUpdate;
                    if (handler != null)
                        handler(status, percentage);
                }), null);
            }
        }
    }
}
