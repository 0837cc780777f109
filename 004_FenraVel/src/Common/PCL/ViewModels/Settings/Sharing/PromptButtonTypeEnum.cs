/*
 * Buttons of the sharing prompts, named by case and step: Single and Multiple each have two First
 * and two Second buttons, and HasActivities has three of its own.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public enum PromptButtonTypeEnum
    {
        SingleFirstNoDifferent,
        SingleFirstYesSame,
        SingleSecondInactivateChildProfile,
        SingleSecondCancel,
        MultipleFirstNoDifferent,
        MultipleFirstYesSomeOrAllSame,
        MultipleSecondInactivateChildProfile,
        MultipleSecondCancel,
        HasActivitiesContactUsFirst,
        HasActivitiesInactiveAndJoin,
        HasActivitiesCancel
    }
}
