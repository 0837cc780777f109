/*
 * Lays out a StackLayout whose child views come from XAML markup that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Pages.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.TummyTime;
using DalbeTro.Common.CustomControls;
using FenraVel.Resx.Reporting;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TummyTimeStatsPanel : StackLayout
    {
        public TummyTimeStatsPanel()
        {
            // Named XAML elements stay null until InitializeComponent runs, so code that uses them
            // must come after this call.
            InitializeComponent();
        }
    }
}
