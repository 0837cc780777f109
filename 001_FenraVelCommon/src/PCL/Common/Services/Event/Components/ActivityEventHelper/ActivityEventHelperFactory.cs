/*
 * Picks the activity event helper for an event by its menu item. The helpers passed in are indexed
 * once by their MenuItemId, and each lookup returns the matching one or falls back to the default
 * helper. GetHelperForEvent only reads the event's MenuItem and hands it to
 * GetHelperForMenuItemId, so both entry points resolve the same way.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper
{
    public class ActivityEventHelperFactory : IActivityEventHelperFactory
    {
        private readonly IActivityEventHelper _defaultHelper;
        private readonly Dictionary<ValidMenuItems, IActivityEventHelper> _customHelpers;

        public ActivityEventHelperFactory(IActivityEventHelper defaultHelper, IList<IActivityEventHelper> customHelpers)
        {
            _defaultHelper = defaultHelper;

            // Built once. ToDictionary throws if two custom helpers share a MenuItemId, so each
            // menu item can have at most one custom helper. The default helper is kept apart and
            // is reached only through the fallback.
            _customHelpers = customHelpers.ToDictionary(h => h.MenuItemId, h => h);
        }

        public IActivityEventHelper GetHelperForEvent(global::FenraVel.Models.Event.Event eventToProcess)
        {
            return GetHelperForMenuItemId(eventToProcess.MenuItem);
        }

        public IActivityEventHelper GetHelperForMenuItemId(ValidMenuItems menuItem)
        {
            IActivityEventHelper customHelper;
            if (_customHelpers.TryGetValue(menuItem, out customHelper))
                return customHelper;

            return _defaultHelper; //The default helper is supposed to be sufficient for any activity. So when we have a configuration error or some other problem, we fallback to this.
        }
    }
}
