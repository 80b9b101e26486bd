/*
 * Abstract unit of work whose DoTask ThreadedTaskWorker calls for each listed task.
 */
namespace PelteMex.Core
{
    public abstract class Task
    {
        public abstract void DoTask();
    }
}
