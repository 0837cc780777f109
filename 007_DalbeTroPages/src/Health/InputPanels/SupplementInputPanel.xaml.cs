/*
 * A scrollable supplement input panel that, like the milestone panel, adds no behaviour beyond
 * loading its XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenraVel.Models.ReferenceData;
using DalbeTro.Common.CustomControls;
using pm = FenraVel.Models;
using resx = FenraVel.Resx.Health;

namespace DalbeTro.Pages.Health.InputPanels
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SupplementInputPanel : ScrollView
	{
		#region Constructors

		public SupplementInputPanel()
		{
			// Keep this first in the constructor so that XAML-named elements exist before any code
			// uses them.
			InitializeComponent();
		}
		#endregion Constructors
	}
}
