/*
 * Code-behind for a StackLayout panel whose child views come from its paired XAML markup, which is
 * loaded when the panel is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.Reporting.ActivityStatsParts.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.Crying;
using Xamarin.Forms.Internals;
using cLabel = DalbeTro.Common.CustomControls.Base.cLabel;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts {
	public partial class CryingStatsPanel : StackLayout {
            public CryingStatsPanel() {
			// Builds the XAML-declared children; without this call the panel stays empty.
			this.InitializeComponent();
		}
	}
}
