/*
 * Scrollable panel whose content all comes from its XAML, compiled at build time.
 */
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.ReferenceData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManualVaccineInputPanel : ScrollView
	{
		public ManualVaccineInputPanel()
		{
			// Builds the markup's controls; named elements are null before this call.
			InitializeComponent();
		}
	}
}
