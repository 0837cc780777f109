/*
 * Registers two two-way bindable properties on the sleeping panel: a sleep timer, default null,
 * and a running flag, default false, whose changes call BP_TimerIsRunningChanged.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    public partial class SleepingInputPanel : ScrollView
    {
#region BindableProperties
        /// <summary>
        /// TwoWay means a timer assigned inside the panel is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty BP_SleepTimerProperty = BindableProperty.Create(nameof(BP_SleepTimer),
            typeof(FenraVel.Models.Controls.SleepTimer),
            typeof(SleepingInputPanel),
            (object)null,
            BindingMode.TwoWay);

        /// <summary>
        /// Xamarin.Forms invokes the callback after the stored flag changes value.
        /// </summary>
        public static readonly BindableProperty BP_TimerIsRunningProperty = BindableProperty.Create(
            nameof(BP_TimerIsRunning),
            typeof(bool),
            typeof(SleepingInputPanel), false, BindingMode.TwoWay,
            propertyChanged: BP_TimerIsRunningChanged);
#endregion
    }
}
