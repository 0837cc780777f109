/*
 * Manages entry of a new supplement activity with one or more usage rows. After initialization it
 * may prefill rows from the most recent saved supplement, or add one blank row so the form is
 * never empty. Saving validates, drops fully blank rows, then defers to the base save. Cancelling
 * compares the rows against that most recent supplement and asks for confirmation only when they
 * differ.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.ReferenceData.Health;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;
using Resx = FenraVel.Resx;

namespace FenraVel.Common.PCL.ViewModels.Health
{
    public class SupplementViewModel : ChildActivityViewModel<Supplement>
    {
        /// <summary>
        /// Loaded only when the default-values setting is on; stays null otherwise, which disables
        /// both prefilling and the unchanged-form check in CancelNewActivity.
        /// </summary>
        private Supplement _mostRecent;

        public SupplementViewModel(INavigationService navigationService, IChildActivityStore<Supplement> activityStore, SupplementDescriptionViewModel supplementDescriptionViewModel, DosageTypeViewModel dosageTypeViewModel, SupplementReactionViewModel supplementReactionViewModel) : base(navigationService, activityStore, GlobalConstants.IconPaths.Health.Supplement)
        {
            IsHealth = true;
            AvailableSupplementDescriptions = supplementDescriptionViewModel;
            AvailableDosageTypes = dosageTypeViewModel;
            AvailableSupplementReactions = supplementReactionViewModel;
        }

        #region BaseViewModel Members

        internal override async Task PostInitTask()
        {
            await base.PostInitTask();

            if (GlobalSettings.AppSettings.DefaultSupplementValuesOnNewActivity)
            {
                // The store load runs through Task.Run, so the initialization path does not do
                // this work inline.
                _mostRecent = await Task.Run(() => _activityStore.LoadMostRecentActivity());
            }

            // Prefill happens only when the new activity has no rows yet, so existing rows are
            // never overwritten.
            if (AddNewActivity.SupplementUsages.Count == 0)
            {
                if (_mostRecent != null)
                {
                    foreach (var usage in _mostRecent.SupplementUsages)
                    {
                        // Copies name, amount and type into new SupplementUsage objects, so edits
                        // do not alter the stored most-recent activity's usages.
                        AddNewActivity.SupplementUsages.Add(new SupplementUsage
                        {
                            SupplementName = usage.SupplementName,
                            DosageAmount = usage.DosageAmount,
                            DosageType = usage.DosageType
                        });
                    }

                }
                else
                {
                    // Without a previous supplement, one empty row is added so the user has a row
                    // to fill.
                    AddNewActivity.SupplementUsages.Add(new SupplementUsage());
                }
            }
        }
        #endregion

        #region Properties

        public SupplementDescriptionViewModel AvailableSupplementDescriptions { get; set; }

        public DosageTypeViewModel AvailableDosageTypes { get; set; }

        public SupplementReactionViewModel AvailableSupplementReactions { get; set; }

        #endregion

        #region Base Members

        public override Task SaveNewActivityAsync()
        {
            // On validation failure a notification is shown and a completed task is returned
            // without saving.
            if (!AddNewActivity.ValidateSupplement())
            {
                GlobalServices.NotificationService.DisplayMessage(Resx.Health.Supplement.Locale_Supplement.Notification_SupplementRequired_Message, Resx.Health.Supplement.Locale_Supplement.Notification_SupplementRequired_Caption);
                return Task.FromResult(true);
            }

            // A row is dropped only when all three fields are blank. Example: {"", 0, ""} is
            // removed, while {"", 2, ""} stays. ToList snapshots the matches first so removal does
            // not modify the collection being enumerated.
            foreach (var blanked in AddNewActivity.SupplementUsages.Where(u => string.IsNullOrWhiteSpace(u.SupplementName) && u.DosageAmount == 0m && string.IsNullOrWhiteSpace(u.DosageType)).ToList())
            {
                AddNewActivity.SupplementUsages.Remove(blanked);
            }

            return base.SaveNewActivityAsync();
        }

        public override void CancelNewActivity()
        {
            var usages = AddNewActivity.SupplementUsages;
            // Rows whose names are all blank count as no input, so cancelling skips the prompt
            // even if amounts were typed.
            if (usages != null && usages.Count > 0 && !usages.All(u => string.IsNullOrWhiteSpace(u.SupplementName)))
            {
                var hasChanges = true;

                // The comparison runs only when row counts match; any count difference keeps
                // hasChanges true.
                if (_mostRecent?.SupplementUsages != null && _mostRecent.SupplementUsages.Count == usages.Count)
                {
                    var sameUsages = true;

                    foreach (var usage in usages)
                    {
                        // Each current row must match some previous row on all three fields.
                        // Example: previous {Iron, 5, mg} with current {Iron, 5, mg} is unchanged,
                        // so cancel needs no prompt. Changing the amount to 6 finds no match and
                        // triggers the prompt.
                        if (!_mostRecent.SupplementUsages.Any(u => usage.SupplementName == u.SupplementName && usage.DosageType == u.DosageType && usage.DosageAmount == u.DosageAmount))
                        {
                            sameUsages = false;
                        }
                    }

                    hasChanges = !sameUsages;
                }

                if (hasChanges)
                {
                    GlobalServices.NotificationService.DisplayDestructivePrompt(
                        Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_Caption,
                        Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_Message,
                        Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_YesButtonLabel,
                        Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_NoButtonLabel, (response) =>
                        {
                            if (response == Resx.Shared.Activity.Locale_Activity.Prompt_DiscardChanges_YesButtonLabel)
                            {
                                AddNewActivity = null;

                                base.CancelNewActivity();
                            }
                        });

                    // Returns here so that only the Yes answer from the prompt discards the
                    // activity; the fall-through below is for the no-prompt case.
                    return;
                }
            }

            // Reached when there is no meaningful input, or when the rows equal the prefilled
            // values.
            AddNewActivity = null;

            base.CancelNewActivity();
        }

        #endregion
    }
}
