/*
 * Edits an illness's medication usages through a working list. The constructor prepares
 * MedicationUsagesForEdit, can append a blank usage, binds the page to the illness and subscribes
 * to each usage's PropertyChanged. When a usage's Medication changes while it still has no dosage,
 * a background lookup copies the dosage from the most recent stored activity that used that
 * medication. The success command validates every usage, unsubscribes, writes the list back with
 * UpdateMedicationUsagesFromEditList, then runs the caller's callback. Handlers are also removed
 * when a usage is deleted and when the page loses its parent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Models.Base;
using FenraVel.Models.Health;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicationUsagesEditPage : cBasePage
    {
        private readonly Illness _activity;
        private readonly Action _successAction;

        /// <summary>
        /// When addNewMedicationUsage is true, a blank usage with a fresh Guid is appended before
        /// binding. successAction runs only after validation passes and the list is committed.
        /// </summary>
        public MedicationUsagesEditPage(Illness activity, bool addNewMedicationUsage, Action successAction)
        {
            _activity = activity;
            _successAction = successAction;

            // Prep list for binding.
            activity.PrepMedicationUsagesForEditList();
            
            // The better UI experience is to go ahead and add a new usage for them and have it ready for edit.
            if (addNewMedicationUsage)
            {
                activity.MedicationUsagesForEdit.Add(new MedicationUsage { Id = Guid.NewGuid() });
            }

            BindingContext = activity;
            InitializeComponent();

            // Subscribes only the usages in the list at this point, which includes the blank usage
            // appended above.
            RegisterInpcHandlers();
        }

        private void RegisterInpcHandlers()
        {
            foreach (var medicationUsage in _activity.MedicationUsagesForEdit)
                medicationUsage.PropertyChanged += Usage_PropertyChanged;
        }

        private void Usage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Medication change, with the app setting turned on, can start a lookup.
            if (e.PropertyName != nameof(MedicationUsage.Medication)) return;
            if (!GlobalSettings.AppSettings.DefaultIllnessMedicationValuesOnNewActivity) return;
            
            var currentUsage = sender as MedicationUsage;
            if (currentUsage == null) return;
            // Fills only a usage that is still at its defaults. For example, amount 0 with type ""
            // is filled, but amount 5 with a blank type is left alone.
            if (currentUsage.DosageAmount != 0 || !string.IsNullOrWhiteSpace(currentUsage.DosageType)) return;
            
            // Locate prior medication usage and copy it's values over, but ONLY if this usage has default amount 0 and blank type.
            Task.Run(() =>
            {                       
                // The store query runs on a worker thread. A stored activity matches when any of
                // its usages has an equal Medication, and the first such usage supplies the
                // values.
                var activity = App.Locator.IllnessViewModel.ActivityStore.LoadMostRecentActivityWithFilter(i => i.MedicationUsages.Any(u => u.Medication == currentUsage.Medication));
                if (activity == null) return;

                var mostRecentUsage = activity.MedicationUsages.FirstOrDefault(u => u.Medication == currentUsage.Medication);
                if (mostRecentUsage != null)
                {
                    // Marshalled through DispatcherService because these bound properties are set
                    // from the worker thread.
                    GlobalServices.DispatcherService.BeginInvoke(() =>
                    {
                        currentUsage.DosageAmount = mostRecentUsage.DosageAmount;
                        currentUsage.DosageType = mostRecentUsage.DosageType;
                    });
                }
            });
        }

        public Command OnSuccessCommand => new Command(SuccessCommand);

        private void SuccessCommand()
        {
            // On failure it returns early. Handlers stay attached and nothing is committed, so the
            // user can correct entries and try again.
            if (!ValidateList(_activity.MedicationUsagesForEdit))
                return;

            // Unregister all handlers, because we are using a static reference for medication usage in the AddEdit-excluded illness object.
            foreach (var medicationUsage in _activity.MedicationUsagesForEdit)
                RemoveInpcHandler(medicationUsage);

            _activity.UpdateMedicationUsagesFromEditList();
            _successAction();
        }

        /// <summary>
        /// Checking local UI list object here before committing changes.
        /// </summary>
        private bool ValidateList(ObservableCollection<MedicationUsage> medicationUsagesToCheck)
        {
            var hasErrors = false;
            // Validates every item without stopping at the first error, so each usage's HasErrors
            // is refreshed. Only one message is shown, however many usages fail.
            foreach (CustomModelBase medicationUsage in medicationUsagesToCheck)
            {
                medicationUsage.ValidateEntity();
                if (medicationUsage.HasErrors)
                {
                    hasErrors = true;
                }
            }


            if (hasErrors)
            {
                GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Health.Illness.Locale_Illness
                    .Notify_MedicationListValidationFailed_Message, FenraVel.Resx.Health.Illness.Locale_Illness
                    .Notify_MedicationListValidationFailed_Caption);
            }

            return !hasErrors;
        }

        /// <summary>
        /// Clearing the selection stops the tapped row from staying highlighted, and lets the same
        /// row raise the event again.
        /// </summary>
        private void MedicationUsagesListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView) MedicationUsagesListView).SelectedItem = null;
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            // The delete button's BindingContext is its row's MedicationUsage.
            var medicationUsageToDelete = ((VisualElement) sender).BindingContext as MedicationUsage;

            GlobalServices.NotificationService.DisplayMessageWithPrompt(
                FenraVel.Resx.Health.Illness.Locale_Illness.Prompt_DeleteMedicationUsage_Message,
                FenraVel.Resx.Health.Illness.Locale_Illness.Prompt_DeleteMedicationUsage_Caption,
                new[] { FenraVel.Resx.Health.Illness.Locale_Illness.Prompt_DeleteMedicationUsage_DeleteButtonLabel, FenraVel.Resx.Health.Illness.Locale_Illness.Prompt_DeleteMedicationUsage_CancelButtonLabel },
                result =>
                {
                    // Compares the chosen label string with the delete label. Any other result,
                    // such as cancel, leaves the list unchanged.
                    if (result == FenraVel.Resx.Health.Illness.Locale_Illness
                        .Prompt_DeleteMedicationUsage_DeleteButtonLabel)
                    {
                        var currentActivity = BindingContext as Illness;
                        if (currentActivity == null) return;

                        // Unsubscribed before removal so the removed usage can no longer trigger a
                        // lookup.
                        RemoveInpcHandler(medicationUsageToDelete);

                        currentActivity.MedicationUsagesForEdit.Remove(medicationUsageToDelete);
                    }
                });
        }

        private void RemoveInpcHandler(MedicationUsage medicationUsageToDelete)
        {
            medicationUsageToDelete.PropertyChanged -= Usage_PropertyChanged;
        }

        /// <summary>
        /// A null Parent means the page has been detached, so the remaining usages are unsubscribed
        /// here. The null checks cover a page whose list was never set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // UnLoaded isn't reliable for tabbed pages and such... so lets clean up inpc here when we can.
            if (Parent == null)
            {
                if (_activity?.MedicationUsagesForEdit != null)
                {
                    foreach (var medicationUsage in _activity.MedicationUsagesForEdit)
                        RemoveInpcHandler(medicationUsage);
                }
            }
        }
    }
}
