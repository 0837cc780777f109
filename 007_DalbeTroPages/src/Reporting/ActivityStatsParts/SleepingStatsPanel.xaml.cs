/*
 * Panel built as a Xamarin.Forms StackLayout whose contents are declared in its paired XAML
 * markup, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Pages.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.Sleeping;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepingStatsPanel : StackLayout
    {
        public SleepingStatsPanel()
        {
            // Creates the children declared in the XAML; without this call the panel stays empty.
            InitializeComponent();
        }
    }
}
