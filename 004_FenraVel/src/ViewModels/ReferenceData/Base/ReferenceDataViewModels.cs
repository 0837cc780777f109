/*
 * Groups reference-data view models in one object and builds each one lazily. Each property getter
 * creates its view model on first read and caches it in a private field whose name starts with an
 * underscore. The view model is given the shared navigation service and a reference-data store for
 * its item type, resolved from the locator's container. ClearAllViewModels depends on that naming:
 * it finds the fields by reflection, disposes each cached view model and sets the field back to
 * null. The next read of the property then builds a new instance with a newly resolved store.
 */
namespace FenraVel.ViewModels.ReferenceData.Base
{
    #region Using Directives

    using System.Linq;
    using System.Reflection;

    using Contracts.Services;
    using Contracts.Services.Navigation;
    using Contracts.Services.Stores.ReferenceData;

    using DailyActivities;

    using Health;

    using Interfaces;

    using Models.ReferenceData.String;

    using FenraVel.ViewModels.Base;

    using Common.PCL.ViewModels.ReferenceData.DailyActivities;
    using Common.PCL.ViewModels.ReferenceData.Health;
    using Common.PCL.ViewModels.ReferenceData.BabyCare;

    #endregion

    /// <summary>
    /// A null backing field means "not built yet", so these fields double as the cache state that
    /// ClearAllViewModels resets.
    /// </summary>
    public class ReferenceDataViewModels : BrimebexViewModelBase
    {
        #region Fields

        /// <summary>
        /// Every getter reads this locator's Container to resolve a store, so a null locator
        /// surfaces as a NullReferenceException on the first property read, not in the constructor.
        /// Its name also starts with an underscore, so ClearAllViewModels visits it but leaves it
        /// alone unless its value implements IReferenceDataViewModel.
        /// </summary>
        private IContainerLocator _containerLocator;

        //Daily Activities
        private ReactionViewModel _reactions;
        /// <summary>
        /// Each field holds its view model from the first getter call until ClearAllViewModels
        /// disposes it and sets the field back to null.
        /// </summary>
        private BottleContentsViewModel _bottleContents;
        private SolidFoodTypeViewModel _solidFoodTypes;
        private SolidFoodAmountViewModel _solidFoodAmounts;
        private DiaperChangeAmountViewModel _diaperChangeAmounts;
        private DiaperChangeColorViewModel _diaperChangeColors;
        private DiaperChangeConsistencyViewModel _diaperChangeConsistencies;
        private SleepingInterruptionReasonViewModel _sleepingInterruptionReasons;
        private CryingReasonViewModel _cryingReasons;
        private SoothingTechniqueViewModel _soothingTechniques;

        //Health
        private VaccineViewModel _vaccines;
        private IllnessConditionViewModel _illnessConditions;
        private MedicationViewModel _medication;
        private MilestoneDescriptionViewModel _milestoneDescriptions;
        private SupplementDescriptionViewModel _supplementDescriptionViewModel;
        private SupplementReactionViewModel _supplementReactionViewModel;
        private DosageTypeViewModel _dosageTypeViewModel;

        //Baby Care
        private BathProductViewModel _bathProductViewModel;
        private MassageProductViewModel _massageProductViewModel;
        private BreastFeedingStopReasonViewModel _breastFeedingStopReasons;
        private PlaytimeTypeViewModel _playtimeTypes;
        private OutdoorCarrierViewModel _outdoorCarriers;
        private ReadingBookTitleViewModel _readingBookTitles;

        #endregion

        #region Properties

        /// <summary>
        /// Only stores the locator; no view model or store is created here, so building this object
        /// resolves nothing from the container.
        /// </summary>
        public ReferenceDataViewModels(IContainerLocator containerLocator, INavigationService navigationService)
            : base(navigationService)
        {
            _containerLocator = containerLocator;
        }

        /// <summary>
        /// Unlike the other properties, this one has a setter that raises change notification and
        /// runs an extra initialisation step when it builds its instance.
        /// </summary>
        public ReactionViewModel Reactions
        {
            get
            {
                // Lazy creation: the first read, or the first read after ClearAllViewModels, takes
                // this branch; later reads return the cached instance.
                if (_reactions == null)
                {
                    // A new store is resolved on each creation, so after a clear the rebuilt view
                    // model may get a different store instance, depending on how the container
                    // registers it.
                    _reactions = new ReactionViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<Reaction>>());
                    // This call is made only for Reactions; the other lazily built view models are
                    // returned without it.
                    _reactions.UpdateSelectableItemsFromCallingViewModel();
                }

                return _reactions;
            }
            // Assigning null here does not dispose the old instance; the next get simply builds
            // and initialises a new one.
            set
            {
                _reactions = value;
                // Notifies bindings only on explicit assignment; the lazy creation in the getter
                // raises no notification.
                RaisePropertyChanged(() => Reactions);
            }
        }

