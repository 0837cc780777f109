/*
 * Adds a settable group label to a selectable menu item.
 */
using FenraVel.ViewModels.SelectableData;

namespace FenraVel.ViewModels.Settings
{
    public class GroupableSelectableMenuItem : SelectableMenuItem
    {
        public string GroupName { get; set; }

        /// <summary>
        /// Passes null and false to the base constructor; GroupName starts unset.
        /// </summary>
        public GroupableSelectableMenuItem() : base(null, false)
        {
        }
    }
}
