/*
 * A StackLayout panel whose children are defined in XAML compiled at build time; the constructor
 * only builds that element tree.
 */
namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottleFeedingStatsPanel : StackLayout
    {
        // Named element that the hand-written InitializeComponent (BottleFeedingStatsPanel.InitializeComponent)
        // assigns.
        private BottleFeedingStatsPanel thisPanel;

        public BottleFeedingStatsPanel()
        {
            // Builds the XAML-defined children, so the panel stays empty until this call runs.
            InitializeComponent();
        }
    }
}
