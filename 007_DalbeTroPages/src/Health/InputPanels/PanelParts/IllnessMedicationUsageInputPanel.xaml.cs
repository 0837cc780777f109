/*
 * Edits a bound list of medication usages inside a Xamarin.Forms stack layout. The list comes in
 * through the BP_MedicationUsages bindable property, and the add and delete commands change that
 * same collection in place. After each change they raise a change notification for
 * ShowDividerLine, which is true only when the list holds more than one entry. Deleting asks the
 * user to confirm first, and a blank entry is added back whenever the list becomes empty. Both
 * commands do nothing while no collection is bound.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Health;
using FenraVel.Resx.Health.Illness;
using FenraVel.Common.Helpers;
using FenraVel.Models.Health;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    public partial class IllnessMedicationUsageInputPanel : StackLayout
    {
        public IllnessMedicationUsageInputPanel()
        {
            InitializeComponent();
        }
        public bool ShowDividerLine
        {
            get
            {
                // With no collection, the lifted comparison of a null count gives false; a count
                // of 2 gives true and a count of 1 gives false.
                return BP_MedicationUsages?.Count > 1;
            }
        }
        #region BP_MedicationUsages Property
        public static readonly BindableProperty BP_MedicationUsagesProperty =
             BindableProperty.Create(
             "BP_MedicationUsages",
             typeof(RangeObservableCollection<MedicationUsage>),
             typeof(IllnessMedicationUsageInputPanel),
             null,
             BindingMode.OneWay);

        public RangeObservableCollection<MedicationUsage> BP_MedicationUsages
        {
            get { return (RangeObservableCollection<MedicationUsage>)GetValue(BP_MedicationUsagesProperty); }
            set { SetValue(BP_MedicationUsagesProperty, value); }
        }


        #endregion

        #region Commands
        public Command AddNewMedicationUsageCommand
        {
            // Each read of this property creates a new Command instance.
            get { return new Command(AddNewMedicationUsage); }
        }

        private void AddNewMedicationUsage()
        {
            if (BP_MedicationUsages == null)
            {
                return;
            }
            BP_MedicationUsages.Add(new MedicationUsage());
            // ShowDividerLine is computed, so changes to the collection do not notify it; the
            // notification has to be raised by hand here.
            OnPropertyChanged(nameof(ShowDividerLine));
        }
        public Command<MedicationUsage> DeleteMedicationUsageCommand
        {
            get { return new Command<MedicationUsage>(async (usage) => await DeleteMedicationUsage(usage)); }
        }

        private async System.Threading.Tasks.Task DeleteMedicationUsage(MedicationUsage usage)
        {
            if (BP_MedicationUsages == null)
            {
                return;
            }

            //Prompt
            string result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
               Locale_Illness.Prompt_DeleteMedicationUsage_Caption,
               Locale_Illness.Prompt_DeleteMedicationUsage_Message,
               Locale_Illness.Prompt_DeleteMedicationUsage_DeleteButtonLabel,
               Locale_Illness.Prompt_DeleteMedicationUsage_CancelButtonLabel
               );

            // The answer is matched against the delete button's label text, so cancel or any other
            // reply leaves the list unchanged.
            if (result == Locale_Illness.Prompt_DeleteMedicationUsage_DeleteButtonLabel)
            {
                BP_MedicationUsages.Remove(usage);
                if (BP_MedicationUsages.Count == 0)
                {
                    // Deleting the only entry drops the count to 0, so a new empty usage is added
                    // and one row always stays editable.
                    BP_MedicationUsages.Add(new MedicationUsage());
                }
                OnPropertyChanged(nameof(ShowDividerLine));
            }
        }
        #endregion
    }
}
