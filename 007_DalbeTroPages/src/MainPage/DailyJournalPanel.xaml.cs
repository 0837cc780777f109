using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        public DailyJournalPanel()
        {
            // Loads the XAML, so BottleFeedingTemplate exists only after this call.
            InitializeComponent();
        }
    }
}
