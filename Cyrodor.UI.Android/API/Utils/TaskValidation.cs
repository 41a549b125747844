/*
 * Rethrows a faulted task's error on the Android main thread.
 */
using System.Threading.Tasks;

using Android.OS;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Task validation.
    /// </summary>
    public static class TaskValidation
    {
        /// <summary>
        /// Checks if task faulted.
        /// </summary>
        /// <param name="task">Task.</param>
        public static void CheckIfTaskFaulted(Task task)
        {
            if (task.IsFaulted)
            {
                using (var handler = new Handler(Looper.MainLooper))
                {
                    // Throwing inside the posted action raises the error on the main looper, with
                    // the task's AggregateException as inner exception; tasks that have not
                    // faulted are ignored.
                    handler.Post(() => { throw new TaskCanceledException("An exception occured during Task.Factory.StartNew()", task.Exception); });
                }
            }
        }
    }
}
