/*
 * Sleeping-activity input panel, a scrollable view that exposes state from the markup-defined
 * control thisControl: validation errors, activity reports, the interruption panel and whether a
 * total sleep length counts as set. A bindable boolean tracks whether the sleep timer is running,
 * so it can be bound and also read through IsTimerRunning.
 */
using System;
using Funq;
using FenraVel.Common.PCL.Common;
using DalbeTro.Common;
using FenraVel.Resx.Shared;
using FenraVel.Models.Enums;
using Xamarin.Forms;
using FenraVel.Resx.DailyActivity.Sleeping;
using System.Collections.Generic;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Pages.DailyActivities.InputPanels.PanelParts;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    public partial class SleepingInputPanel : ScrollView, IActivityInputPanel
    {
        #region constructor

        public SleepingInputPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region public properties

        public bool HasValidationErrors
        {
            get => thisControl.ValidationErrors.Count > 0;
        }

        /// <summary>
        /// Returns true at once when the sleep timer's OverwriteCanDelete flag is set. Otherwise it
        /// compares the interruption count with the total seconds, so 3 interruptions against 0
        /// seconds gives false.
        /// </summary>
        public bool HasSetTotalSleepLength
        {
            get
            {
                if (MyLocator.SleepingViewModel.BP_SleepTimer.OverwriteCanDelete)
                    return true;

                return Interruptions.CurrentList.Count < CurrentSleeping.TotalSleepInSeconds;
            }
        }

        public List<ActivityReportModel> ActivityReports
        {
            // ToCollection runs on every read rather than the result being stored.
            get => thisControl.ActivityReport.ToCollection();
        }

        public SleepInterruptionPanel InterruptionsPanel
        {
            get => thisControl.SleepInterruptionPanel;
        }

        /// <summary>
        /// Reads the same bindable property as BP_TimerIsRunning but offers no setter.
        /// </summary>
        public bool IsTimerRunning
        {
            get => (bool)GetValue(BP_TimerIsRunningProperty);
        }

        #endregion

        #region BP_TimerIsRunning Left Public for Binding

        /// <summary>
        /// Defaults to false, so a panel reports no running timer until a binding or caller sets
        /// it.
        /// </summary>
        public static readonly BindableProperty BP_TimerIsRunningProperty =
            BindableProperty.Create(
                nameof(BP_TimerIsRunning),
                typeof(bool),
                typeof(SleepingInputPanel),
                default(bool)
                );

        public bool BP_TimerIsRunning
        {
            get => (bool)GetValue(BP_TimerIsRunningProperty);
            set => SetValue(BP_TimerIsRunningProperty, value);
        }

        #endregion
    }
}
