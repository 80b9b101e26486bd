/*
 * Runs a list of tasks in order on the Worker thread, posts TaskFinished with each completed task
 * to the captured context, then finishes through base.DoWork.
 */
using System.Collections.Generic;

namespace PelteMex.Core
{
    public class ThreadedTaskWorker : Worker
    {
        private List<Task> _taskList;

        public delegate void TaskFinishedHandler(Task task);
        public event TaskFinishedHandler TaskFinished;
        private int _sleepTime;

        public ThreadedTaskWorker(List<Task> taskList, System.Threading.ThreadPriority threadPriority, int sleepTime) : base(threadPriority)
        {
            _taskList = taskList;
            _sleepTime = sleepTime;
        }

        protected override void DoWork()
        {
            for (int i = 0; i < _taskList.Count; i++)
            {
                // Abort is checked before and after each task: a running task completes, but its
                // TaskFinished is not posted and an aborted run never raises WorkFinished.
                if (this.Aborted)
                    return;

                _taskList[i].DoTask();

                if (this.Aborted)
                    return;

                if (TaskFinished != null && SyncContext != null)
                {
                    SyncContext.Post(new System.Threading.SendOrPostCallback( delegate(object state)
                        {
                            TaskFinishedHandler handler = TaskFinished;
                            if (handler != null)
                                handler((Task)state);
                        }), _taskList[i]);

                    // The sleep happens only after a TaskFinished post, so tasks run back to back
                    // when nobody listens.
                    if (_sleepTime != 0)
                        System.Threading.Thread.Sleep(_sleepTime);
                }
            }

            base.DoWork();
        }
    }
}