        /// <summary>
        /// Gets the bottle contents.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The bottle contents.</value>
        public BottleContentsViewModel BottleContents
        {
            // The null-coalescing assignment builds and stores the instance only when the field is
            // null, and then returns the stored value. The remaining getters follow the same
            // pattern, each resolving the store for its own item type.
            get { return _bottleContents ?? (_bottleContents = new BottleContentsViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<BottleContents>>())); }
        }

        /// <summary>
        /// Gets the solid foods.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The solid foods.</value>
        public SolidFoodTypeViewModel SolidFoodTypes
        {
            get { return _solidFoodTypes ?? (_solidFoodTypes = new SolidFoodTypeViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SolidFoodType>>())); }
        }

        /// <summary>
        /// Gets the solid food amounts.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The solid food amounts.</value>
        public SolidFoodAmountViewModel SolidFoodAmounts
        {
            get { return _solidFoodAmounts ?? (_solidFoodAmounts = new SolidFoodAmountViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SolidFoodAmount>>())); }
        }

        /// <summary>
        /// Gets the diaper change amounts.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The diaper change amounts.</value>
        public DiaperChangeAmountViewModel DiaperChangeAmounts
        {
            get { return _diaperChangeAmounts ?? (_diaperChangeAmounts = new DiaperChangeAmountViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<DiaperChangeAmount>>())); }
        }

        /// <summary>
        /// Gets the diaper change colors.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The diaper change colors.</value>
        public DiaperChangeColorViewModel DiaperChangeColors
        {
            get { return _diaperChangeColors ?? (_diaperChangeColors = new DiaperChangeColorViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<DiaperChangeColor>>())); }
        }

        /// <summary>
        /// Gets the diaper change consistency.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The diaper change consistency.</value>
        public DiaperChangeConsistencyViewModel DiaperChangeConsistencies
        {
            get { return _diaperChangeConsistencies ?? (_diaperChangeConsistencies = new DiaperChangeConsistencyViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<DiaperChangeConsistency>>())); }
        }

        /// <summary>
        /// Gets the sleeping interruption reasons.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The sleeping interruption reasons.</value>
        public SleepingInterruptionReasonViewModel SleepingInterruptionReasons
        {
            get { return _sleepingInterruptionReasons ?? (_sleepingInterruptionReasons = new SleepingInterruptionReasonViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SleepingInterruptionReason>>())); }
        }

        /// <summary>
        /// Has no setter, so bindings learn of a new instance only by reading the property again
        /// after ClearAllViewModels.
        /// </summary>
        public CryingReasonViewModel CryingReasons
        {
            get { return _cryingReasons ?? (_cryingReasons = new CryingReasonViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<CryingReason>>())); }
        }

        public SoothingTechniqueViewModel SoothingTechniques
        {
            get { return _soothingTechniques ?? (_soothingTechniques = new SoothingTechniqueViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SoothingTechnique>>())); }
        }

        /// <summary>
        /// Gets the vaccines.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The vaccines.</value>
        public VaccineViewModel Vaccines
        {
            get { return _vaccines ?? (_vaccines = new VaccineViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<Vaccine>>())); }
        }

        /// <summary>
        /// Gets the illness.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The illness.</value>
        public IllnessConditionViewModel IllnessConditions
        {
            // The item type is written with its full namespace here, while the other getters use
            // the short name brought in by the using directive.
            get { return _illnessConditions ?? (_illnessConditions = new IllnessConditionViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<Models.ReferenceData.String.IllnessCondition>>())); }
        }

        /// <summary>
        /// Gets the medications.
        /// Only accessed by the view model
        /// </summary>
        /// <value>The medications.</value>
        public MedicationViewModel Medications
        {
            // The property is named Medications but caches into _medication; keep the underscore
            // prefix if renaming, or ClearAllViewModels will no longer reset it.
            get { return _medication ?? (_medication = new MedicationViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<Medication>>())); }
        }

        public MilestoneDescriptionViewModel MilestoneDescriptions
        {
            get { return _milestoneDescriptions ?? (_milestoneDescriptions = new MilestoneDescriptionViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<MilestoneDescription>>())); }
        }

        /// <summary>
        /// Unlike most properties here, this property and the next two carry the ViewModel suffix
        /// in their names; bindings must use these exact names.
        /// </summary>
        public SupplementDescriptionViewModel SupplementDescriptionViewModel
        {
            get { return _supplementDescriptionViewModel ?? (_supplementDescriptionViewModel = new SupplementDescriptionViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SupplementDescription>>())); }
        }

        public SupplementReactionViewModel SupplementReactionViewModel
        {
            get { return _supplementReactionViewModel ?? (_supplementReactionViewModel = new SupplementReactionViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<SupplementReaction>>())); }
        }
        /// <summary>
        /// Same lazy pattern; the store is resolved for DosageType items.
        /// </summary>
        public DosageTypeViewModel DosageTypeViewModel
        {
            get { return _dosageTypeViewModel ?? (_dosageTypeViewModel = new DosageTypeViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<DosageType>>())); }
        }

        /// <summary>
        /// Gets the bath product.
        /// Only accessed by the view model.
        /// </summary>
        /// <value>The bath product.</value>
        public BathProductViewModel BathProductViewModel
        {
            // BathProductViewModel and MassageProductViewModel also use the ViewModel-suffixed
            // naming, while the baby-care properties after them use plural names.
            get { return _bathProductViewModel ?? (_bathProductViewModel = new BathProductViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<BathProduct>>())); }
        }

        /// <summary>
        /// Gets the massage product.
        /// Only accessed by the view model.
        /// </summary>
        /// <value>The massage product.</value>
        public MassageProductViewModel MassageProductViewModel
        {
            get { return _massageProductViewModel ?? (_massageProductViewModel = new MassageProductViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<MassageProduct>>())); }
        }

        /// <summary>
        /// Same lazy pattern; the store is resolved for BreastFeedingStopReason items.
        /// </summary>
        public BreastFeedingStopReasonViewModel BreastFeedingStopReasons
        {
            get { return _breastFeedingStopReasons ?? (_breastFeedingStopReasons = new BreastFeedingStopReasonViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<BreastFeedingStopReason>>())); }
        }

        public PlaytimeTypeViewModel PlaytimeTypes
        {
            get { return _playtimeTypes ?? (_playtimeTypes = new PlaytimeTypeViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<PlaytimeType>>())); }
        }

        public OutdoorCarrierViewModel OutdoorCarriers
        {
            get { return _outdoorCarriers ?? (_outdoorCarriers = new OutdoorCarrierViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<OutdoorCarrier>>())); }
        }

        public ReadingBookTitleViewModel ReadingBookTitles
        {
            get { return _readingBookTitles ?? (_readingBookTitles = new ReadingBookTitleViewModel(_navigationService, _containerLocator.Container.Resolve<IReferenceDataStore<ReadingBookTitle>>())); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the cache so that later property reads rebuild every view model from scratch.
        /// Fields that were never read stay null and are skipped, so calling this twice in a row
        /// disposes nothing the second time.
        /// </summary>
        public void ClearAllViewModels()
        {
            // Matching by the underscore prefix avoids listing each field by hand, so a new view
            // model field is cleared automatically if it follows the naming. GetType() is the
            // runtime type, so fields a subclass declares with the prefix are checked too. The
            // list is materialised before the loop changes any field values.
            var fields = GetType().GetRuntimeFields().Where(p => p.Name.StartsWith("_")).ToList();

            foreach (var field in fields)
            {
                // Reads the current value through reflection. A field that is still null has never
                // been built, or was already cleared, and needs no action.
                var viewModel = field.GetValue(this);
                if (viewModel != null)
                {
                    // The as-cast skips values that do not implement IReferenceDataViewModel, such
                    // as non-view-model fields with the prefix. Those fields keep their values.
                    var referenceDataViewModel = viewModel as IReferenceDataViewModel;
                    if (referenceDataViewModel != null)
                    {
                        // Disposes the view model before dropping the reference, so a disposed
                        // instance is never left in a field for a getter to return.
                        referenceDataViewModel.Dispose();

                        // Setting the field to null makes the matching getter's null check fire
                        // again. The next read creates a fresh view model with a newly resolved
                        // store.
                        field.SetValue(this, null);
                    }
                }
            }
        }

        #endregion
    }
}
