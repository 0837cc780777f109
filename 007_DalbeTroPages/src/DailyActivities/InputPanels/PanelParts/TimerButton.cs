/*
 * Wraps a single button that sets a BaseTimer's StateEnum and keeps its label in step with the
 * timer's IsRunning. Setting BP_Timer moves the PropertyChanged subscription from the old timer to
 * the new one, so the label follows whichever timer is bound. PauseTimer and ResumeTimer are meant
 * to be called as a pair while the page hides and reappears.
 */
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    /// <summary>
    /// Starts and stops an activity's timer: a tap runs a stopped or paused timer and stops a
    /// running one (the view models' pause, which keeps the time counted); the page's own pause
    /// when it goes out of sight is Paused.
    /// </summary>
    public class TimerButton : ContentView
    {
        /// <summary>
        /// The property-changed callback receives both timers, so the subscription can move from
        /// the old one to the new one.
        /// </summary>
        public static readonly BindableProperty BP_TimerProperty = BindableProperty.Create(nameof(BP_Timer), typeof(BaseTimer), typeof(TimerButton), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TimerButton)b).TimerChanged((BaseTimer)o, (BaseTimer)n));

        private readonly cButton _button = new cButton();

        public TimerButton()
        {
            // With no timer, a tap does nothing. A running timer becomes Stopped, and a stopped or
            // paused timer becomes Running.
            _button.Clicked += (sender, e) =>
            {
                if (BP_Timer == null)
                    return;
                BP_Timer.StateEnum = BP_Timer.IsRunning ? TimerStateEnum.Stopped : TimerStateEnum.Running;
            };
            Content = _button;
            // Sets a label before any timer is bound.
            RefreshText();
        }

        public BaseTimer BP_Timer
        {
            get => (BaseTimer)GetValue(BP_TimerProperty);
            set => SetValue(BP_TimerProperty, value);
        }

        public void PauseTimer()
        {
            // Only a running timer is paused; a stopped timer is left alone.
            if (BP_Timer != null && BP_Timer.IsRunning)
                BP_Timer.StateEnum = TimerStateEnum.Paused;
        }

        public void ResumeTimer()
        {
            // Only a Paused timer resumes, so a timer the user stopped before the page hid stays
            // stopped.
            if (BP_Timer != null && BP_Timer.StateEnum == TimerStateEnum.Paused)
                BP_Timer.StateEnum = TimerStateEnum.Running;
        }

        private void TimerChanged(BaseTimer oldTimer, BaseTimer newTimer)
        {
            // Unhooking the old timer stops a replaced timer from changing this button's label.
            if (oldTimer != null)
                oldTimer.PropertyChanged -= TimerPropertyChanged;
            if (newTimer != null)
                newTimer.PropertyChanged += TimerPropertyChanged;
            RefreshText();
        }

        private void TimerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other timer properties never touch the label.
            if (e.PropertyName == nameof(BaseTimer.IsRunning))
                RefreshText();
        }

        private void RefreshText()
        {
            // The label depends only on IsRunning. With no timer, the button shows the label for a
            // timer that is not running.
            _button.Text = BP_Timer != null && BP_Timer.IsRunning ? "\u275A\u275A" : "\u25B6";
        }
    }
}
