using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    /// <summary>
    /// The add and edit panel of a tummy time session: its time, timers for the session and for the time the head was held up (their lengths on an existing session), whether the baby pushed up on the forearms, the baby's mood and notes. Bound to the activity being added or edited; timers and
    /// reference lists come from the locator's TummyTimeViewModel.
    /// </summary>
    public partial class TummyTimeInputPanel : ScrollView
    {
        public TummyTimeInputPanel()
        {
            InitializeComponent();
        }
    }
}
