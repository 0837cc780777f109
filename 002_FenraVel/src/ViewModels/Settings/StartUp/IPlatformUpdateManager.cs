/*
 * Contract for an asynchronous update step that takes a database version as a decimal.
 */
using System.Threading.Tasks;

namespace FenraVel.ViewModels.Settings.StartUp
{
    public interface IPlatformUpdateManager
    {
        Task Update(decimal dbVersion);
    }
}
