/*
 * Tags grouping FAQ entries by area, with General as the zero default.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Help
{
    public enum FaqTagEnum
    {
        General,
        MainPage,
        ActivitySettings,
        BreastFeeding,
        Health,
        Sharing,
        Upgrade,
        Reminders,
        MilkBank
    }
}
