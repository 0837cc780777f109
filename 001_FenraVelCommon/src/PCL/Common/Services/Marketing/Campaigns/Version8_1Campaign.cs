/*
 * Supplies one marketing campaign through IMarketingCampaign: a fixed id, a test on the current
 * account's creation time, and a four-section localized message. CheckIfValid reads the shared
 * AppSettings.UserAccount through the static GlobalSettings import, while GenerateMessage uses
 * only resource strings. Neither method changes state, so they can be called in any order.
 */
namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
    using static FenraVel.Common.Services.GlobalSettings;
    using FenraVel.Models.Setting.Marketing;
    using FenraVel.Resx;
    using FenraVel.Resx.Settings.Marketing;
    using System;

    public class Version8_1Campaign : IMarketingCampaign
    {
        public Guid CampaignId
        {
            get
            {
                return _campaignId;
            }
        }

        /// <summary>
        /// Needs AppSettings.UserAccount to be non-null; the strict less-than means the exact
        /// cut-off instant gives false.
        /// </summary>
        public bool CheckIfValid()
        {
            // ToUniversalTime converts Local or Unspecified values from local time and leaves Utc
            // ones alone, so the test is against UTC midnight. For example, local 23:00 the
            // evening before, in a UTC-2 zone, becomes 01:00 UTC on the cut-off day and yields
            // false.
            if (AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 11, 05, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public MarketingMessage GenerateMessage()
        {
            MarketingMessage mess = new MarketingMessage()
            {
                Title = Locale_CampainMessages.Version8_1_Title,
                Sections = new System.Collections.ObjectModel.ObservableCollection<MessageSection>()
                {
                    new MessageSection()
                    {
                        // Sections 1 and 2 are HTML. Sections 3 and 4 leave IsContentHtml at its
                        // default, and only section 3 carries the contact-support title and the
                        // email button.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version8_1_Part1_Html,
                        IsContentHtml = true,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version8_1_Part2_Html,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.None,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version8_1_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.EmailUs,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version8_1_Part4,
                    },
                },
            };

            return mess;
        }

        /// <summary>
        /// This is a static initializer, so the field is set before first use even though it is
        /// declared after the members that read it.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("E5F831EC-46EA-4EA5-B143-8610FEDEF506");
    }
}
