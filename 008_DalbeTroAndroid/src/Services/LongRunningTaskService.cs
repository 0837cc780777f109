/*
 * Runs a caller's task on a thread-pool thread while holding an Android partial wake lock, so the
 * CPU keeps running while the screen is off. Each run makes its own lock, awaits the task, then
 * hands the lock to EndBackgroundTask, which waits two seconds before releasing it. A static
 * counter shared by all instances tracks runs that took the lock path and have not yet ended.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Common.Services;

namespace DalbeTro.Android.Services
{
    public class LongRunningTaskService : ILongRunningTaskService
    {
        private const int LongRunningTaskThreshold = 20;
        private readonly Context _applicationContext;
        private static int _lockCount;

        public LongRunningTaskService(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public async Task Run(Task task)
        {
			await Task.Run(async () =>
			{
                string longRunningTaskId = Guid.NewGuid().ToString().ToUpperInvariant().Substring(0, 6);

                PowerManager powerManager = (PowerManager)_applicationContext.GetSystemService(Context.PowerService);
                PowerManager.WakeLock wakeLock = null;

				// Without a power manager the task still runs, but the counter is never
				// incremented, so EndBackgroundTask must not run on this path.
				if (powerManager == null)
                {
                    TrackAnalytics("PowerManager is null... running task without WakeLock.");
                    await task.ConfigureAwait(false);
                    return;
                }

                try
                {
                    // Failures in creating or acquiring the lock are only reported, and the task
                    // still runs with wakeLock possibly null.
                    try
                    {
                        wakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial,
                            "DalbeTro:LongRunningTaskService");
                    }
                    catch (Exception ex)
                    {
                        TrackAnalytics("powerManager.NewWakeLock() Exception",
                            new System.Collections.Generic.Dictionary<string, string> {{"Exception", ex.Message}});
                    }

                    // The counter is incremented even when no lock was created, so it counts runs
                    // rather than held locks; EndBackgroundTask decrements it once per run.
                    Interlocked.Increment(ref _lockCount);

                    try
                    {
                        // After the timeout of 300000 ms, which is five minutes, Android releases
                        // the lock even if the task is still running.
                        wakeLock?.Acquire(300000);
                    }
                    catch (Exception ex)
                    {
                        TrackAnalytics("WakeLock.Acquire() Exception",
                            new System.Collections.Generic.Dictionary<string, string> {{"Exception", ex.Message}});
                    }

                    await task.ConfigureAwait(false);
                    // EndBackgroundTask is not awaited, so Run completes when the task does and
                    // the release follows about two seconds later.
                    EndBackgroundTask(wakeLock, longRunningTaskId);
                }
                catch (Exception)
                {
                    // A failed task still has its lock released and the count decremented before
                    // the exception reaches the caller.
                    EndBackgroundTask(wakeLock, longRunningTaskId);
                    throw;
                }
			}).ConfigureAwait(false);
        }

        private async Task EndBackgroundTask(PowerManager.WakeLock wakeLock, string longRunningTaskId)
        {
            try
            {
                await Task.Delay(2000).ConfigureAwait(false);

                int lockCount = Interlocked.Decrement(ref _lockCount);

                if (wakeLock != null && wakeLock.IsHeld)
                {
                    try
                    {
                        wakeLock.Release();
                    }
                    catch (Exception ex)
                    {
                        TrackAnalytics("WakeLock.Release() Exception",
                            new System.Collections.Generic.Dictionary<string, string> {{"Exception", ex.Message}});
                    }
                }

                // Reports only at multiples of 10 from 20 upward: a decrement leaving 30 logs,
                // while one leaving 25 or 10 does not.
                if (lockCount >= LongRunningTaskThreshold && lockCount % 10 == 0)
                    TrackAnalytics($"Lock Count exceeded threshold of: {LongRunningTaskThreshold}. Actual Count: {lockCount}");
            }
            catch (Exception ex)
            {
                TrackAnalytics("EndBackgroundTask Exception", new System.Collections.Generic.Dictionary<string, string> {{"Exception", ex.Message}});
                GlobalServices.Analytics.TrackError(ex, "Method", "EndBackgroundTask");
            }
        }

        private static void TrackAnalytics(string detail, System.Collections.Generic.Dictionary<string, string> properties = null)
        {
            GlobalServices.Analytics.TrackEvent("LongRunningTask", detail, properties);
        }

        [Conditional("DEBUG")]
        private static void LogToConsoleForDebugging(string text, string longRunningTaskId)
        {
        }
    }
}
