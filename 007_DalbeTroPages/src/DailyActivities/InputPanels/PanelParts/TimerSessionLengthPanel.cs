/*
 * Shows one label, and Refresh recomputes its text and size whenever any of the five bindable
 * properties changes. While the timer is in use, the label shows BP_TimerLength; otherwise it
 * shows BP_SessionLength read as seconds. IsRunningFontSizeLarger is a plain property, so a change
 * to it takes effect only at the next Refresh.
 */
using System;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    /// <summary>
    /// The length of a session: the timer's running length while the timer is used, otherwise
    /// the length saved on the entry (seconds).
    /// </summary>
    public class TimerSessionLengthPanel : ContentView
    {
        /// <summary>
        /// All five properties go through Create, which attaches the same Refresh to each of them.
        /// </summary>
        public static readonly BindableProperty BP_IsUsingTimerProperty = Create(nameof(BP_IsUsingTimer), typeof(bool));
        public static readonly BindableProperty BP_TimerLengthProperty = Create(nameof(BP_TimerLength), typeof(TimeSpan));
        public static readonly BindableProperty BP_PreviousSessionLengthProperty = Create(nameof(BP_PreviousSessionLength), typeof(TimeSpan), BindingMode.TwoWay);
        public static readonly BindableProperty BP_TimerIsRunningProperty = Create(nameof(BP_TimerIsRunning), typeof(bool));
        public static readonly BindableProperty BP_SessionLengthProperty = Create(nameof(BP_SessionLength), typeof(int), BindingMode.TwoWay);

        /// <summary>
        /// Centered vertically so that a change between the Medium and Large sizes stays aligned
        /// with whatever sits beside it.
        /// </summary>
        private readonly cLabel _length = new cLabel { VerticalOptions = LayoutOptions.Center };

        public TimerSessionLengthPanel()
        {
            Content = _length;
        }

        /// <summary>
        /// Value types get their zero as the default (false, a zero TimeSpan, 0), so the getters'
        /// unboxing casts always find a value. The mode is OneWay unless one is given.
        /// </summary>
        private static BindableProperty Create(string name, Type type, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, type, typeof(TimerSessionLengthPanel), type.IsValueType ? Activator.CreateInstance(type) : null, mode,
                propertyChanged: (b, o, n) => ((TimerSessionLengthPanel)b).Refresh());

        /// <summary>
        /// While the timer runs its length shows in a larger font.
        /// </summary>
        public bool IsRunningFontSizeLarger { get; set; }

        public bool BP_IsUsingTimer { get => (bool)GetValue(BP_IsUsingTimerProperty); set => SetValue(BP_IsUsingTimerProperty, value); }
        public TimeSpan BP_TimerLength { get => (TimeSpan)GetValue(BP_TimerLengthProperty); set => SetValue(BP_TimerLengthProperty, value); }
        public TimeSpan BP_PreviousSessionLength { get => (TimeSpan)GetValue(BP_PreviousSessionLengthProperty); set => SetValue(BP_PreviousSessionLengthProperty, value); }
        public bool BP_TimerIsRunning { get => (bool)GetValue(BP_TimerIsRunningProperty); set => SetValue(BP_TimerIsRunningProperty, value); }
        public int BP_SessionLength { get => (int)GetValue(BP_SessionLengthProperty); set => SetValue(BP_SessionLengthProperty, value); }

        private void Refresh()
        {
            // Example: when the timer is not in use and BP_SessionLength is 3725, the length is 1
            // hour, 2 minutes and 5 seconds.
            var length = BP_IsUsingTimer ? BP_TimerLength : TimeSpan.FromSeconds(BP_SessionLength);
            // The colons are escaped because they are literal characters in a custom TimeSpan
            // format. The 3725-second example shows as "1:02:05".
            _length.Text = length.ToString(@"h\:mm\:ss");
            // The label is Large only when the option is on and the timer is also running; in
            // every other case it is Medium.
            _length.FontSize = IsRunningFontSizeLarger && BP_TimerIsRunning
                ? Device.GetNamedSize(NamedSize.Large, typeof(Label))
                : Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        }
    }
}
