/*
 * Prompt steps: first, second, and the has-activities case.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public enum PromptLevelEnum
    {
        First,
        Second,
        HasActivities
    }
}
