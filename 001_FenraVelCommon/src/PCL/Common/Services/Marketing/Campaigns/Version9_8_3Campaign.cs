/*
 * Supplies one marketing campaign through IMarketingCampaign: a fixed id, a test on the current
 * account's creation time, and a two-section localized message. CheckIfValid reads the shared
 * AppSettings.UserAccount from GlobalSettings, while GenerateMessage uses only resource strings.
 */
namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
    using static FenraVel.Common.Services.GlobalSettings;
    using FenraVel.Models.Setting.Marketing;
    using FenraVel.Resx;
    using FenraVel.Resx.Settings.Marketing;
    using System;

    public class Version9_8_3Campaign : IMarketingCampaign
    {
        public Guid CampaignId
        {
            get
            {
                return _campaignId;
            }
        }

        /// <summary>
        /// Needs AppSettings.UserAccount to be non-null.
        /// </summary>
        public bool CheckIfValid()
        {            
            // The comparison is strict and by ticks, with no UTC conversion, so an account created
            // exactly at the cut-off gets false.
            if (AppSettings.UserAccount.CreatedOn < new DateTime(2022, 04, 18))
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
                Title = Locale_CampainMessages.Version9_8_3_Title,
                Sections = new System.Collections.ObjectModel.ObservableCollection<MessageSection>()
                {
                    new MessageSection()
                    {
                        // Here the contact-support title and the email button sit on the first
                        // section. Section 2 is HTML and leaves ButtonType at the MessageSection
                        // default.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version9_8_3_Part1_Html,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.EmailUs,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version9_8_3_Part2_Html,
                        IsContentHtml = true,
                    },
                },
            };

            return mess;
        }

        /// <summary>
        /// This is a static initializer, so the field is set before first use even though it is
        /// declared after the members that read it.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("1C95FA1E-96F8-4812-A050-94A2412FB9BC");
    }
}
