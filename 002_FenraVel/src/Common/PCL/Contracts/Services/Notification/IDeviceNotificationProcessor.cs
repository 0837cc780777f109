/*
 * Processes raw notification data passed as a string, asynchronously.
 */
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IDeviceNotificationProcessor
    {
        Task Process(string data);
    }
}
