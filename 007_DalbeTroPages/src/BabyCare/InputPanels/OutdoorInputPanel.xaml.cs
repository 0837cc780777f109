using Xamarin.Forms;

namespace DalbeTro.Pages.BabyCare.InputPanels
{
    /// <summary>
    /// The add and edit panel of a time outdoors session: its time, a timer for a new session (the length of
    /// an existing one), the carriers used and whether the baby slept, the baby's mood and notes. Bound to the activity being added or
    /// edited; the timer is the view model's SessionTimer, which its save reads.
    /// </summary>
    public partial class OutdoorInputPanel : ScrollView
    {
        public OutdoorInputPanel()
        {
            InitializeComponent();
        }
    }
}
