/*
 * Shows a breastfeeding training offer in a tab, picking its text from the selected child's due
 * and birth dates and the account's creation date. The constructor sets the text before logging
 * the display event, so that event carries the chosen message type. The learn-more and hide
 * commands reuse that stored type. Hiding also saves a setting and removes the page that contains
 * this tab.
 */
using FenraVel.Common;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Models.Setting;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrainingOfferTab : Grid
	{
		/// <summary>
		/// Set only by UpdateOfferText and left at the enum default when no condition matches.
		/// </summary>
		OfferMessageTypeEnum _messageType;

		public TrainingOfferTab()
		{
			InitializeComponent();

			UpdateOfferText();
			TrackAnalytics("DisplayLearnTab");
		}

		void UpdateOfferText()
		{
			var child = GlobalSettings.AppSettings.SelectedChild;
			// The first match wins. The order is an unborn child whose due date is after one day
			// ago, then a birth within 22 days, then an unborn child on an account under 22 days
			// old. If none match, OfferText is not changed.
			if (child.DueDate != null && child.BirthDate == null && child.DueDate > DateTime.UtcNow.AddDays(-1))
			{
				OfferText.Text = FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.BreastFeeding_Course_Offer_Baby_NotBorn;
				_messageType = OfferMessageTypeEnum.BabyNotBorn;
			}
			else if (child.BirthDate != null && child.BirthDate > DateTime.UtcNow.AddDays(-22))
			{
				OfferText.Text = FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.BreastFeeding_Course_Offer_NewUser_Birthdate;
				_messageType = OfferMessageTypeEnum.NewBaby;
			}
			else if (child.BirthDate == null && GlobalSettings.AppSettings.UserAccount.CreatedOn > DateTime.UtcNow.AddDays(-22))
			{
				OfferText.Text = FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.BreastFeeding_Course_Offer_NewUser_Birthdate;
				_messageType = OfferMessageTypeEnum.NewBaby;
			}
		}

		public Command LearnMoreCommand => new Command(LearnMore);

		void LearnMore()
		{
			GlobalServices.MarketingEngine.OpenTraining("LearnTab", "Breastfeeding", _messageType.ToString());
		}

		public Command HideTabCommand => new Command(HideTab);

		void HideTab()
		{
			GlobalSettings.AppSettings.MarketingAnalytics.HideBreastFeedingTrainingTab = true;
			GlobalSettings.AppSettings.SaveMarketingAnalytics();
			// Removal needs this grid's parent to be a base page inside a tabbed page. The first
			// tab is selected before this page is removed.
			if(this.Parent is cBasePage page && this.Parent.Parent is cTabbedPage tabbedPage)
            {
				tabbedPage.CurrentPage = tabbedPage.Children[0];
				tabbedPage.Children.Remove(page);
            }
			TrackAnalytics("HideLearnTab");
		}

		void TrackAnalytics(string detail)
		{
			var appSettings = GlobalSettings.AppSettings;

			var data = new Dictionary<string, string>()
			{
				{ "Location", "BreastFeeding" },
				{ "ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString() },
				{ "DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture) },
				{ "MessageType", _messageType.ToString() }
			};

			if (appSettings.SelectedChild.BirthDate is DateTime birthdate)
			{
				// Rounded to one decimal in invariant culture, so 3.46 days gives "3.5".
				data.Add("BabyAgeInDays", Math.Round((DateTime.Now - birthdate).TotalDays, 1).ToString(CultureInfo.InvariantCulture));
			}

			if (appSettings.SelectedChild.DueDate is DateTime dueDate)
			{
				// Positive while the due date is ahead, negative once it has passed.
				data.Add("DueDateInDays", Math.Round((dueDate - DateTime.Now).TotalDays, 1).ToString(CultureInfo.InvariantCulture));
			}

			GlobalServices.Analytics.TrackEvent("Training", detail, data);
		}
	}
}
