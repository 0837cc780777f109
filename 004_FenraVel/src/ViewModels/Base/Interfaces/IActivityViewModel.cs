/*
 * Contract shared by activity view models: it exposes the activity's runtime type, lets an
 * activity be set for viewing or editing, saves in-process work, removes and reloads history, and
 * reports an activity count.
 */
using FenraVel.Contracts.Models.Activity;
using System;
using System.Threading.Tasks;

namespace FenraVel.ViewModels.Base.Interfaces
{
    public interface IActivityViewModel
    {
        Type TypeOfActivity { get; }
        bool SetViewEditActivity(IActivity activity);
        IActivity GetViewEditActivity();
        Task RemoveAndReloadActivityInHistory();
        Task SaveInProcessActivityAsync();

        bool SaveTempData { get; set; }
        bool IsHealth { get; }
        bool IsBabyCare { get; }
        bool DisplayHistoryOnLoad { get; set; }
        bool DisplayInProcessActivityPermissionDisabledView { get; set; }

        void InitComplete();

        Task<int> GetActivityCount();
        
        void DisplayUpgradeOfferPrompt(bool hideCloseButton);
    }
}
