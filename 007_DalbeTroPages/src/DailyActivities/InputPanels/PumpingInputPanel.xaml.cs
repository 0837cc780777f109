/*
 * Provides a Xamarin.Forms scroll panel for entering a pumping activity. Callers reach its notes
 * editor, a bindable pumping timer, and pause and resume calls that are passed to the timer
 * button. It also offers commands that warn when the type is changed while the timer runs, and
 * that show milk bank information or an upgrade offer, depending on an add-on setting.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common;
using FenraVel.Common.PCL.Common;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models;
using FenraVel.Models.Controls;
using FenraVel.Resx.DailyActivity.Pumping;
using FenraVel.Resx.Shared;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PumpingInputPanel : Xamarin.Forms.ScrollView
	{
        #region public properties

        public PumpingInputPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives callers direct access to the editor inside ActivityNotesView.
        /// </summary>
        public DalbeTro.Common.CustomControls.Base.cEditor PublicNotesControl => ActivityNotesView.NotesEditor;
        
        /// <summary>
        /// Stored through BP_PumpingTimerProperty with GetValue and SetValue so the timer can be
        /// data-bound; the getter's cast expects a PumpingTimer or null.
        /// </summary>
        public PumpingTimer BP_PumpingTimer
        {
            get
            {
                return (PumpingTimer)this.GetValue(BP_PumpingTimerProperty);
            }
            set
            {
                this.SetValue(BP_PumpingTimerProperty, value);
            }
        }

        public Command PreventChangingTypeCommand
        {
            get
            {
                // Every read of this property builds a new Command, and with no CanExecute it can
                // always run.
                return new Command(() =>
              {
                  GlobalServices.NotificationService.DisplayMessage(Locale_Pumping.Notify_CannotChangeTypeTimerRunning_Message, Locale_Pumping.Notify_CannotChangeTypeTimerRunning_Caption);
              });
            }
        }

        #endregion

        /// <summary>
        /// Passes the call on to TimerButton, which holds the running timer.
        /// </summary>
        public void PauseTimer()
        {
            this.TimerButton.PauseTimer();
        }

        public void ResumeTimer()
        {
            this.TimerButton.ResumeTimer();
        }

        #region Milk Bank
        public Command DisplayMilkBankInfoCommand
        {
            get
            {
                return new Command(async () => 
                {
                    await DisplayMilkBankInfo();
                });
            }
        }

        async Task DisplayMilkBankInfo()
        {
            // If the milk bank add-on is off, an upgrade offer is sent through the MVVM Light
            // messenger and no information is shown.
            if (!GlobalSettings.AddOnFeatures.IsMilkBankEnabled)
            {
                Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(ValidMenuItems.MilkBank, false));
                return;
            }

            // Shows the deposit caption and message with a single OK button and awaits the prompt.
            await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_Pumping.Notify_DepositInMilkBank_Caption, Locale_Pumping.Notify_DepositInMilkBank_Message,
                    new string[] { Locale_Shared.OkButtonLabel });
        }
        #endregion
    }
}
