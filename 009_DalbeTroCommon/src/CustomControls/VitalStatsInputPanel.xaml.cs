/*
 * A StackLayout whose content comes entirely from its compiled XAML markup; the code adds no
 * behavior.
 */
using FenraVel.Resx.Shared;

using DalbeTro.Common.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VitalStatsInputPanel : StackLayout
    {
        public VitalStatsInputPanel()
        {
            // Builds the children declared in XAML; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
