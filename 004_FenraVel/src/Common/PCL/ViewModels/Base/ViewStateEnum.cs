/*
 * Lists the view states a screen can show, from busy to loaded data.
 */
namespace FenraVel.Common.PCL.ViewModels.Base
{
    public enum ViewStateEnum
    {
        IsBusy,
        NoItemsFound,
        WelcomeMessage,
        DataLoaded,
        OnlyTodayActivitiesRecordedForToday
    }
}
