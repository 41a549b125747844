using System;
using System.Threading.Tasks;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Runs actions on thread-pool tasks, either each on its own or one after another in the order
    /// queued.
    /// </summary>
    public class TaskHelper
    {
        /// <summary>
        /// When set, receives every finished task, so the owner can report the faulted ones.
        /// </summary>
        public Action<Task> ExceptionValidationFunction { get; set; }

        /// <summary>
        /// Runs the action after every action queued before it has finished, failed or not.
        /// </summary>
        public void QueueAction(Action action)
        {
            Task task;
            lock (sync)
            {
                lastQueuedTask = lastQueuedTask.ContinueWith(previous => action(), TaskScheduler.Default);
                task = lastQueuedTask;
            }

            Validate(task);
        }

        /// <summary>
        /// Runs the action in the background at once.
        /// </summary>
        public void RunAction(Action action)
        {
            Validate(Task.Run(action));
        }

        private void Validate(Task task)
        {
            Action<Task> validation = ExceptionValidationFunction;
            if (validation != null)
            {
                task.ContinueWith(validation, TaskScheduler.Default);
            }
        }

        private readonly object sync = new object();
        private Task lastQueuedTask = Task.CompletedTask;
    }
}
