/*
 * Describes one marketing campaign: a constant id, eligibility for accounts created before a UTC
 * cutoff, and a three-section message built from localized strings. Each GenerateMessage call
 * returns a new MarketingMessage, so callers can change it without affecting later calls. Nothing
 * here depends on call order.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    public class Version5_5Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Shared by every instance because it is static, and fixed because it is parsed from a
        /// literal.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("852FC678-A25E-4AFA-8BA9-DA4F658E1880");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // The creation time is turned into UTC before being compared, and equality with the
            // cutoff counts as not valid.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2019, 06, 07, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version5_5Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // SectionNumber is set by hand on each section rather than taken from list
                        // position. The list holds the values 1, 3 and 4 in that order.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version5_5_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                   new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version5_5_Part2,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version5_5_Part3,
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
