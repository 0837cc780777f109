/*
 * Holds the extra settings an event can carry for its activity: supplement usages, medication
 * usages or the recurring pumping method, ready for binding. PrepFromEvent fills them from the
 * event's serialized ExtendedActivityData and chooses the data shape from the event's menu item.
 * Both usage collections start with one empty entry, so a form has a row to edit before any data
 * is loaded. Parse failures are reported to analytics, and the current values stay as they were.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Base;
using FenraVel.Common.Services;

namespace FenraVel.Common.PCL.ViewModels.Events.Parts
{
    public class ExtendedActivitySettingsForViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Used only by PrepFromEvent, to turn an event's stored ExtendedActivityData text into the
        /// typed extended-data objects.
        /// </summary>
        private readonly ISerializer _serializer;
        private RangeObservableCollection<SupplementUsage> _supplementUsages;
        private RangeObservableCollection<MedicationUsage> _medicationUsages;
        private RecurringPumpingLastActivityMethod _recurringPumpingLastActivityMethod;

        public ExtendedActivitySettingsForViewModel(INavigationService navigationService,
            ISerializer serializer) : base(navigationService)
        {
            _serializer = serializer;
        }

        public RangeObservableCollection<SupplementUsage> SupplementUsages
        {
            get
            {
                // The first read creates the collection with one empty SupplementUsage, so the
                // list is never empty when first shown.
                if (_supplementUsages == null)
                {
                    _supplementUsages = new RangeObservableCollection<SupplementUsage>();
                    _supplementUsages.Add(new SupplementUsage());
                }

                return _supplementUsages;
            }
            set
            {
                if (value == _supplementUsages)
                    return;

                _supplementUsages = value;
                RaisePropertyChanged(nameof(SupplementUsages));
            }
        }

        public RangeObservableCollection<MedicationUsage> MedicationUsages
        {
            get
            {
                // The same default as SupplementUsages: one empty MedicationUsage on the first
                // read.
                if (_medicationUsages == null)
                {
                    _medicationUsages = new RangeObservableCollection<MedicationUsage>();
                    _medicationUsages.Add(new MedicationUsage());
                }

                return _medicationUsages;
            }
            set
            {
                if (value == _medicationUsages)
                    return;

                _medicationUsages = value;
                RaisePropertyChanged(nameof(MedicationUsages));
            }
        }

        public RecurringPumpingLastActivityMethod RecurringPumpingLastActivityMethod
        {
            get { return _recurringPumpingLastActivityMethod; }
            set
            {
                // Skips the change notification when the value is unchanged.
                if (value == _recurringPumpingLastActivityMethod)
                    return;

                _recurringPumpingLastActivityMethod = value;
                RaisePropertyChanged(nameof(RecurringPumpingLastActivityMethod));
            }
        }

        public void PrepFromEvent(Event eventToProcess)
        {
            // At most one branch runs: the one matching the event's menu item, and only when
            // ExtendedActivityData has non-whitespace text. Any other menu item, or blank data,
            // leaves every setting at its current value.
            if (eventToProcess.MenuItem == global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement &&
                !string.IsNullOrWhiteSpace(eventToProcess.ExtendedActivityData))
            {
                try
                {
                    var extendedData = _serializer.Deserialize<SupplementExtendedEventData>(eventToProcess.ExtendedActivityData);

                    // An empty stored list keeps the existing rows, such as the single empty
                    // entry, instead of clearing the form to zero rows. A stored list of three
                    // replaces the contents with those three.
                    if (extendedData.SupplementUsages.Count > 0)
                        SupplementUsages.ClearWithAddRange(extendedData.SupplementUsages);
                }
                catch (System.Exception e)
                {
                    // Any failure while deserializing or reading the data is logged with the raw
                    // text and then swallowed, so the view model keeps what it had before the
                    // call.
                    GlobalServices.Analytics.TrackError(e, nameof(ExtendedActivitySettingsForViewModel) + "." + nameof(PrepFromEvent), "ExtendedActivityData|" + eventToProcess.ExtendedActivityData, true);
                }
            }
            else if (eventToProcess.MenuItem == global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MedicineCabinet &&
                     !string.IsNullOrWhiteSpace(eventToProcess.ExtendedActivityData))
            {
                try
                {
                    var extendedData = _serializer.Deserialize<IllnessExtendedEventData>(eventToProcess.ExtendedActivityData);

                    // The same rule as for supplements: zero stored medication usages leaves the
                    // current rows in place.
                    if (extendedData.MedicationUsages.Count > 0)
                        MedicationUsages.ClearWithAddRange(extendedData.MedicationUsages);
                }
                catch (System.Exception e)
                {
                    GlobalServices.Analytics.TrackError(e, nameof(ExtendedActivitySettingsForViewModel) + "." + nameof(PrepFromEvent), "ExtendedActivityData|" + eventToProcess.ExtendedActivityData, true);
                }
            }

            else if (eventToProcess.MenuItem == global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Pumping &&
                     !string.IsNullOrWhiteSpace(eventToProcess.ExtendedActivityData))
            {
                try
                {
                    var extendedData = _serializer.Deserialize<PumpingExtendedEventData>(eventToProcess.ExtendedActivityData);
                    // Pumping data carries a single value, and copying it through the property
                    // notifies bindings when it changes.
                    RecurringPumpingLastActivityMethod = extendedData.RecurringPumpingLastActivityMethod;
                }
                catch (System.Exception e)
                {
                    GlobalServices.Analytics.TrackError(e, nameof(ExtendedActivitySettingsForViewModel) + "." + nameof(PrepFromEvent), "ExtendedActivityData|" + eventToProcess.ExtendedActivityData, true);
                }
            }
        }
    }
}
