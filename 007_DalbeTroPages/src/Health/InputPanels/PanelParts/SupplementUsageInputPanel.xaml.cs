/*
 * Panel for editing a bound collection of SupplementUsage entries, adding a blank entry or
 * deleting one after the user confirms a prompt. Each command changes the collection and then
 * raises change notification for ShowDividerLine, since that value is computed from the count and
 * does not notify on its own.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Models.Health;
using FenraVel.Resx.Health.Supplement;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupplementUsageInputPanel : StackLayout
    {

        /// <summary>
        /// Bound one-way with a null default, so both commands return early until a collection is
        /// bound.
        /// </summary>
        public static readonly BindableProperty BP_SupplementUsagesProperty = BindableProperty.Create(nameof(BP_SupplementUsages), typeof(RangeObservableCollection<SupplementUsage>), typeof(SupplementUsageInputPanel), null, BindingMode.OneWay);

        public SupplementUsageInputPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only with two or more entries; a null collection gives false.
        /// </summary>
        public bool ShowDividerLine => BP_SupplementUsages?.Count > 1;

        public RangeObservableCollection<SupplementUsage> BP_SupplementUsages
        {
            get => (RangeObservableCollection<SupplementUsage>)GetValue(BP_SupplementUsagesProperty);
            set => SetValue(BP_SupplementUsagesProperty, value);
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public Command AddNewSupplementUsageCommand => new Xamarin.Forms.Command(AddNewSupplementUsage);

        private void AddNewSupplementUsage()
        {
            if (BP_SupplementUsages == null)
            {
                return;
            }

            BP_SupplementUsages.Add(new SupplementUsage());
            OnPropertyChanged(nameof(ShowDividerLine));
        }

        public Command<SupplementUsage> DeleteSupplementUsageCommand => new Command<SupplementUsage>(async usage => await DeleteSupplementUsage(usage));

        private async Task DeleteSupplementUsage(SupplementUsage usage)
        {
            if (BP_SupplementUsages == null)
            {
                return;
            }

            // Deletion happens only when the returned text equals the delete button label; any
            // other answer leaves the list unchanged.
            if (await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_Supplement.Prompt_DeleteSupplement_Caption, Locale_Supplement.Prompt_DeletePrescription_Message, Locale_Supplement.Prompt_DeleteSupplement_DeleteButtonLabel, Locale_Supplement.Prompt_DeleteSupplement_CancelButtonLabel) == Locale_Supplement.Prompt_DeleteSupplement_DeleteButtonLabel)
            {
                BP_SupplementUsages.Remove(usage);

                // At least one entry always remains: removing the last one (count 1 to 0) adds a
                // fresh blank entry, bringing the count back to 1.
                if (BP_SupplementUsages.Count == 0)
                {
                    BP_SupplementUsages.Add(new SupplementUsage());
                }

                OnPropertyChanged(nameof(ShowDividerLine));
            }
        }
    }
}
