/*
 * Code-behind for a StackLayout whose children are declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolidFoodFeedingStatsPanel : StackLayout
    {
        public SolidFoodFeedingStatsPanel()
        {
            
            // Builds the child views declared in the XAML.
            InitializeComponent();
        }

    }
}
