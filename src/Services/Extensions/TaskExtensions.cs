/*
 * Awaits a task inside an async void method so callers can start it without waiting; an exception
 * from the task is rethrown there rather than returned.
 */
using System;
using System.Threading.Tasks;

namespace PelteMex.Services.Extensions
{
    public static class TaskExtensions
    {
        public static async void DoNotWait( this Task task )
        {
            try
            {
                await task;
            }
            catch ( Exception )
            {
                throw;
            }
        }
    }
}
