/*
 * Declares one async method that sets an activity's session length in seconds for a session type
 * and returns a bool.
 */
using System.Threading.Tasks;
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Common.PCL.ViewModels.Base.Interfaces
{
    public interface IActivityViewModelWithTimer
    {
        Task<bool> UpdateSessionLengthFromPopUp(IActivity activity, double updatedTotalSeconds, string sessionType);
    }
}
