using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    public partial class SleepingList : Grid
    {
        public SleepingList()
        {
            // Builds the layout from XAML; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
