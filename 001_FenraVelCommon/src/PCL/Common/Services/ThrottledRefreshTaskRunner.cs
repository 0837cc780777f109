/*
 * Runs async work one call at a time and caps how many callers may wait; a call arriving while the
 * cap is full returns at once without running its work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Common.Services
{
    public class ThrottledRefreshTaskRunner
    {
        private readonly SemaphoreSlim _isInQueue;
        private readonly SemaphoreSlim _isProcessing = new SemaphoreSlim(1);

        public ThrottledRefreshTaskRunner(int maxPendingQueueCount)
        {
            // The extra slot covers the running call: with maxPendingQueueCount 1, one call runs,
            // one waits and a third is dropped.
            _isInQueue = new SemaphoreSlim(maxPendingQueueCount + 1);
        }

        public async Task RunAsync(Func<Task> taskToRun)
        {
            // A zero timeout makes WaitAsync return false at once when no slot is free, so a
            // surplus call completes without running anything instead of waiting.
            if (!await _isInQueue.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
                return;

            await _isProcessing.WaitAsync().ConfigureAwait(false);

            try
            {
                await Task.Run(async () =>
                {
                    await taskToRun().ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            finally
            {
                // Both semaphores are released in finally, so a task that throws still frees its
                // slots, and its exception still reaches the caller.
                _isInQueue.Release();
                _isProcessing.Release();
            }
        }
    }
}
