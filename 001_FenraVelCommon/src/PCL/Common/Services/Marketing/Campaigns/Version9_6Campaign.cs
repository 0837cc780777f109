/*
 * Supplies one marketing campaign through IMarketingCampaign: a fixed id, an eligibility test
 * combining the running platform with the account's creation time, and a three-section localized
 * message. CheckIfValid reads the shared GlobalSettings.OS and AppSettings.UserAccount, while
 * GenerateMessage uses only resource strings. Neither method changes state.
 */
namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
    using static FenraVel.Common.Services.GlobalSettings;
    using FenraVel.Models.Setting.Marketing;
    using FenraVel.Resx;
    using FenraVel.Resx.Settings.Marketing;
    using System;

    public class Version9_6Campaign : IMarketingCampaign
    {
        public Guid CampaignId
        {
            get
            {
                return _campaignId;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so on other platforms AppSettings.UserAccount is not read
        /// at all. On iOS, CreatedOn is compared by ticks against an Unspecified-kind value with no
        /// UTC conversion, and the cut-off instant itself gives false.
        /// </summary>
        public bool CheckIfValid()
        {
            // Only on iOS, for accounts created before the cut-off date
            if (FenraVel.Common.Services.GlobalSettings.OS == FenraVel.Models.Enums.Setting.OSEnum.iOS && 
                AppSettings.UserAccount.CreatedOn < new DateTime(2021, 09, 09))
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
                Title = Locale_CampainMessages.Version9_6_Title,
                Sections = new System.Collections.ObjectModel.ObservableCollection<MessageSection>()
                {
                    new MessageSection()
                    {
                        // SectionNumber is set by hand and here runs 1, 3, 4, so it is not the
                        // position in the collection. Only the section numbered 3 has the
                        // contact-support title and the email button.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version9_6_Part1_Html,
                        IsContentHtml = true,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version9_6_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.EmailUs,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version9_6_Part4,
                    },
                },
            };

            return mess;
        }

        /// <summary>
        /// This is a static initializer, so the field is set before first use even though it is
        /// declared after the members that read it.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("9295DB92-9D69-4F0F-8FDE-05C445FFD0C8");
    }
}
