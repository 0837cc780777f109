/*
 * Start-up flow modes, with Unknown as the zero default.
 */
namespace FenraVel.ViewModels.Settings.StartUp
{
    public enum StartUpFlowMode
    {
        Unknown,
        CreateFamily,
        JoinFamily,
        ExistingUser
    }
}
