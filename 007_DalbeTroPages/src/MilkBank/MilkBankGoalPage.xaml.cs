/*
 * Code-behind for a Xamarin.Forms page that logs a navigation analytics event when built and
 * exposes a command that readies the milk bank settings view model before pushing the goal
 * settings page.
 */
using System;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.MilkBank;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankGoalPage : cBasePage
    {
        public MilkBankGoalPage()
        {
            InitializeComponent();
            FenraVel.Common.Services.GlobalServices.Analytics.TrackPageNavigation("MilkBankGoal");
        }

        public Command GoalSettingsCommand
        {
            get
            {
                // Each read of the property builds a new Command.
                return new Command(async () => 
                {
                    // Awaited first so the settings are prepared before the edit page appears.
                    await App.Locator.MilkBankSettingsViewModel.PrepSettingsForEdit();

                    MilkBankGoalSettingsPage page = new MilkBankGoalSettingsPage();
                    await this.Navigation.PushAsync(page);
                });
            }
        }
    }
}
