/*
 * Grid-based view item whose layout is defined in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenraVel.Common.PCL.Common;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MedicationUsageViewItemPart : Grid
	{
		public MedicationUsageViewItemPart ()
		{
            // Builds the XAML-defined children; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
