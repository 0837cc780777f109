/*
 * A stack layout whose children come from its XAML, compiled at build time.
 */
using FenraVel.Resx.Settings.Sharing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyShareSettings : StackLayout
    {
        public FamilyShareSettings()
        {
            // Creates the views declared in XAML; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
