/*
 * Swaps the report list shown under an activity picker: when the picker's selected item changes,
 * the page puts the matching list control into the results content area and sets the matching
 * background icon. Each list control is created on its first selection and kept in a field, so
 * returning to an activity reuses the same instance.
 */
using System.ComponentModel;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Reporting.DailyActivity;
using DalbeTro.Pages.Reporting.ActivityDetailParts;
using FenraVel.Resx.Settings.MenuItems;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.DailyActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityDetailPage : cBasePage
	{
        /// <summary>
        /// Lazily created list controls, one per activity; each stays null until its activity is
        /// first selected.
        /// </summary>
        private BottleFeedingList _bottleFeedingList;
        private BreastFeedingList _breastFeedingList;
        private DiaperChangeList _diaperChangeList;
        private PumpingList _pumpingList;
        private SleepingList _sleepingList;

		public ActivityDetailPage ()
		{
			InitializeComponent ();

			// Fires for every picker property change; the handler keeps only SelectedItem changes.
			ActivityPicker.PropertyChanged += ActivityPickerOnPropertyChanged;

		    // Applies the initial selection, but does nothing if the binding context is not yet an
		    // ActivityDetailViewModel, leaving the panel empty until the selection changes.
		    ShowContentPanel();
        }

	    private void ActivityPickerOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
	    {
	        if (propertyChangedEventArgs.PropertyName != nameof(Picker.SelectedItem))
                return;

	        ShowContentPanel();
	    }

        // Based on the selected activity, choose which list to show in the reporting content panel
        private void ShowContentPanel()
        {
            if (!(this.BindingContext is ActivityDetailViewModel))
                return;

            // The cast to object makes this a reference comparison, so it matches only when the
            // selected item is the same instance as the resource value, not just an equal string.
            // A selection matching none of the five branches leaves the current content and icon
            // unchanged.
            if (ActivityPicker.SelectedItem == (object)Locale_MenuItems.DailyActivity_Bottle_Feeding)
            {
                // Created once; later Bottle Feeding selections reuse this instance, so its state
                // carries across switches.
                if (_bottleFeedingList == null)
                    _bottleFeedingList = new BottleFeedingList();

                ReportResults_ContentControl.Content = _bottleFeedingList;
                BackgroundImage.Source = GlobalConstants.IconPaths.DailyActivities.BottleFeeding;
            }


            if (ActivityPicker.SelectedItem == (object)Locale_MenuItems.DailyActivity_Breast_Feeding)
            {
                if (_breastFeedingList == null)
                    _breastFeedingList = new BreastFeedingList();

                ReportResults_ContentControl.Content = _breastFeedingList;
                BackgroundImage.Source = GlobalConstants.IconPaths.DailyActivities.BreastFeeding;
            }


            if (ActivityPicker.SelectedItem == (object)Locale_MenuItems.DailyActivity_Diaper_Change)
            {
                if (_diaperChangeList == null)
                    _diaperChangeList = new DiaperChangeList();

                ReportResults_ContentControl.Content = _diaperChangeList;
                BackgroundImage.Source = GlobalConstants.IconPaths.DailyActivities.DiaperChange;
            }


            if (ActivityPicker.SelectedItem == (object)Locale_MenuItems.DailyActivity_Pumping)
            {
                if (_pumpingList == null)
                    _pumpingList = new PumpingList();

                ReportResults_ContentControl.Content = _pumpingList;
                BackgroundImage.Source = GlobalConstants.IconPaths.DailyActivities.Pumping;
            }


            if (ActivityPicker.SelectedItem == (object)Locale_MenuItems.DailyActivity_Sleeping)
            {
                if (_sleepingList == null)
                    _sleepingList = new SleepingList();

                ReportResults_ContentControl.Content = _sleepingList;
                BackgroundImage.Source = GlobalConstants.IconPaths.DailyActivities.Sleeping;
            }
        }
    }
}
