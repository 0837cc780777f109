/*
 * A scrollable milestone input panel whose whole layout comes from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls;

using common = DalbeTro.Common;
using resx = FenraVel.Resx.Health;

namespace DalbeTro.Pages.Health.InputPanels
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MilestoneInputPanel : ScrollView
	{
		#region Constructors

		public MilestoneInputPanel()
		{
			// Loads the XAML-declared children; fields for named elements stay null until this
			// runs.
			InitializeComponent();
		}
		#endregion Constructors
	}
}
