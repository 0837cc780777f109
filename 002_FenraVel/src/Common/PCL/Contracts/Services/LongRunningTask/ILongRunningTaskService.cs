/*
 * Runs a given Task through the service, returning a Task to await.
 */
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.LongRunningTask
{
    public interface ILongRunningTaskService
    {
        Task Run(Task task);        
    }
}
