/*
 * Defines a marketing campaign that is shown to accounts created before a fixed UTC cutoff. It
 * builds a four-section message whose first paragraph depends on the device's operating system.
 * The id, the eligibility check and the message builder share no state, so they can be called in
 * any order.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    public class Version5_1Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Static literal, so all instances report the same id across runs.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("F50EA731-2D0C-44BE-9761-50751D5F7DC4");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // Converting CreatedOn to UTC first keeps local and UTC timestamps comparable. The
            // strict less-than means a creation time equal to the cutoff returns false.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2019, 03, 05, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {

            // Plain string equality is ordinal and case-sensitive, so "android", null or any other
            // value selects the iOS text.
            var isAndroidDevice = GlobalServices.DeviceInfoService.OS == "Android";

            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version5_1Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Section 3 opens the email-support action and section 4 links to an
                        // external page. Sections 1 and 2 have no button.
                        SectionNumber = 1,
                        Content =  isAndroidDevice ? Locale_CampainMessages.Version5_1_Part1_Android : Locale_CampainMessages.Version5_1_Part1_iOS,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version5_1_Part2,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version5_1_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version5_1_Part4,
                        ButtonType = ButtonTypeEnum.NavigateToUrl,
                        Url = "https://www.facebook.com/ExampleAppPage",
                        CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton
                    }
                }
            };
            return message;
        }
    }
}
