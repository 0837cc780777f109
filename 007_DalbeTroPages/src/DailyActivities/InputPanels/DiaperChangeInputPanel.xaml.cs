using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    /// <summary>
    /// The add and edit panel of a diaper change: its time, the kind of change, whether it was an open-air accident or a leak, the amount, colour and consistency, the baby's mood and notes. Bound to the activity being added or edited; timers and
    /// reference lists come from the locator's DiaperChangeViewModel.
    /// </summary>
    public partial class DiaperChangeInputPanel : ScrollView
    {
        public DiaperChangeInputPanel()
        {
            InitializeComponent();
        }
    }
}
