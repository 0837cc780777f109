/*
 * Resolves an IActivityEventHelper from either an event or a ValidMenuItems value.
 */
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts
{
    public interface IActivityEventHelperFactory
    {
        IActivityEventHelper GetHelperForEvent(FenraVel.Models.Event.Event eventToProcess);

        IActivityEventHelper GetHelperForMenuItemId(ValidMenuItems menuItem);
    }
}
