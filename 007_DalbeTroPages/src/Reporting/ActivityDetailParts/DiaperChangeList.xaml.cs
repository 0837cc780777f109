/*
 * Grid view whose layout comes from compiled XAML; the code-behind only loads that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static DalbeTro.Common.Constants;

using SubtleLabel = DalbeTro.Common.CustomControls.SubtleLabel;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaperChangeList : Grid
    {
        public DiaperChangeList()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
