/*
 * Checks thread access and queues a plain action or an async function, each returning a Task.
 */
using System;
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Dispatcher
{
    public interface IDispatcherService
    {
        bool CheckAccess();

        Task BeginInvoke(Action action);

        Task BeginInvoke(Func<Task> funcTask);
    }   
}
