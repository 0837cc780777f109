using Xamarin.Forms;

namespace DalbeTro.Pages.BabyCare.InputPanels
{
    /// <summary>
    /// The add and edit panel of a oral care session: its time, a timer for a new session (the length of
    /// an existing one), the items used, the baby's mood and notes. Bound to the activity being added or
    /// edited; the timer is the view model's SessionTimer, which its save reads.
    /// </summary>
    public partial class OralCareInputPanel : ScrollView
    {
        public OralCareInputPanel()
        {
            InitializeComponent();
        }
    }
}
