using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    public partial class SleepingList : Grid
    {
        // State of the compiled summary row template (SleepingList.5).
        private sealed partial class sa
        {
            internal object[] parentValues;
        }

        // The two row templates the hand-written InitializeComponent (SleepingList.2) loads:
        // day rows (SleepingList.4) and the total/average rows (SleepingList.5).
        private object LoadDetailItemTemplate() => CreateDayTemplate();

        private object LoadSummaryItemTemplate() => new sa { parentValues = new object[] { Resources, this } }.LoadDataTemplate();

        public SleepingList()
        {
            // Builds the layout from XAML; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
