/*
 * Kinds of copy block, from headlines and body text to images, FAQs, reviews and spacers.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts
{
    public enum CopyTypeEnum
    {
        Headline,
        SubHeadline,
        ProductTitle,
        FeatureTitle,
        Body,
        Image,
        LargeImage,
        Faq,
        ReviewIntro,
        Review,
        Spacer
    }
}
