/*
 * Provides a scrollable sleep-activity input panel that exposes its notes editor and a bindable
 * sleep timer and running flag, and passes pause and resume calls to its timer button. A change to
 * the running flag reshapes the time fields: while running, the end-time entry is hidden and the
 * start-time entry widens.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.Sleeping;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels;

public partial class SleepingInputPanel : ScrollView
{
    public SleepingInputPanel()
    {
        InitializeComponent();
    }

    public cEditor PublicNotesControl => ActivityNotesView.NotesEditor;

    public FenraVel.Models.Controls.SleepTimer BP_SleepTimer
    {
        get { return (FenraVel.Models.Controls.SleepTimer)GetValue(BP_SleepTimerProperty); }
        set { SetValue(BP_SleepTimerProperty, value); }
    }

    public bool BP_TimerIsRunning
    {
        get { return (bool)GetValue(BP_TimerIsRunningProperty); }
        set { SetValue(BP_TimerIsRunningProperty, value); }
    }

    private static void BP_TimerIsRunningChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        // The callback is static, so it reaches the panel through the bindable object and does
        // nothing for any other type.
        if (bindable is not SleepingInputPanel sleepingInputPanel)
            return;

        if (oldvalue == newvalue)
            return;

        sleepingInputPanel.TimerStateChanged((bool)newvalue);
    }

    private void TimerStateChanged(bool isRunning)
    {
        AddNewEndTimeContainer.IsVisible = !isRunning;
        // Example: isRunning true gives a column span of 2, and false gives 1 beside the visible
        // end-time container.
        Grid.SetColumnSpan(AddNewStartTimeContainer, isRunning ? 2 : 1);
    }

    public void PauseTimer()
    {
        TimerButton.PauseTimer();
    }

    public void ResumeTimer()
    {
        TimerButton.ResumeTimer();
    }

    public Command EditSessionLengthPanelCommand
    {
        get
        {
            // Each get builds a new Command whose action only shows the cannot-edit message.
            return new Command(
                execute: () => GlobalServices.NotificationService.DisplayMessage(
                    Locale_Sleeping.Notification_CannotEditSleepSessionLength_Message,
                    Locale_Sleeping.Notification_CannotEditSleepSessionLength_Caption)
            );
        }
    }
}
