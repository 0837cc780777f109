/*
 * Implements a marketing campaign for accounts created before a fixed UTC moment. The message has
 * a plain intro, a contact-support section with an email button, and a section linking to an
 * external page. CheckIfValid and GenerateMessage are independent, and both read only global or
 * resource data.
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
    public class Version5_9Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Being static and built from a literal, it gives the same id to all instances and across
        /// runs.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("5C870F31-484D-4D42-9AA6-2F1584398051");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // CreatedOn is converted to UTC so the comparison does not depend on its DateTimeKind.
            // A value exactly at the cutoff yields false.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2019, 08, 04, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version5_9_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Section numbers are assigned explicitly as 1, 3 and 4. The collection
                        // keeps insertion order.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version5_9_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                   new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version5_9_Part2,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version5_9_Part3,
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
