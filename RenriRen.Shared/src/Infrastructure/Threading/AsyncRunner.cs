/*
 * Attaches a continuation that runs only if the given task faults. It calls onError when one is
 * supplied and otherwise does nothing, and it never waits for the task.
 */
using System;
using System.Threading.Tasks;

namespace RenriRen.Shared.Infrastructure.Threading
{
    public class AsyncRunner
    {
        public static void Run(Task task, Action<Task> onError = null)
        {
            if (onError == null)
            {
                task.ContinueWith(continueTask => { }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                task.ContinueWith(onError, TaskContinuationOptions.OnlyOnFaulted);
            }
        }
    }
}
