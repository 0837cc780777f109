/*
 * Page that, each time it leaves the screen, refreshes its bound ActivitySummaryViewModel: reloads
 * data, signals the activities filter status and saves settings.
 */
using FenraVel.ViewModels.Reporting.DailyActivity;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivitySummaryParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickActivityTypePage : cBasePage
    {
        public PickActivityTypePage()
		{
			InitializeComponent();
		}

		protected override void OnDisappearing()
		{
            base.OnDisappearing();

            ActivitySummaryViewModel vm = BindingContext as ActivitySummaryViewModel;
            // If the binding context is missing or of another type, nothing is reloaded or saved.
            if (vm == null)
            {
                return;
            }

            // Data is reloaded first; the filter-status notification and settings save follow.
            vm.LoadData();

            vm.RaisePropertyChangedForActivitiesFilterStatus();
            vm.SaveSettings();
        }

	}
}
