using System.ComponentModel;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Reporting.ActivityStatsParts;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting
{
    /// <summary>
    /// The stats of one activity (or all of them) over a date range, from the locator's
    /// ActivityStatsViewModel: the chosen activity's stats panel is shown bound to its part of the
    /// view model, and a change of activity or range reloads the data.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityStatsPage : cBasePage
    {
        public ActivityStatsPage()
        {
            InitializeComponent();

            ShowPanelForSelectedActivity((ActivityStatsViewModel)BindingContext);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The view model outlives the page (the locator keeps it), so the page listens only
            // while it is shown.
            var vm = (ActivityStatsViewModel)BindingContext;
            vm.PropertyChanged += ViewModelPropertyChanged;

            await vm.RefreshData();
        }

        protected override void OnDisappearing()
        {
            ((ActivityStatsViewModel)BindingContext).PropertyChanged -= ViewModelPropertyChanged;

            base.OnDisappearing();
        }

        async void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = (ActivityStatsViewModel)sender;

            if (e.PropertyName == nameof(ActivityStatsViewModel.SelectedActivity))
            {
                ShowPanelForSelectedActivity(vm);
                await vm.RefreshData();
            }
            else if (e.PropertyName == nameof(ActivityStatsViewModel.SelectedDateRange))
            {
                await vm.RefreshData();
            }
        }

        /// <summary>
        /// Diaper changes, pumping and supplements have no stats panel in this app, so for them the
        /// page shows only the pickers.
        /// </summary>
        void ShowPanelForSelectedActivity(ActivityStatsViewModel vm)
        {
            View panel = null;
            object part = null;

            switch (vm.SelectedActivity)
            {
                case ValidMenuItems.All:
                case ValidMenuItems.DailyActivitySummary:
                    panel = new AllStatsPanel();
                    part = vm.AllStatViewModelPart;
                    break;
                case ValidMenuItems.BottleFeeding:
                    panel = new BottleFeedingStatsPanel();
                    part = vm.BottleFeedingStatViewModelPart;
                    break;
                case ValidMenuItems.BreastFeeding:
                    panel = new BreastFeedingStatsPanel();
                    part = vm.BreastFeedingStatViewModelPart;
                    break;
                case ValidMenuItems.Crying:
                    panel = new CryingStatsPanel();
                    part = vm.CryingStatViewModelPart;
                    break;
                case ValidMenuItems.Sleeping:
                    panel = new SleepingStatsPanel();
                    part = vm.SleepingStatViewModelPart;
                    break;
                case ValidMenuItems.SolidFoodFeeding:
                    panel = new SolidFoodFeedingStatsPanel();
                    part = vm.SolidFoodFeedingStatViewModelPart;
                    break;
                case ValidMenuItems.TummyTime:
                    panel = new TummyTimeStatsPanel();
                    part = vm.TummyTimeStatViewModelPart;
                    break;
            }

            if (panel != null)
            {
                panel.BindingContext = part;
            }

            StatsPanelHost.Content = panel;
        }
    }
}
