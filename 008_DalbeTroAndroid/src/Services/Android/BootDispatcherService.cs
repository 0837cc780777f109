/*
 * Dispatcher used at boot: it always reports access and runs each action synchronously on the
 * calling thread.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Dispatcher;

namespace DalbeTro.Android.Services.Android
{
    public class BootDispatcherService : IDispatcherService
    {
        public bool CheckAccess() => true;

        public Task BeginInvoke(Action action)
        {
            action();

            return Task.CompletedTask;
        }

        public Task? BeginInvoke(Func<Task> funcTask) => funcTask();
    }
}
