namespace FenraVel.Common.PCL.Common.Helpers
{
    using System;
    using System.Threading.Tasks;

    using FenraVel.Contracts.Services.Dispatcher;

    /// <summary>
    /// Extension methods over the dispatcher.
    /// </summary>
    public static class DispatcherTaskExtensions
    {
        #region Extension Methods

        /// <summary>
        /// Runs a action on the UI thread.
        /// </summary>
        /// <typeparam name="T">The type to return.</typeparam>
        /// <param name="dispatcher">The running dispatcher.</param>
        /// <param name="func">The function.</param>
        /// <returns>A task whose result is the generic type.</returns>
        /// <seealso cref="Task"/>
        public static Task<T> RunTaskOnUiAsync<T>(this IDispatcherService dispatcher, Func<Task<T>> func)
        {
            // Check the access of the UI thread
            if (dispatcher.CheckAccess())
            {
                // If the thread is the UI thread, run the function straight away
                return func();
            }

            // Create a task completion source in order to return it later
            var tcs = new TaskCompletionSource<T>();

            // Invoke the function in the UI thread
            dispatcher.BeginInvoke(async () =>
                {
                    // Catching here is what passes an error back. Without the catch, a failure
                    // would never reach tcs and the returned task would stay incomplete forever.
                    // This also covers func throwing before it returns a task.
                    try
                    {
                        // Await the result
                        var result = await func().ConfigureAwait(false);

                        // Set the result
                        tcs.SetResult(result);
                    }
                    catch (Exception ex)
                    {
                        // Alert the task result of the exception
                        tcs.SetException(ex);
                    }
                });

            // Return the task result (not yet complete)
            return tcs.Task;
        }

        /// <summary>
        /// Runs a function on the UI thread.
        /// </summary>
        /// <param name="dispatcher">The running dispatcher.</param>
        /// <param name="func">The function.</param>
        /// <returns>A task.</returns>
        /// <seealso cref="Task"/>
        public static Task RunTaskOnUiAsync(this IDispatcherService dispatcher, Func<Task> func)
        {
            return dispatcher.RunTaskOnUiAsync(async () =>
                {
                    // Code after this await may resume off the UI thread. That is acceptable
                    // because nothing after it touches the UI.
                    await func().ConfigureAwait(false);
                    // This value is a placeholder so the generic overload can be reused. The
                    // caller only sees it as a plain Task, so the value is never read.
                    return false;
                });
        }

        /// <summary>
        /// Executes an action asynchronously in the ui thread.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="action">The action.</param>
        public static Task RunActionOnUiAsync(this IDispatcherService dispatcher, Action action)
        {
            return dispatcher.RunTaskOnUiAsync(async () =>
                {
                    // The action runs synchronously inside the async lambda. If it throws, the
                    // error becomes a faulted task instead of escaping, even when the call runs
                    // inline on the UI thread.
                    action();
                    // This is the same placeholder result as above, and it is discarded by the
                    // Task return type.
                    return false;
                });
        }

        #endregion
    }
}
