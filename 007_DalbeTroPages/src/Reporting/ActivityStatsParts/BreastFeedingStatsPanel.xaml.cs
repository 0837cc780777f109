/*
 * Code-behind for a StackLayout panel whose child views are declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    public partial class BreastFeedingStatsPanel : StackLayout
    {
        public BreastFeedingStatsPanel()
        {
            // Loads the XAML-declared children; without this call the panel has no content.
            this.InitializeComponent();
        }
    }
}
