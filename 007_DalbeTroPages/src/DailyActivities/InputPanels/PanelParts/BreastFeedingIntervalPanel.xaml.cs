/*
 * A Xamarin.Forms grid holds a two-way bindable BreastFeeding record and opens an edit page for
 * its intervals. EditIntervals skips records with no intervals and shows a prompt if any interval
 * has zero length. Otherwise it builds an edit view model from the app locator, loads the record
 * into it and pushes the edit page.
 */
using FenraVel.Common.PCL.ViewModels.DailyActivity.Parts;
using FenraVel.Common.Services;
using FenraVel.Models.DailyActivity;
using DalbeTro.Pages.DailyActivities.InputPanels.EditDetailPages;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppResources = FenraVel.Resx.DailyActivity.BreastFeeding.Locale_BreastFeeding;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreastFeedingIntervalPanel : Grid
    {
        public BreastFeedingIntervalPanel()
        {
            InitializeComponent();
        }

        //Binding Context Data Propert
        public static readonly BindableProperty BP_BreastFeedingProperty = BindableProperty.Create(
            "BP_BreastFeeding", typeof(BreastFeeding), typeof(BreastFeedingIntervalPanel), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Typed wrapper over the bindable property; with the TwoWay default, changes made here can
        /// flow back to the bound source.
        /// </summary>
        public BreastFeeding BP_BreastFeeding {
            get => (BreastFeeding)GetValue(BP_BreastFeedingProperty);
            set => SetValue(BP_BreastFeedingProperty, value);
        }

        /// <summary>
        /// The getter builds a new Command on each read, wrapping EditIntervals for XAML bindings.
        /// </summary>
        public Command EditIntervalsCommand => new Command(async () => await EditIntervals());

        public async Task EditIntervals()
        {
            // Cannot update if no timers
            if (BP_BreastFeeding.Intervals.Count == 0)
                return;

            // A zero Length is taken as a timer still running, going by the message captions. For
            // example, intervals of 5 minutes and zero show the prompt and stop before navigation.
            if (BP_BreastFeeding.Intervals.Any(s => s.Length == System.TimeSpan.Zero))
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(AppResources.Notification_TimerRunning_Caption, AppResources.Notification_TimerRunning_Message, new[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            var vm = new EditBreastFeedingIntervalsViewModel(App.Locator.BreastFeedingViewModel, App.Locator.ReferenceDataViewModels.BreastFeedingStopReasons);

            // Loads the current record into the view model before the page is built around it.
            vm.PrepData(BP_BreastFeeding);

            var page = new EditBreastFeedingIntervalsPage(vm);

            await Navigation.PushAsync(page);
        }

        
        

    }
}
