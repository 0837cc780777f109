namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottleFeedingStatsPanel : StackLayout
    {
        public BottleFeedingStatsPanel()
        {
            // Creates the markup-declared children; without it the panel shows nothing.
            InitializeComponent();
        }
    }
}
