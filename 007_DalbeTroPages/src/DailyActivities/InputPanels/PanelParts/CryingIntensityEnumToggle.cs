/*
 * Ties the generic icon-label enum toggle base to CryingIntensityEnum, adding no state or
 * behavior; the empty constructor only runs the base constructor.
 */
using FenraVel.Models.Enums.DailyActivities;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.FontAwesome;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    public class CryingIntensityEnumToggle : FontAwesomeIconLabelEnumToggle<CryingIntensityEnum>
    {
        public CryingIntensityEnumToggle()
        {

        }
    }
}
