using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    public partial class SleepingList : Grid
    {
        // State of the compiled summary row template (SleepingList.SummaryItemTemplate).
        private sealed partial class SummaryItemTemplate
        {
            internal object[] parentValues;
        }

        // The two row templates the hand-written InitializeComponent (SleepingList.InitializeComponent)
        // loads: day rows (SleepingList.DayTemplate) and the total/average rows
        // (SleepingList.SummaryItemTemplate).
        private object LoadDetailItemTemplate() => CreateDayTemplate();

        private object LoadSummaryItemTemplate() => new SummaryItemTemplate { parentValues = new object[] { Resources, this } }.LoadDataTemplate();

        public SleepingList()
        {
            // Builds the layout from XAML; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
