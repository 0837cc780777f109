/*
 * Turns an app purchase level into the marketing copy shown when that upgrade is offered: a
 * headline string, an intro HTML string, and a body built item by item on a CopyItemBuilder.
 * GetBodyForProduct runs three switches over the same purchase level in a fixed order: feature
 * copy, then reviews, then a closing image and outro. So those sections always appear in that
 * order. The Pro body reuses the Health and BabyCare feature lists and each add-on's benefits
 * through AppendProFeatureCopy, leaving out the product the user is being upsold from. Every
 * method is static and builds new output on each call, and the only shared state is two constant
 * strings. A separate lookup maps a menu item to the pop-up benefits copy for that feature.
 */
using System;
using System.Text;

using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Resx.Settings;
using FenraVel.Resx.Settings.AppStore;

namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore
{
    /// <summary>
    /// Static holder for the copy generators, so callers need no instance and no call order; each
    /// public method can be called on its own with just a purchase level or a menu item.
    /// </summary>
    public static class ProductOfferCopyGenerator
    {
        /// <summary>
        /// Two HTML line-break fragments. The standard one separates the Health intro paragraph
        /// from its feature intro in GetIntroForProduct; the second wraps the same pair of breaks
        /// in a small tag, which gives a shorter gap wherever it is used.
        /// </summary>
        internal const string StandardDoubleLineBreak = "<br><br>";
        internal const string SmallDoubleLineBreak = "<small><br><br></small>";

        /// <summary>
        /// Returns the localized HTML headline for a product. useShortVersion only matters for
        /// IAPPro, where it picks the short Pro headline; every other level ignores it and gets its
        /// one headline.
        /// </summary>
        public static string GetHeadlineForProduct(AppPurchaseLevelEnum purchaseLevel, bool useShortVersion = false)
        {
            // Eight levels are handled. Any other value, including a zero or unnamed enum value,
            // throws ArgumentOutOfRangeException without a parameter name.
            switch (purchaseLevel)
            {
                case AppPurchaseLevelEnum.IAPPro:
                    return useShortVersion ? Locale_UpgradeOffer.Pro_Headline_Short_Html : Locale_UpgradeOffer.Pro_Headline_Html;

                case AppPurchaseLevelEnum.AdFree:
                    return Locale_UpgradeOffer.AdFree_Headline_Html;

                case AppPurchaseLevelEnum.Health:
                    return Locale_UpgradeOffer.Health_Headline_Html;

                case AppPurchaseLevelEnum.Export:
                    return Locale_UpgradeOffer.Export_Headline_Html;

                case AppPurchaseLevelEnum.AllStats:
                    return Locale_UpgradeOffer.AllStats_Headline_Html;

                case AppPurchaseLevelEnum.BabyCare:
                    return Locale_UpgradeOffer.BabyCare_Headline_Html;

                case AppPurchaseLevelEnum.MilkBank:
                    return Locale_UpgradeOffer.MilkBank_Headline_Html;

                case AppPurchaseLevelEnum.ProFamily:
                    return Locale_UpgradeOffer.ProFamily_Headline_Html;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the full body for a product page and returns the builder for the caller to
        /// render. upsellFromPurchaseLevel is only read for IAPPro, and a zero value means no
        /// upsell. offerType changes the ProFamily feature section and the Pro and ProFamily outro.
        /// proFamilyProduct is only read to fill in the price in that outro. The order of the three
        /// switches below sets the order of sections on screen, so a new section must go into the
        /// switch that matches where it should appear.
        /// </summary>
        public static CopyItemBuilder GetBodyForProduct(
            AppPurchaseLevelEnum purchaseLevel,
            ViewableAddOnProduct proFamilyProduct,
            AppPurchaseLevelEnum upsellFromPurchaseLevel = (AppPurchaseLevelEnum)0,
            UpgradeOfferTypeEnum offerType = UpgradeOfferTypeEnum.Unknown)
        {
            // One builder collects every item from all three switches. Items are appended in call
            // order, so the sequence of calls within each case is the sequence the reader sees.
            var builder = new CopyItemBuilder();

            // First pass: the feature and benefit copy. This is also the only switch that
            // validates purchaseLevel. An unknown value throws here, before any reviews or outro
            // are added, so the later switches only ever see the eight named levels.
            switch (purchaseLevel)
            {
                case AppPurchaseLevelEnum.IAPPro:
                    // A non-zero upsell source switches the Pro intro to a subheadline that names
                    // the product the user already owns. For example, upselling from Health
                    // formats the Health title into Pro_Body_Upsell_Feature_Intro_Html.
                    if (upsellFromPurchaseLevel != (AppPurchaseLevelEnum)0)
                    {
                        // GetProductTitle throws for a non-zero upsell value outside the eight
                        // known levels, so a bad upsell source fails here rather than producing a
                        // blank title.
                        builder.AppendHtml(string.Format(Locale_UpgradeOffer.Pro_Body_Upsell_Feature_Intro_Html, GetProductTitle(upsellFromPurchaseLevel)), CopyTypeEnum.SubHeadline);
                    }
                    else
                    {
                        builder.AppendHtmlBody(Locale_UpgradeOffer.Pro_Body_NonUpsell_Intro_Html);
                    }

                    // Both branches go on to the same feature list. The upsell source is passed
                    // through so that the product the user already has is left out of it.
                    AppendProFeatureCopy(builder, upsellFromPurchaseLevel);
                    break;

                case AppPurchaseLevelEnum.AdFree:
                    AppendBody(builder, Locale_ProductFeatureCopy.AdFree_Benefits_Html);
                    break;

                case AppPurchaseLevelEnum.Health:
                    AppendHealthFeatureCopy(builder);
                    break;

                case AppPurchaseLevelEnum.Export:
                    AppendBody(builder, Locale_ProductFeatureCopy.Export_Benefits_Html);
                    break;

                case AppPurchaseLevelEnum.AllStats:
                    AppendBody(builder, Locale_ProductFeatureCopy.AllStats_Benefits_Html);
                    break;

                case AppPurchaseLevelEnum.BabyCare:
                    AppendBabyCareFeatureCopy(builder);
                    break;

                case AppPurchaseLevelEnum.MilkBank:
                    AppendBody(builder, Locale_ProductFeatureCopy.MilkBank_Benefits_Html);
                    break;

                // ProFamily always gets its own benefits paragraph. Only the
                // ProductDetailsProFamily offer type adds the Pro intro and the full Pro feature
                // list after it, which makes that page the longest ProFamily body.
                case AppPurchaseLevelEnum.ProFamily:
                    AppendBody(builder, Locale_ProductFeatureCopy.ProFamily_Benefits_Html);

                    if (offerType == UpgradeOfferTypeEnum.ProductDetailsProFamily)
                    {
                        builder.AppendHtmlBody(Locale_UpgradeOffer.Pro_Product_Intro_Html);
                        // Zero is passed as the upsell source, so no section is skipped unless a
                        // listed level happens to share that value.
                        AppendProFeatureCopy(builder, (AppPurchaseLevelEnum)0);
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("purchaseLevel", purchaseLevel, null);
            }

            // Second pass: customer reviews. Pro and ProFamily share the same four reviews and get
            // no spacer before the intro, because their feature list already ends each section
            // with a spacer. The other reviewed products insert a spacer first. AdFree and Export
            // get no reviews at all.
            switch (purchaseLevel)
            {
                case AppPurchaseLevelEnum.ProFamily:
                case AppPurchaseLevelEnum.IAPPro:
                    // The review intro takes the purchase level, so its wording can differ per
                    // product while the reviews that follow stay shared between Pro and ProFamily.
                    builder.AppendReviewIntro(purchaseLevel);
                    // Each review passes its title, user name, short body and full body in that
                    // order. Reordering these calls reorders the reviews on screen.
                    builder.AppendReview(Locale_UpgradeOffer.Review01_Title, Locale_UpgradeOffer.Review01_UserName, Locale_UpgradeOffer.Review01_ShortBodyHtml, Locale_UpgradeOffer.Review01_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review02_Title, Locale_UpgradeOffer.Review02_UserName, Locale_UpgradeOffer.Review02_ShortBodyHtml, Locale_UpgradeOffer.Review02_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review03_Title, Locale_UpgradeOffer.Review03_UserName, Locale_UpgradeOffer.Review03_ShortBodyHtml, Locale_UpgradeOffer.Review03_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review08_Title, Locale_UpgradeOffer.Review08_UserName, Locale_UpgradeOffer.Review08_ShortBodyHtml, Locale_UpgradeOffer.Review08_BodyHtml);
                    break;

                case AppPurchaseLevelEnum.Health:
                    builder.AppendSpacer();
                    builder.AppendReviewIntro(purchaseLevel);
                    // The Health reviews are deliberately listed as 2, 3, 4, 6, then 1. The
                    // display order follows these calls, not the numbers in the resource names.
                    builder.AppendReview(Locale_UpgradeOffer.Review_Health2_Title, Locale_UpgradeOffer.Review_Health2_UserName, Locale_UpgradeOffer.Review_Health2_ShortBodyHtml, Locale_UpgradeOffer.Review_Health2_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Health3_Title, Locale_UpgradeOffer.Review_Health3_UserName, Locale_UpgradeOffer.Review_Health3_ShortBodyHtml, Locale_UpgradeOffer.Review_Health3_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Health4_Title, Locale_UpgradeOffer.Review_Health4_UserName, Locale_UpgradeOffer.Review_Health4_ShortBodyHtml, Locale_UpgradeOffer.Review_Health4_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Health6_Title, Locale_UpgradeOffer.Review_Health6_UserName, Locale_UpgradeOffer.Review_Health6_ShortBodyHtml, Locale_UpgradeOffer.Review_Health6_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Health1_Title, Locale_UpgradeOffer.Review_Health1_UserName, Locale_UpgradeOffer.Review_Health1_ShortBodyHtml, Locale_UpgradeOffer.Review_Health1_BodyHtml);
                    break;

                case AppPurchaseLevelEnum.AllStats:
                    builder.AppendSpacer();
                    builder.AppendReviewIntro(purchaseLevel);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Stats1_Title, Locale_UpgradeOffer.Review_Stats1_UserName, Locale_UpgradeOffer.Review_Stats1_ShortBodyHtml, Locale_UpgradeOffer.Review_Stats1_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Stats2_Title, Locale_UpgradeOffer.Review_Stats2_UserName, Locale_UpgradeOffer.Review_Stats2_ShortBodyHtml, Locale_UpgradeOffer.Review_Stats2_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Stats3_Title, Locale_UpgradeOffer.Review_Stats3_UserName, Locale_UpgradeOffer.Review_Stats3_ShortBodyHtml, Locale_UpgradeOffer.Review_Stats3_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Stats4_Title, Locale_UpgradeOffer.Review_Stats4_UserName, Locale_UpgradeOffer.Review_Stats4_ShortBodyHtml, Locale_UpgradeOffer.Review_Stats4_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_Stats5_Title, Locale_UpgradeOffer.Review_Stats5_UserName, Locale_UpgradeOffer.Review_Stats5_ShortBodyHtml, Locale_UpgradeOffer.Review_Stats5_BodyHtml);
                    break;

                case AppPurchaseLevelEnum.BabyCare:
                    builder.AppendSpacer();
                    builder.AppendReviewIntro(purchaseLevel);
                    // BabyCare reviews likewise show 3 first, then 1 and 2.
                    builder.AppendReview(Locale_UpgradeOffer.Review_BabyCare3_Title, Locale_UpgradeOffer.Review_BabyCare3_UserName, Locale_UpgradeOffer.Review_BabyCare3_ShortBodyHtml, Locale_UpgradeOffer.Review_BabyCare3_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_BabyCare1_Title, Locale_UpgradeOffer.Review_BabyCare1_UserName, Locale_UpgradeOffer.Review_BabyCare1_ShortBodyHtml, Locale_UpgradeOffer.Review_BabyCare1_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_BabyCare2_Title, Locale_UpgradeOffer.Review_BabyCare2_UserName, Locale_UpgradeOffer.Review_BabyCare2_ShortBodyHtml, Locale_UpgradeOffer.Review_BabyCare2_BodyHtml);
                    break;

                case AppPurchaseLevelEnum.MilkBank:
                    builder.AppendSpacer();
                    builder.AppendReviewIntro(purchaseLevel);
                    builder.AppendReview(Locale_UpgradeOffer.Review_MilkBank1_Title, Locale_UpgradeOffer.Review_MilkBank1_UserName, Locale_UpgradeOffer.Review_MilkBank1_ShortBodyHtml, Locale_UpgradeOffer.Review_MilkBank1_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_MilkBank2_Title, Locale_UpgradeOffer.Review_MilkBank2_UserName, Locale_UpgradeOffer.Review_MilkBank2_ShortBodyHtml, Locale_UpgradeOffer.Review_MilkBank2_BodyHtml);
                    builder.AppendReview(Locale_UpgradeOffer.Review_MilkBank3_Title, Locale_UpgradeOffer.Review_MilkBank3_UserName, Locale_UpgradeOffer.Review_MilkBank3_ShortBodyHtml, Locale_UpgradeOffer.Review_MilkBank3_BodyHtml);
                    break;

                case AppPurchaseLevelEnum.AdFree:
                case AppPurchaseLevelEnum.Export:
                    break;

                // Unreachable in practice, because the first switch has already thrown for any
                // value that is not one of the eight levels; it is kept so the switch covers every
                // value on its own.
                default:
                    throw new ArgumentOutOfRangeException("purchaseLevel", purchaseLevel, null);
            }

            // Third pass: the closing image and outro. This switch has no default; any value
            // reaching it has already passed the first switch. AdFree, AllStats and MilkBank share
            // one generic outro after a heart image. Health and BabyCare each use their own outro
            // text.
            switch (purchaseLevel)
            {
                case AppPurchaseLevelEnum.AdFree:
                case AppPurchaseLevelEnum.AllStats:
                case AppPurchaseLevelEnum.MilkBank:
                    builder.AppendSpacer();
                    builder.AppendLargeImage(GlobalConstants.IconPaths.Marketing.HandWithHeart);
                    builder.AppendHtmlBody(Locale_UpgradeOffer.NonPro_Feature_Body_Outro_Html);
                    break;

                case AppPurchaseLevelEnum.Health:
                    builder.AppendSpacer();
                    builder.AppendLargeImage(GlobalConstants.IconPaths.Marketing.HandWithHeart);
                    builder.AppendHtmlBody(Locale_ViewAvailableProductUpgrades.Health_OutroBody_Html);
                    break;

                // Export gets the generic outro text with no spacer and no image, so it closes
                // more tightly than the other single-feature products.
                case AppPurchaseLevelEnum.Export:
                    builder.AppendHtmlBody(Locale_UpgradeOffer.NonPro_Feature_Body_Outro_Html);
                    break;

                case AppPurchaseLevelEnum.BabyCare:
                    builder.AppendSpacer();
                    builder.AppendLargeImage(GlobalConstants.IconPaths.Marketing.HandWithHeart);
                    builder.AppendHtmlBody(Locale_ViewAvailableProductUpgrades.BabyCare_OutroBody_Html);
                    break;

                // For Pro and ProFamily, offerType decides how much closing copy appears.
                // RecommendProTrial adds nothing. UpsellFromPro skips the FAQ block but keeps the
                // heart image and the price outro. Any other offer type gets the FAQ, a spacer,
                // the image and the outro.
                case AppPurchaseLevelEnum.ProFamily:
                case AppPurchaseLevelEnum.IAPPro:
                    if (offerType != UpgradeOfferTypeEnum.RecommendProTrial)
                    {
                        if (offerType != UpgradeOfferTypeEnum.UpsellFromPro)
                        {
                            builder.AppendSpacer();
                            builder.AppendLargeImage(GlobalConstants.IconPaths.Marketing.Faq);
                            builder.AppendHtml(Locale_UpgradeToPro.FAQ_Title_Html, CopyTypeEnum.FeatureTitle);
                            builder.AppendFaq(Locale_UpgradeToPro.FAQ_1_Question_Html, Locale_UpgradeToPro.FAQ_1_Answer_Html);
                            builder.AppendFaq(Locale_UpgradeToPro.FAQ_2_Question_Html, Locale_UpgradeToPro.FAQ_2_Answer_Html);
                            builder.AppendFaq(Locale_UpgradeToPro.FAQ_3_Question_Html, Locale_UpgradeToPro.FAQ_3_Answer_Html);
                            builder.AppendFaq(Locale_UpgradeToPro.FAQ_4_Question_Html, Locale_UpgradeToPro.FAQ_4_Answer_Html);
                            // The final true argument applies only to the contact-us entry and
                            // sets it apart from the four numbered questions; what it changes is
                            // decided inside AppendFaq.
                            builder.AppendFaq(Locale_UpgradeToPro.FAQ_ContactUs_Question_Html, Locale_UpgradeToPro.FAQ_ContactUs_Answer_Html, true);
                            builder.AppendSpacer();
                        }

                        // This heart image is appended whether or not the FAQ ran, so in the
                        // UpsellFromPro case it directly follows the reviews.
                        builder.AppendLargeImage(GlobalConstants.IconPaths.Marketing.HandWithHeart);

                        // Without a ProFamily product the price is formatted as an empty string,
                        // so the outro still renders, just with no price in the placeholder slot.
                        var price = proFamilyProduct == null ? string.Empty : proFamilyProduct.AddOnProduct.Price;
                        builder.AppendHtmlBody(string.Format(Locale_UpgradeOffer.ProAndProFamily_Body_Outro_Html, price));
                    }
                    break;
            }

            return builder;
        }

        /// <summary>
        /// Builds the short HTML intro that goes before the body, as one string rather than builder
        /// items. Only IAPPro, Health and BabyCare produce text. The other five named levels, and
        /// any unnamed value (there is no default here), give an empty builder that still passes
        /// through CleanBodyCopy.
        /// </summary>
        public static string GetIntroForProduct(AppPurchaseLevelEnum purchaseLevel, AppPurchaseLevelEnum upsellFromPurchaseLevel, UpgradeOfferTypeEnum offerType)
        {
            // A plain StringBuilder is used because the intro is a single run of HTML, unlike the
            // itemized body.
            var builder = new StringBuilder();

            switch (purchaseLevel)
            {
                case AppPurchaseLevelEnum.IAPPro:
                    // The upsell intro takes priority. If an upsell source is given, the offer
                    // type is never checked. Without one, RecommendProTrial leaves the Pro intro
                    // empty, and any other offer type gets the standard Pro intro.
                    if (upsellFromPurchaseLevel != (AppPurchaseLevelEnum)0)
                    {
                        builder.Append(Locale_UpgradeOffer.Pro_Body_Upsell_Intro_Html);
                        // Adds a left-to-right mark followed by an em space after the intro text.
                        // The mark fixes text direction at that point, and the em space gives a
                        // fixed-width gap before whatever follows.
                        builder.Append("\u200E\u2003");
                    }
                    else if (offerType != UpgradeOfferTypeEnum.RecommendProTrial)
                    {
                        builder.Append(Locale_ViewAvailableProductUpgrades.Pro_IntroBody_Html);
                        builder.Append("\u200E\u2003");
                    }
                    break;

                // Health builds two paragraphs: the cleaned intro body, a double line break, then
                // a multi-feature intro that names the Health product. It ends with a single break
                // and the same mark and em space.
                case AppPurchaseLevelEnum.Health:
                    // The Health intro body is cleaned by itself before being joined, and the
                    // whole string is cleaned again on return. So this part goes through
                    // CleanBodyCopy twice.
                    builder.Append(CopyItemBuilder.CleanBodyCopy(Locale_ViewAvailableProductUpgrades.Health_IntroBody_Html));
                    builder.Append(StandardDoubleLineBreak);
                    builder.Append(string.Format(Locale_UpgradeOffer.Product_Multi_Feature_Intro_Html, GetProductTitle(AppPurchaseLevelEnum.Health)));
                    builder.Append("<br>\u200E\u2003");
                    break;

                case AppPurchaseLevelEnum.BabyCare:
                    builder.Append(Locale_ViewAvailableProductUpgrades.BabyCare_IntroBody_Html);
                    builder.Append("<br>\u200E\u2003");
                    break;

                // These levels are listed so it is explicit that they have no intro text. The
                // method returns the cleaned empty string for them instead of throwing.
                case AppPurchaseLevelEnum.AdFree:
                case AppPurchaseLevelEnum.Export:
                case AppPurchaseLevelEnum.AllStats:
                case AppPurchaseLevelEnum.ProFamily:
                case AppPurchaseLevelEnum.MilkBank:
                    break;
            }

            // Every path returns through CleanBodyCopy, so the intro gets the same treatment the
            // builder gives body copy.
            return CopyItemBuilder.CleanBodyCopy(builder.ToString());
        }

        #region Private Method(s)

        /// <summary>
        /// Appends one section per product in a fixed order: Health, BabyCare, MilkBank, AllStats,
        /// Export, AdFree. The section whose level equals upsellFromPurchaseLevel is skipped. For
        /// example, an upsell from Health yields five sections starting with BabyCare, while a
        /// value matching none of the six keeps all six. Every section that runs ends with a
        /// spacer, which is why the review pass adds none for Pro.
        /// </summary>
        private static void AppendProFeatureCopy(CopyItemBuilder builder, AppPurchaseLevelEnum upsellFromPurchaseLevel)
        {
            // The Health and BabyCare sections start with the uppercased title and have no product
            // image, because each of their feature items already carries its own icon. The other
            // four sections put a product image before the title.
            if (AppPurchaseLevelEnum.Health != upsellFromPurchaseLevel)
            {
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.Health));
                AppendHealthFeatureCopy(builder);
                builder.AppendSpacer();
            }

            if (AppPurchaseLevelEnum.BabyCare != upsellFromPurchaseLevel)
            {
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.BabyCare));
                AppendBabyCareFeatureCopy(builder);
                builder.AppendSpacer();
            }

            if (AppPurchaseLevelEnum.MilkBank != upsellFromPurchaseLevel)
            {
                builder.AppendImage(GlobalConstants.IconPaths.Settings.MilkBank);
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.MilkBank));
                // MilkBank uses a shorter benefits text written for the Pro list, while AllStats,
                // Export and AdFree reuse the same benefits text as their own product pages.
                AppendBody(builder, Locale_ProductFeatureCopy.MilkBank_ShortBenefitsForPro_Html);
                builder.AppendSpacer();
            }

            if (AppPurchaseLevelEnum.AllStats != upsellFromPurchaseLevel)
            {
                builder.AppendImage(GlobalConstants.IconPaths.Reporting.StatsAndTrends);
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.AllStats));
                AppendBody(builder, Locale_ProductFeatureCopy.AllStats_Benefits_Html);
                builder.AppendSpacer();
            }

            if (AppPurchaseLevelEnum.Export != upsellFromPurchaseLevel)
            {
                builder.AppendImage(GlobalConstants.IconPaths.Reporting.Export);
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.Export));
                AppendBody(builder, Locale_ProductFeatureCopy.Export_Benefits_Html);
                builder.AppendSpacer();
            }

            if (AppPurchaseLevelEnum.AdFree != upsellFromPurchaseLevel)
            {
                builder.AppendImage(GlobalConstants.IconPaths.Marketing.SmilingSun);
                AppendProductTitle(builder, GetProductTitle(AppPurchaseLevelEnum.AdFree));
                AppendBody(builder, Locale_ProductFeatureCopy.AdFree_Benefits_Html);
                builder.AppendSpacer();
            }
        }

        /// <summary>
        /// Appends eight Health features in display order, each as icon, feature title, then body.
        /// It is shared by the Health product page and the Health section of the Pro list, so
        /// editing it changes both.
        /// </summary>
        private static void AppendHealthFeatureCopy(CopyItemBuilder builder)
        {
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_DoctorVisit_Title, Locale_ProductFeatureCopy.Health_DoctorVisit_Benefits_Html, GlobalConstants.IconPaths.Health.DoctorVisit);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_Illness_Title, Locale_ProductFeatureCopy.Health_Illness_Benefits_Html, GlobalConstants.IconPaths.Health.Illness);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_GrowthCharts_Title, Locale_ProductFeatureCopy.Health_GrowthChart_Benefits_Html, GlobalConstants.IconPaths.Reporting.Growth);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_Supplement_Title, Locale_ProductFeatureCopy.Health_Supplement_Benefits_Html, GlobalConstants.IconPaths.Health.Supplement);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_PediatricianReport_Title, Locale_ProductFeatureCopy.Health_PediatricianReport_Benefits_Html, GlobalConstants.IconPaths.Reporting.PediatricianReport);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_Allergy_Title, Locale_ProductFeatureCopy.Health_Allergy_Benefits_Html, GlobalConstants.IconPaths.Health.Allergy);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_Vaccine_Title, Locale_ProductFeatureCopy.Health_Vaccine_Benefits_Html, GlobalConstants.IconPaths.Reporting.Vaccines);
            // The body resource name is spelled MedicineCabinent here and in the menu lookup
            // below; it must match the resource as written.
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.Health_MedicineCabinet_Title, Locale_ProductFeatureCopy.Health_MedicineCabinent_Benefits_Html, GlobalConstants.IconPaths.Health.MedicineCabinet);
        }

        /// <summary>
        /// Appends seven BabyCare features as icon, title, then body. It is shared by the BabyCare
        /// page and the Pro list, just like the Health list above.
        /// </summary>
        private static void AppendBabyCareFeatureCopy(CopyItemBuilder builder)
        {
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_BathTime_Title, Locale_ProductFeatureCopy.BabyCare_BathTime_Benefits_Html, GlobalConstants.IconPaths.BabyCare.BathTime);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_Massage_Title, Locale_ProductFeatureCopy.BabyCare_Massage_Benefits_Html, GlobalConstants.IconPaths.BabyCare.Massage);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_NailClipping_Title, Locale_ProductFeatureCopy.BabyCare_NailClipping_Benefits_Html, GlobalConstants.IconPaths.BabyCare.NailClipping);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_Playtime_Title, Locale_ProductFeatureCopy.BabyCare_Playtime_Benefits_Html, GlobalConstants.IconPaths.BabyCare.Playtime);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_OralCare_Title, Locale_ProductFeatureCopy.BabyCare_OralCare_Benefits_Html, GlobalConstants.IconPaths.BabyCare.OralCare);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_Outdoor_Title, Locale_ProductFeatureCopy.BabyCare_Outdoor_Benefits_Html, GlobalConstants.IconPaths.BabyCare.Outdoor);
            AppendFeatureTitleAndBody(builder, Locale_ProductFeatureCopy.BabyCare_Reading_Title, Locale_ProductFeatureCopy.BabyCare_Reading_Benefits_Html, GlobalConstants.IconPaths.BabyCare.Reading);
        }

        /// <summary>
        /// Product titles are uppercased with ToUpper(), which follows the current culture, so the
        /// casing of localized titles depends on the device language. A null title would throw
        /// here.
        /// </summary>
        private static void AppendProductTitle(CopyItemBuilder builder, string title) => builder.AppendProductTitle(title.ToUpper());

        /// <summary>
        /// Appends a feature title with an optional icon before it, then the body. With no
        /// iconPath, only the title and body are added.
        /// </summary>
        private static void AppendFeatureTitleAndBody(CopyItemBuilder builder, string header, string body, string iconPath = null)
        {
            AppendFeatureTitle(builder, header, iconPath);
            AppendBody(builder, body);
        }

        /// <summary>
        /// The image is added first, so it sits above the title it belongs to.
        /// </summary>
        private static void AppendFeatureTitle(CopyItemBuilder builder, string header, string iconPath)
        {
            if (iconPath != null)
            {
                builder.AppendImage(iconPath);
            }

            builder.AppendHtml(header, CopyTypeEnum.FeatureTitle);
        }

        /// <summary>
        /// All body paragraphs in this class go through this single method to AppendHtmlBody,
        /// giving one place to change how benefit copy is added.
        /// </summary>
        private static void AppendBody(CopyItemBuilder builder, string body) => builder.AppendHtmlBody(body);

        /// <summary>
        /// Maps a purchase level to its localized product title. It is used for upsell
        /// subheadlines, Pro section titles and the Health multi-feature intro. Despite the
        /// parameter name, it is called with any level.
        /// </summary>
        private static string GetProductTitle(AppPurchaseLevelEnum upsellFromPurchaseLevel)
        {
            switch (upsellFromPurchaseLevel)
            {
                case AppPurchaseLevelEnum.IAPPro:
                    return Locale_UpgradeToProProductDetails.Pro_Title;

                case AppPurchaseLevelEnum.AdFree:
                    return Locale_UpgradeToProProductDetails.AdFree_Title;

                case AppPurchaseLevelEnum.Health:
                    return Locale_UpgradeToProProductDetails.Health_Title;

                case AppPurchaseLevelEnum.Export:
                    return Locale_UpgradeToProProductDetails.Export_Title;

                case AppPurchaseLevelEnum.AllStats:
                    return Locale_UpgradeToProProductDetails.AllStats_Title;

                case AppPurchaseLevelEnum.BabyCare:
                    return Locale_UpgradeToProProductDetails.BabyCare_Title;

                case AppPurchaseLevelEnum.MilkBank:
                    return Locale_UpgradeToProProductDetails.MilkBank_Title;

                case AppPurchaseLevelEnum.ProFamily:
                    return Locale_UpgradeToProProductDetails.ProFamily_Title;

                // Throws with the parameter name for any value outside the eight levels, including
                // zero. Callers only pass zero after checking it first.
                default:
                    throw new ArgumentOutOfRangeException("upsellFromPurchaseLevel", upsellFromPurchaseLevel, null);
            }
        }

        /// <summary>
        /// Maps a settings menu item to the pop-up HTML that describes the feature behind it. These
        /// are the pop-up versions of the Health, BabyCare and MilkBank benefits, which are
        /// separate resources from the product-page feature copy.
        /// </summary>
        public static string GetUpgradeOfferForMenuItemHtml(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems menuItem)
        {
            switch (menuItem)
            {
                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Allergy:
                    return Locale_ProductFeaturePopUpCopy.Health_Allergy_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DoctorVisit:
                    return Locale_ProductFeaturePopUpCopy.Health_DoctorVisit_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Illness:
                    return Locale_ProductFeaturePopUpCopy.Health_Illness_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MedicineCabinet:
                    return Locale_ProductFeaturePopUpCopy.Health_MedicineCabinent_Benefits_Html;

                // ManualVaccine and Vaccines both return the same vaccine benefits text, so a
                // change to that resource affects both menu items.
                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVaccine:
                    return Locale_ProductFeaturePopUpCopy.Health_Vaccine_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement:
                    return Locale_ProductFeaturePopUpCopy.Health_Supplement_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Growth:
                    return Locale_ProductFeaturePopUpCopy.Health_GrowthChart_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Vaccines:
                    return Locale_ProductFeaturePopUpCopy.Health_Vaccine_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.PediatricianReport:
                    return Locale_ProductFeaturePopUpCopy.Health_PediatricianReport_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BathTime:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_BathTime_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Massage:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_Massage_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.NailClipping:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_NailClipping_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Playtime:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_Playtime_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.OralCare:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_OralCare_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Outdoor:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_Outdoor_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Reading:
                    return Locale_ProductFeaturePopUpCopy.BabyCare_Reading_Benefits_Html;

                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MilkBank:
                    return Locale_ProductFeaturePopUpCopy.MilkBank_Benefits_Html;

                // - These are no popups available for these
                case global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllReporting:
                    // AllReporting returns an empty string instead of throwing, so callers can
                    // tell there is no pop-up for it without catching an exception.
                    return string.Empty;

                // Any menu item not listed above throws with the parameter name. A new menu item
                // that should show a pop-up needs its own case here.
                default:
                    throw new ArgumentOutOfRangeException("menuItem", menuItem, null);
            }
        }

        #endregion Private Method(s)
    }
}
