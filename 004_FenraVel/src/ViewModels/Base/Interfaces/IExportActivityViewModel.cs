/*
 * Export view model contract; PostInit supplies the activity and child names.
 */
namespace FenraVel.ViewModels.Base.Interfaces
{
    public interface IExportActivityViewModel
    {
        string ActivityName { get; }
        void PostInit(string activityName, string childName);
    }
}
