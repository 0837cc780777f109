using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    /// <summary>
    /// The add and edit panel of a bottle feeding: its time, the contents of the bottle with their amounts, the baby's reactions and notes. Bound to the activity being added or edited; timers and
    /// reference lists come from the locator's BottleFeedingViewModel.
    /// </summary>
    public partial class BottleFeedingInputPanel : ScrollView
    {
        public BottleFeedingInputPanel()
        {
            InitializeComponent();
        }
    }
}
