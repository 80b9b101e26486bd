/*
 * Runs a callback on a thread-pool thread and then sets a caller-supplied wait handle, so the
 * caller can block on that handle until the work is done.
 */
using System;
using System.Threading;

namespace PelteMex.Core
{
    public static class ThreadPoolWithWait
    {
        struct Job
        {
            public WaitCallback _proc;
            public EventWaitHandle _eventWait;
            public Object _parms;
        }

        public static void Run(WaitCallback proc, Object parms, EventWaitHandle eventWait)
        {
            Job job = new Job();
            job._proc = proc;
            job._parms = parms;
            job._eventWait = eventWait;

            ThreadPool.QueueUserWorkItem(new WaitCallback(ExeWithEvent), job);
        }

        private static void ExeWithEvent(Object thing)
        {
            Job job = (Job)thing;
            job._proc(job._parms);
            // Set runs only after proc returns normally; an exception from proc skips it.
            job._eventWait.Set();
        }
    }
}
