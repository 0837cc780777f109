/*
 * A Grid whose child views are defined in its companion XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage.Parts
{
    public partial class BottleFeedingGlancePart : Grid
    {
        public BottleFeedingGlancePart()
        {
            // Builds the XAML-defined children into this Grid when the part is created.
            InitializeComponent();
        }
    }
}
