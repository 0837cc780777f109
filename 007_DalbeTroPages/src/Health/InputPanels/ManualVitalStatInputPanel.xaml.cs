/*
 * A ScrollView with no logic of its own; its layout and controls are defined in its compiled XAML.
 */
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManualVitalStatInputPanel : ScrollView
	{
		public ManualVitalStatInputPanel()
		{
			// Creates the controls declared in the markup, so any code added here must come after
			// this call.
			InitializeComponent();
		}
	}
}
