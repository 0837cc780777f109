/*
 * Represents one marketing campaign behind IMarketingCampaign: a fixed id, an eligibility test on
 * the current account's creation time, and a builder for the message shown to eligible users.
 * CheckIfValid reads only global settings, and GenerateMessage needs no earlier call.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    public class Version5Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Static and built from a literal, so every instance and every run report the same id.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("7A23FBD2-1689-4145-9207-9CBFEBA259A2");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // CreatedOn is converted to UTC before the strict comparison, so an account created
            // exactly at midnight UTC of the cutoff day is not eligible, while one created a
            // second earlier is.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2019, 02, 05, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version5_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Three sections in list order; only the middle one has a button, which
                        // opens an external page under a localized caption.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version5_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version5_Part2,
                        ButtonType = ButtonTypeEnum.NavigateToUrl,
                        Url = "https://www.facebook.com/ExampleAppPage",
                        CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version5_Part3,
                        ButtonType = ButtonTypeEnum.None
                    }
                }
            };
            return message;
        }
    }
}
