/*
 * Empty messenger signal on which each glance item re-raises all its properties.
 */
namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class GlanceRefreshTimesMessage
    {
    }
}
