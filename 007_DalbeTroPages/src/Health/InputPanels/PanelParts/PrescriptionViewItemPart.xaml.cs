/*
 * Defines a Grid subclass whose layout comes from companion XAML, compiled at build time.
 */
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionViewItemPart : Grid
    {
        public PrescriptionViewItemPart()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
