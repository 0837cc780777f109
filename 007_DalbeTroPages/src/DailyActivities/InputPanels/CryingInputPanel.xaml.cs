using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    /// <summary>
    /// The add and edit panel of a crying spell: its time, a timer for a new spell (the length of an existing one), its intensity, the possible reasons and the soothing techniques tried, and notes. Bound to the activity being added or edited; timers and
    /// reference lists come from the locator's CryingViewModel.
    /// </summary>
    public partial class CryingInputPanel : ScrollView
    {
        public CryingInputPanel()
        {
            InitializeComponent();
        }
    }
}
