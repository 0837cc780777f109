/*
 * Shows an upgrade banner with a given headline. A tap logs an analytics event with the headline
 * and banner location, then broadcasts a message asking for the pro upgrade offer, tagged as
 * coming from an ad.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.Services;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Controls.UpgradeAd
{
	public partial class DalbeTroUpgradeView : ContentView
	{
		private readonly string _headline;
		private readonly BannerLocationEnum _location;

		public DalbeTroUpgradeView(string headline, BannerLocationEnum location)
		{
			_headline = headline;
			_location = location;
			InitializeComponent();
			// The label exists only after InitializeComponent builds the XAML, so this assignment
			// must come after it.
			HeaderLineLabel.Text = headline;
		}

		/// <summary>
		/// Each read of this property creates a new Command wrapping AdTapped.
		/// </summary>
		public Command AdTappedCommand => new Command(AdTapped);

		private void AdTapped()
		{
			// The "G" format gives the enum member's name, or its number if the value is
			// undefined.
			global::FenraVel.Common.Services.GlobalServices.Analytics.TrackEvent(
				"UpgradeAd",
				"AdTapped",
				new Dictionary<string, string> { { "Headline", _headline }, { "Location", _location.ToString("G") } });

			Messenger.Default.Send(
				new DisplayUpgradeForProMessage(FenraVel.Common.PCL.ViewModels.Settings.AppStore.UpgradeOfferSourceEnum.Ad));
		}
	}
}
