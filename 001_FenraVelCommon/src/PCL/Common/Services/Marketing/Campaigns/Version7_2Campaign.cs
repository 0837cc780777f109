/*
 * Encodes a marketing campaign aimed at accounts created before a UTC cutoff. It returns a
 * three-section message: plain text, a section with an email-support button, and a section with a
 * link button. The id is fixed, and the two methods need no set order of calls.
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
    public class Version7_2Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Static and built from a literal, so it is the same for all instances and every launch.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("FC8A1D1C-55F3-469B-B7EA-3A1349E92B60");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // The creation time goes through ToUniversalTime before the strict comparison, so
            // accounts created at or after the cutoff return false.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 03, 02, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version7_2_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // In this message the sections are numbered 1, 2 and 3, which match their
                        // order in the list. The contact-support caption is shared with the main
                        // menu resource.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version7_2_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                   new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version7_2_Part2,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version7_2_Part3,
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
