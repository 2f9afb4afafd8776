using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

#nullable enable

namespace Azure.Core.Pipeline
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// This is a hardened way of extracting the result of a task when you know that it has already completed.
        /// If the task did not complete successfully for some reason, the original exception will be thrown instead
        /// of wrapped in an <see cref="System.AggregateException"/>.
        /// </summary>
        /// <param name="task">The task to get the result of.</param>
        /// <typeparam name="T">The type of the value returned by the task.</typeparam>
        [SuppressMessage("Usage", "PS0018:A task-returning method should have a CancellationToken parameter unless it has a parameter implementing ISyncAsyncCancellationSource", Justification = "Forward compatibility")]
        public static T EnsureCompleted<T>(this ValueTask<T> task)
        {
            // Call only on an already completed task. GetResult rethrows the task's own exception
            // rather than an AggregateException.
            return task.GetAwaiter().GetResult();
        }
    }
}
