/*
 * Fixes the generic enum toggle to BabyMoodEnum as a closed, non-generic control type. Its
 * constructor adds nothing to the base constructor.
 */
using FenraVel.Models.Enums.BabyCare;
using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class BabyMoodEnumToggle : FontAwesomeIconLabelEnumToggle<BabyMoodEnum>
    {
        public BabyMoodEnumToggle() : base()
        {
           
        }
    }
}
