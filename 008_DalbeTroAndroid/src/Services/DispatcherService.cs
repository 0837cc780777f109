using System;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Dispatcher;
using Xamarin.Forms;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// Runs work on the app's main (UI) thread: at once when already there, else posted to it; the
    /// returned task completes when the work has run.
    /// </summary>
    public class DispatcherService : IDispatcherService
    {
        public bool CheckAccess() => !Device.IsInvokeRequired;

        public Task BeginInvoke(Action action)
        {
            return BeginInvoke(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        public Task BeginInvoke(Func<Task> funcTask)
        {
            if (CheckAccess())
            {
                return funcTask();
            }

            var tcs = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    tcs.TrySetResult(true);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            });
            return tcs.Task;
        }
    }
}
