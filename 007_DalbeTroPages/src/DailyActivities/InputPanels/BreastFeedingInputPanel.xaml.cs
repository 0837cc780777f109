using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    /// <summary>
    /// The add and edit panel of a breast feeding: its start time, a timer for each breast on a new feeding (the lengths of an existing one), the intervals the timers made (tap to edit them) and notes. Bound to the activity being added or edited; timers and
    /// reference lists come from the locator's BreastFeedingViewModel.
    /// </summary>
    public partial class BreastFeedingInputPanel : ScrollView
    {
        public BreastFeedingInputPanel()
        {
            InitializeComponent();
        }
    }
}
