/*
 * Code-behind for a compiled-XAML panel that adds only its markup to ChartPanelPartBase.
 */
using FenraVel.Resx.Reporting;


using Xamarin.Forms ;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.BreastFeeding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HourlyPattern : ChartPanelPartBase
    {
        public HourlyPattern ()
        {
            // Must run first, or elements named in the markup stay null.
            InitializeComponent ();
        }
    }
}
