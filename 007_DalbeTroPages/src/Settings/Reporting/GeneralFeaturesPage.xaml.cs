/*
 * Builds the page's XAML-defined layout when constructed, then reports a named page-navigation
 * event through the shared analytics service.
 */
using System.Runtime.CompilerServices;
using Microsoft.ApplicationInsights.Extensibility;
using FenraVel.Common.Services;
using DalbeTro.Common;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Resx.Settings.Reporting;
using Xamarin.Forms;
namespace DalbeTro.Pages.Settings.Reporting
{
	public partial class GeneralFeaturesPage : cBasePage
	{
		public GeneralFeaturesPage ()
		{
			InitializeComponent();
			// This runs once per constructed page, not on each appearance, so a page instance
			// shown again records no further navigation.
			GlobalServices.Analytics.TrackPageNavigation("Report Settings: General Features");
		}
	}
}
