// The client side of the sync data service, as a service reference generates it: one class per
// entity the service exposes, and the FenraVelEntities context with its entity sets and AddTo methods.
using System;
using System.Data.Services.Client;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.DataServiceClient.SyncService
{
    public partial class FenraVelEntities : DataServiceContext
    {
        /// <summary>
        /// Every query property and AddTo method below passes its set name as a string relative to
        /// serviceRoot. Those strings, not the C# member names, decide which service set a call
        /// reaches, so renaming a method is harmless but changing a string redirects it.
        /// </summary>
        public FenraVelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        /// <summary>
        /// Each get returns a new, unexecuted DataServiceQuery, so filters composed on one access
        /// do not leak into another. Nothing goes over the wire until the query is enumerated or
        /// executed. The activity sets are all queried this way, and none of them has an AddTo
        /// method in this context.
        /// </summary>
        public DataServiceQuery<BathTime> BathTimes
        {
            get { return base.CreateQuery<BathTime>("BathTimes"); }
        }

        public DataServiceQuery<Massage> Massages
        {
            get { return base.CreateQuery<Massage>("Massages"); }
        }

        public DataServiceQuery<NailClipping> NailClippings
        {
            get { return base.CreateQuery<NailClipping>("NailClippings"); }
        }

        public DataServiceQuery<OralCare> OralCares
        {
            get { return base.CreateQuery<OralCare>("OralCares"); }
        }

        public DataServiceQuery<Outdoor> Outdoors
        {
            get { return base.CreateQuery<Outdoor>("Outdoors"); }
        }

        public DataServiceQuery<Playtime> Playtimes
        {
            get { return base.CreateQuery<Playtime>("Playtimes"); }
        }

        public DataServiceQuery<Reading> Readings
        {
            get { return base.CreateQuery<Reading>("Readings"); }
        }

        public DataServiceQuery<BottleFeeding> BottleFeedings
        {
            get { return base.CreateQuery<BottleFeeding>("BottleFeedings"); }
        }

        public DataServiceQuery<BreastFeeding> BreastFeedings
        {
            get { return base.CreateQuery<BreastFeeding>("BreastFeedings"); }
        }

        public DataServiceQuery<Crying> Cryings
        {
            get { return base.CreateQuery<Crying>("Cryings"); }
        }

        public DataServiceQuery<DiaperChange> DiaperChanges
        {
            get { return base.CreateQuery<DiaperChange>("DiaperChanges"); }
        }

        public DataServiceQuery<Pumping> Pumpings
        {
            get { return base.CreateQuery<Pumping>("Pumpings"); }
        }

        public DataServiceQuery<Sleeping> Sleepings
        {
            get { return base.CreateQuery<Sleeping>("Sleepings"); }
        }

        public DataServiceQuery<SolidFoodFeeding> SolidFoodFeedings
        {
            get { return base.CreateQuery<SolidFoodFeeding>("SolidFoodFeedings"); }
        }

        public DataServiceQuery<TummyTime> TummyTimes
        {
            get { return base.CreateQuery<TummyTime>("TummyTimes"); }
        }

        /// <summary>
        /// Events, FamilySettings and PolicyAcceptances are queried the same way as the activities,
        /// but their types implement IServerEntity rather than an activity interface, and they
        /// carry no IsDeleted flag.
        /// </summary>
        public DataServiceQuery<Event> Events
        {
            get { return base.CreateQuery<Event>("Events"); }
        }

        public DataServiceQuery<FamilySetting> FamilySettings
        {
            get { return base.CreateQuery<FamilySetting>("FamilySettings"); }
        }

        public DataServiceQuery<Allergy> Allergies
        {
            get { return base.CreateQuery<Allergy>("Allergies"); }
        }

        public DataServiceQuery<DoctorVisit> DoctorVisits
        {
            get { return base.CreateQuery<DoctorVisit>("DoctorVisits"); }
        }

        public DataServiceQuery<Illness> Illnesses
        {
            get { return base.CreateQuery<Illness>("Illnesses"); }
        }

        public DataServiceQuery<ManualVaccine> ManualVaccines
        {
            get { return base.CreateQuery<ManualVaccine>("ManualVaccines"); }
        }

        public DataServiceQuery<ManualVitalStat> ManualVitalStats
        {
            get { return base.CreateQuery<ManualVitalStat>("ManualVitalStats"); }
        }

        public DataServiceQuery<MedicineCabinet> MedicineCabinets
        {
            get { return base.CreateQuery<MedicineCabinet>("MedicineCabinets"); }
        }

        public DataServiceQuery<Milestone> Milestones
        {
            get { return base.CreateQuery<Milestone>("Milestones"); }
        }

        public DataServiceQuery<Supplement> Supplements
        {
            get { return base.CreateQuery<Supplement>("Supplements"); }
        }

        /// <summary>
        /// The two in-process sets can be queried here but have no AddTo method in this context.
        /// </summary>
        public DataServiceQuery<InProcessBreastFeeding> InProcessBreastFeedings
        {
            get { return base.CreateQuery<InProcessBreastFeeding>("InProcessBreastFeedings"); }
        }

        public DataServiceQuery<InProcessSleeping> InProcessSleepings
        {
            get { return base.CreateQuery<InProcessSleeping>("InProcessSleepings"); }
        }

        public DataServiceQuery<LiveEvent> LiveEvents
        {
            get { return base.CreateQuery<LiveEvent>("LiveEvents"); }
        }

        public DataServiceQuery<MarketingCampaignState> MarketingCampaignStates
        {
            get { return base.CreateQuery<MarketingCampaignState>("MarketingCampaignStates"); }
        }

        /// <summary>
        /// The four MB sets can be queried. Their detail rows (transfer items, withdrawal items and
        /// setting children) have no query property and are only reached through AddTo methods and
        /// the parents' collections.
        /// </summary>
        public DataServiceQuery<MBInventoryItem> MBInventoryItems
        {
            get { return base.CreateQuery<MBInventoryItem>("MBInventoryItems"); }
        }

        public DataServiceQuery<MBSetting> MBSettings
        {
            get { return base.CreateQuery<MBSetting>("MBSettings"); }
        }

        public DataServiceQuery<MBTransfer> MBTransfers
        {
            get { return base.CreateQuery<MBTransfer>("MBTransfers"); }
        }

        public DataServiceQuery<MBWithdrawal> MBWithdrawals
        {
            get { return base.CreateQuery<MBWithdrawal>("MBWithdrawals"); }
        }

        public DataServiceQuery<PolicyAcceptance> PolicyAcceptances
        {
            get { return base.CreateQuery<PolicyAcceptance>("PolicyAcceptances"); }
        }

        /// <summary>
        /// ShareFamilyUsers and ShareMemberSettings are the only sets that have both a query
        /// property and an AddTo method here.
        /// </summary>
        public DataServiceQuery<ShareFamilyUser> ShareFamilyUsers
        {
            get { return base.CreateQuery<ShareFamilyUser>("ShareFamilyUsers"); }
        }

        public DataServiceQuery<ShareMemberSetting> ShareMemberSettings
        {
            get { return base.CreateQuery<ShareMemberSetting>("ShareMemberSettings"); }
        }

        /// <summary>
        /// Every AddTo method calls AddObject, which only marks the entity as Added in this
        /// context; nothing is sent until SaveChanges. AddObject throws if the same instance is
        /// already tracked, so each detail row must be a new object. Detail rows such as this one
        /// are only added and never queried directly.
        /// </summary>
        public void AddToMassageProductUsages(MassageProductUsage massageProductUsage)
        {
            base.AddObject("MassageProductUsages", massageProductUsage);
        }

        public void AddToOutdoorCarriers(OutdoorCarrier outdoorCarrier)
        {
            base.AddObject("OutdoorCarriers", outdoorCarrier);
        }

        /// <summary>
        /// A ReadingBook refers to its Reading only through ReadingId, so that id must hold the
        /// parent's Id for the row to belong to it.
        /// </summary>
        public void AddToReadingBooks(ReadingBook readingBook)
        {
            base.AddObject("ReadingBooks", readingBook);
        }

        public void AddToBathTimeProductUsages(BathTimeProductUsage bathTimeProductUsage)
        {
            base.AddObject("BathTimeProductUsages", bathTimeProductUsage);
        }

        public void AddToPlaytimeTypes(PlaytimeType playtimeType)
        {
            base.AddObject("PlaytimeTypes", playtimeType);
        }

        /// <summary>
        /// Interruptions and their reasons go to separate sets. A reason points at its interruption
        /// through SleepingInterruptionId, not at the Sleeping.
        /// </summary>
        public void AddToSleepingInterruptions(SleepingInterruption sleepingInterruption)
        {
            base.AddObject("SleepingInterruptions", sleepingInterruption);
        }

        public void AddToSleepingInterruptionReasons(SleepingInterruptionReason sleepingInterruptionReason)
        {
            base.AddObject("SleepingInterruptionReasons", sleepingInterruptionReason);
        }

        public void AddToCryingPotentialReasons(CryingPotentialReason cryingPotentialReason)
        {
            base.AddObject("CryingPotentialReasons", cryingPotentialReason);
        }

        public void AddToCryingSoothingTechniqueUseds(CryingSoothingTechniqueUsed cryingSoothingTechniqueUsed)
        {
            base.AddObject("CryingSoothingTechniqueUseds", cryingSoothingTechniqueUsed);
        }

        public void AddToSolidFoodFeedingReactions(SolidFoodFeedingReaction solidFoodFeedingReaction)
        {
            base.AddObject("SolidFoodFeedingReactions", solidFoodFeedingReaction);
        }

        public void AddToSolidFoodFeedingTypesOfFoods(SolidFoodFeedingTypesOfFood solidFoodFeedingTypesOfFood)
        {
            base.AddObject("SolidFoodFeedingTypesOfFoods", solidFoodFeedingTypesOfFood);
        }

        public void AddToBottleFeedingContents(BottleFeedingContent bottleFeedingContent)
        {
            base.AddObject("BottleFeedingContents", bottleFeedingContent);
        }

        public void AddToBottleFeedingReactions(BottleFeedingReaction bottleFeedingReaction)
        {
            base.AddObject("BottleFeedingReactions", bottleFeedingReaction);
        }

        /// <summary>
        /// Intervals and their stop reasons are added separately. A stop reason names its interval
        /// only through BreastFeedingIntervalId, which must hold the interval's own Id.
        /// </summary>
        public void AddToBreastFeedingIntervals(BreastFeedingInterval breastFeedingInterval)
        {
            base.AddObject("BreastFeedingIntervals", breastFeedingInterval);
        }

        public void AddToBreastFeedingIntervalStopReasons(BreastFeedingIntervalStopReason breastFeedingIntervalStopReason)
        {
            base.AddObject("BreastFeedingIntervalStopReasons", breastFeedingIntervalStopReason);
        }

        public void AddToSupplementReactions(SupplementReaction supplementReaction)
        {
            base.AddObject("SupplementReactions", supplementReaction);
        }

        public void AddToSupplementUsages(SupplementUsage supplementUsage)
        {
            base.AddObject("SupplementUsages", supplementUsage);
        }

        /// <summary>
        /// VitalStats can be added but has no query property. Stats are reached from DoctorVisit
        /// and ManualVitalStat through their VitalStat property and nullable VitalStatId.
        /// </summary>
        public void AddToVitalStats(VitalStat vitalStat)
        {
            base.AddObject("VitalStats", vitalStat);
        }

        /// <summary>
        /// ManualVaccineVaccination and DoctorVisitVaccine each wrap a Vaccination object, and
        /// Vaccinations has its own AddTo method.
        /// </summary>
        public void AddToManualVaccineVaccinations(ManualVaccineVaccination manualVaccineVaccination)
        {
            base.AddObject("ManualVaccineVaccinations", manualVaccineVaccination);
        }

        public void AddToVaccinations(Vaccination vaccination)
        {
            base.AddObject("Vaccinations", vaccination);
        }

        public void AddToDoctorVisitPrescriptions(DoctorVisitPrescription doctorVisitPrescription)
        {
            base.AddObject("DoctorVisitPrescriptions", doctorVisitPrescription);
        }

        public void AddToDoctorVisitVaccines(DoctorVisitVaccine doctorVisitVaccine)
        {
            base.AddObject("DoctorVisitVaccines", doctorVisitVaccine);
        }

        public void AddToIllnessMedicationUsages(IllnessMedicationUsage illnessMedicationUsage)
        {
            base.AddObject("IllnessMedicationUsages", illnessMedicationUsage);
        }

        public void AddToIllnessConditions(IllnessCondition illnessCondition)
        {
            base.AddObject("IllnessConditions", illnessCondition);
        }

        /// <summary>
        /// Unlike the detail sets, ShareFamilyUsers can also be read back through the query
        /// property of the same name.
        /// </summary>
        public void AddToShareFamilyUsers(ShareFamilyUser shareFamilyUser)
        {
            base.AddObject("ShareFamilyUsers", shareFamilyUser);
        }

        public void AddToShareMemberSettings(ShareMemberSetting shareMemberSetting)
        {
            base.AddObject("ShareMemberSettings", shareMemberSetting);
        }

        public void AddToShareChildAccesses(ShareChildAccess shareChildAccess)
        {
            base.AddObject("ShareChildAccesses", shareChildAccess);
        }

        public void AddToShareFamilyActivityAccesses(ShareFamilyActivityAccess shareFamilyActivityAccess)
        {
            base.AddObject("ShareFamilyActivityAccesses", shareFamilyActivityAccess);
        }

        public void AddToShareMemberChildSetting(ShareMemberChildSetting shareMemberChildSetting)
        {
            base.AddObject("ShareMemberChildSetting", shareMemberChildSetting);
        }

        public void AddToShareChildActivityAccesses(ShareChildActivityAccess shareChildActivityAccess)
        {
            base.AddObject("ShareChildActivityAccesses", shareChildActivityAccess);
        }

        /// <summary>
        /// Full and partial transfer items go to separate sets, and both refer back to their
        /// MBTransfer through TransferId.
        /// </summary>
        public void AddToMBTransferFullItems(MBTransferFullItem mBTransferFullItem)
        {
            base.AddObject("MBTransferFullItems", mBTransferFullItem);
        }

        public void AddToMBTransferPartialItems(MBTransferPartialItem mBTransferPartialItem)
        {
            base.AddObject("MBTransferPartialItems", mBTransferPartialItem);
        }

        public void AddToMBSettingChilds(MBSettingChild mBSettingChild)
        {
            base.AddObject("MBSettingChilds", mBSettingChild);
        }

        /// <summary>
        /// Individual and bulk withdrawal items go to separate sets, and both refer back through
        /// WithdrawalId.
        /// </summary>
        public void AddToMBWithdrawalIndividualItems(MBWithdrawalIndividualItem mBWithdrawalIndividualItem)
        {
            base.AddObject("MBWithdrawalIndividualItems", mBWithdrawalIndividualItem);
        }

        public void AddToMBWithdrawalBulkItems(MBWithdrawalBulkItem mBWithdrawalBulkItem)
        {
            base.AddObject("MBWithdrawalBulkItems", mBWithdrawalBulkItem);
        }
    }

    public partial class Allergy : Contracts.IChildServerActivity
    {
        /// <summary>
        /// Every IChildServerActivity type begins with the same eight fields (Id, LastSyncedOn,
        /// LastSyncedBy, IsDeleted, OccurredDate, CreatedOn, CreatedByUserId and ChildId) before
        /// its own fields. These line up by name and type across all the child activity classes.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        /// <summary>
        /// Deletion is carried as the IsDeleted flag on the record itself, so a deleted activity is
        /// still an instance of this class and can be downloaded like any other.
        /// </summary>
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public string AllergyTo { get; set; }
        public string Reaction { get; set; }
        public string Comment { get; set; }
    }

    public partial class BathTime : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// BathType, BathMethod and BabyMood are decimals here. BabyMood is a decimal on most
        /// activities but an int on DiaperChange and TummyTime, so copying it between those types
        /// needs a conversion.
        /// </summary>
        public decimal BathType { get; set; }
        public decimal BathMethod { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// A new BathTime starts with an empty product list. Each BathTimeProductUsage names its
        /// parent only through BathTimeId and is added through AddToBathTimeProductUsages.
        /// </summary>
        public DataServiceCollection<BathTimeProductUsage> BathTimeProductUsages { get; set; } = new DataServiceCollection<BathTimeProductUsage>();
    }

    public partial class BottleFeeding : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Amount is a decimal whose unit is set by IsMetric. Each BottleFeedingContent repeats
        /// that pair for its own portion, so the contents of one feeding can use different units
        /// from each other and from the total.
        /// </summary>
        public decimal Amount { get; set; }
        public string Comment { get; set; }
        public string Contents { get; set; }
        public bool IsMetric { get; set; }
        public DataServiceCollection<BottleFeedingContent> BottleFeedingContents { get; set; } = new DataServiceCollection<BottleFeedingContent>();
        public DataServiceCollection<BottleFeedingReaction> BottleFeedingReactions { get; set; } = new DataServiceCollection<BottleFeedingReaction>();
    }

    public partial class BreastFeeding : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Left and right durations are whole seconds stored as int, so 12 minutes on the left is
        /// stored as 720 and fractions of a second are lost.
        /// </summary>
        public int LeftSessionLengthInSeconds { get; set; }
        public int RightSessionLengthInSeconds { get; set; }
        /// <summary>
        /// LastUsedBreast is a byte, as is BreastFeedingInterval.BreastSide.
        /// </summary>
        public byte LastUsedBreast { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<BreastFeedingInterval> BreastFeedingIntervals { get; set; } = new DataServiceCollection<BreastFeedingInterval>();
    }

    public partial class Crying : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// The session length is whole seconds and Intensity is an int, unlike the decimal mood
        /// fields on most other activities.
        /// </summary>
        public int SessionLengthInSeconds { get; set; }
        public int Intensity { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Potential reasons and soothing techniques are string rows, and each row names its Crying
        /// by CryingId.
        /// </summary>
        public DataServiceCollection<CryingPotentialReason> CryingPotentialReasons { get; set; } = new DataServiceCollection<CryingPotentialReason>();
        public DataServiceCollection<CryingSoothingTechniqueUsed> CryingSoothingTechniqueUseds { get; set; } = new DataServiceCollection<CryingSoothingTechniqueUsed>();
    }

    public partial class DiaperChange : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public bool IsOpenAirAccident { get; set; }
        public bool IsDiaperLeak { get; set; }
        /// <summary>
        /// ChangeType and BabyMood are ints here. Amount, Color and Consistency are free strings,
        /// unlike the decimal Amount on BottleFeeding.
        /// </summary>
        public int ChangeType { get; set; }
        public string Amount { get; set; }
        public string Color { get; set; }
        public string Consistency { get; set; }
        public int BabyMood { get; set; }
        public string Comment { get; set; }
    }

    public partial class DoctorVisit : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public decimal VisitType { get; set; }
        public string Symptoms { get; set; }
        public string Diagnosis { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// The VitalStat object and the nullable VitalStatId travel together, so a visit can exist
        /// with no stats. ManualVitalStat uses the same pair.
        /// </summary>
        public VitalStat VitalStat { get; set; }
        /// <summary>
        /// Prescriptions carry their own Id plus DoctorVisitId, while vaccines wrap a Vaccination
        /// object instead of a plain string.
        /// </summary>
        public DataServiceCollection<DoctorVisitPrescription> DoctorVisitPrescriptions { get; set; } = new DataServiceCollection<DoctorVisitPrescription>();
        public DataServiceCollection<DoctorVisitVaccine> DoctorVisitVaccines { get; set; } = new DataServiceCollection<DoctorVisitVaccine>();
        public Guid? VitalStatId { get; set; }
    }

    public partial class Illness : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Temperature is nullable, so an illness record need not carry a reading, and IsMetric
        /// gives its unit when one is present.
        /// </summary>
        public decimal? Temperature { get; set; }
        public bool IsMetric { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Medication usages have their own Id and dosage fields, while conditions are just a
        /// string plus IllnessId.
        /// </summary>
        public DataServiceCollection<IllnessMedicationUsage> IllnessMedicationUsages { get; set; } = new DataServiceCollection<IllnessMedicationUsage>();
        public DataServiceCollection<IllnessCondition> IllnessConditions { get; set; } = new DataServiceCollection<IllnessCondition>();
    }

    public partial class ManualVaccine : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// The list starts out empty. Each row wraps one Vaccination and refers back through
        /// ManualVaccineId.
        /// </summary>
        public DataServiceCollection<ManualVaccineVaccination> ManualVaccineVaccinations { get; set; } = new DataServiceCollection<ManualVaccineVaccination>();
    }

    public partial class ManualVitalStat : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// This class is the same as DoctorVisit's VitalStat and VitalStatId pair without any other
        /// measured fields, so the stats object carries the data.
        /// </summary>
        public VitalStat VitalStat { get; set; }
        public Guid? VitalStatId { get; set; }
    }

    public partial class Massage : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Each body area is its own bool, so any mix can be true at once, including
        /// IsMassageTypeFullBody together with single areas.
        /// </summary>
        public bool IsMassageTypeFullBody { get; set; }
        public bool IsMassageTypeLegs { get; set; }
        public bool IsMassageTypeArms { get; set; }
        public bool IsMassageTypeTummy { get; set; }
        public bool IsMassageTypeBack { get; set; }
        public bool IsMassageTypeFeet { get; set; }
        public bool IsMassageTypeHands { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<MassageProductUsage> MassageProductUsages { get; set; } = new DataServiceCollection<MassageProductUsage>();
    }

    public partial class Milestone : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
    }

    public partial class NailClipping : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Target (feet, hands) and method (filed, clipped) are four independent flags, so both
        /// methods, or neither, can be true on one record.
        /// </summary>
        public bool IsClippingTypeFeet { get; set; }
        public bool IsClippingTypeHands { get; set; }
        public bool IsClippingMethodFiled { get; set; }
        public bool IsClippingMethodClipped { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
    }

    public partial class OralCare : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// SessionLengthInSeconds has the same name and int type on OralCare, Outdoor, Playtime,
        /// Reading, TummyTime and Crying.
        /// </summary>
        public int SessionLengthInSeconds { get; set; }
        public bool UsedToothpaste { get; set; }
        public bool UsedToothbrush { get; set; }
        public bool UsedGumMassager { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
    }

    public partial class Outdoor : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public int SessionLengthInSeconds { get; set; }
        /// <summary>
        /// WasAsleep also appears on Reading with the same meaning-free bool shape.
        /// </summary>
        public bool WasAsleep { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<OutdoorCarrier> OutdoorCarriers { get; set; } = new DataServiceCollection<OutdoorCarrier>();
    }

    public partial class Playtime : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public int SessionLengthInSeconds { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Playtime types are strings, and each row names its Playtime by PlaytimeId.
        /// </summary>
        public DataServiceCollection<PlaytimeType> PlaytimeTypes { get; set; } = new DataServiceCollection<PlaytimeType>();
    }

    public partial class Reading : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public int SessionLengthInSeconds { get; set; }
        public bool WasAsleep { get; set; }
        public decimal BabyMood { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<ReadingBook> ReadingBooks { get; set; } = new DataServiceCollection<ReadingBook>();
    }

    public partial class Sleeping : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// EndedAt is a non-nullable DateTime, so every Sleeping row carries an end value.
        /// Interruptions within the sleep are separate rows whose Began and Ended are nullable.
        /// </summary>
        public DateTime EndedAt { get; set; }
        /// <summary>
        /// SleepType is an int code.
        /// </summary>
        public int SleepType { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<SleepingInterruption> SleepingInterruptions { get; set; } = new DataServiceCollection<SleepingInterruption>();
    }

    public partial class SolidFoodFeeding : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// Amount is a string here, as on DiaperChange.
        /// </summary>
        public string Amount { get; set; }
        public string Comment { get; set; }
        public DataServiceCollection<SolidFoodFeedingReaction> SolidFoodFeedingReactions { get; set; } = new DataServiceCollection<SolidFoodFeedingReaction>();
        public DataServiceCollection<SolidFoodFeedingTypesOfFood> SolidFoodFeedingTypesOfFoods { get; set; } = new DataServiceCollection<SolidFoodFeedingTypesOfFood>();
    }

    public partial class Supplement : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// A Supplement's details are split into reactions, which are strings keyed by
        /// SupplementId, and usages, which have their own Id and a nullable DosageAmount.
        /// </summary>
        public DataServiceCollection<SupplementReaction> SupplementReactions { get; set; } = new DataServiceCollection<SupplementReaction>();
        public DataServiceCollection<SupplementUsage> SupplementUsages { get; set; } = new DataServiceCollection<SupplementUsage>();
    }

    public partial class TummyTime : Contracts.IChildServerActivity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid ChildId { get; set; }
        public int SessionLengthInSeconds { get; set; }
        /// <summary>
        /// HeadUpSessionLengthInSeconds is stored separately from SessionLengthInSeconds, both in
        /// whole seconds.
        /// </summary>
        public int HeadUpSessionLengthInSeconds { get; set; }
        public bool PushedUpOnForearm { get; set; }
        public bool RolledLeft { get; set; }
        public bool RolledRight { get; set; }
        /// <summary>
        /// BabyMood is an int here, as on DiaperChange.
        /// </summary>
        public int BabyMood { get; set; }
        public string Comment { get; set; }
    }

    public partial class MedicineCabinet : Contracts.IFamilyServerActivity
    {
        /// <summary>
        /// MedicineCabinet implements IFamilyServerActivity. It has the same shared fields as the
        /// child activities, with FamilyId in place of ChildId.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid FamilyId { get; set; }
        public string Medication { get; set; }
        public string Uses { get; set; }
        public string Dosage { get; set; }
        public string Frequency { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// ExpiresOn is nullable, so an item need not have an expiry date.
        /// </summary>
        public DateTime? ExpiresOn { get; set; }
    }

    public partial class Pumping : Contracts.IFamilyServerActivityNullable
    {
        /// <summary>
        /// Pumping implements IFamilyServerActivityNullable, where FamilyId is a nullable Guid
        /// rather than a required one.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime OccurredDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid? FamilyId { get; set; }
        /// <summary>
        /// Right and left amounts share one IsMetric flag, unlike VitalStat, which flags each
        /// measure separately.
        /// </summary>
        public decimal RightAmount { get; set; }
        public decimal LeftAmount { get; set; }
        public int RightSessionInSeconds { get; set; }
        public int LeftSessionInSeconds { get; set; }
        public bool IsMetric { get; set; }
        /// <summary>
        /// The property is nullable, so a pumping record need not point at an inventory item.
        /// </summary>
        public Guid? MBInventoryItemId { get; set; }
        public string Comment { get; set; }
    }

    public partial class InProcessBreastFeeding : Contracts.InProcess.IChildInProcessServerActivity
    {
        /// <summary>
        /// The in-process types implement IChildInProcessServerActivity. They have no IsDeleted or
        /// OccurredDate, their LastUpdatedOn is non-nullable, and the activity's own data is held
        /// as a single string in InProcessActivity.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime LastUpdatedOn { get; set; }
        public string InProcessActivity { get; set; }
        public Guid ChildId { get; set; }
    }

    public partial class InProcessSleeping : Contracts.InProcess.IChildInProcessServerActivity
    {
        /// <summary>
        /// InProcessSleeping has exactly the same members as InProcessBreastFeeding; only the
        /// entity set it is queried from differs.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime LastUpdatedOn { get; set; }
        public string InProcessActivity { get; set; }
        public Guid ChildId { get; set; }
    }

    public partial class Event : Contracts.IServerEntity
    {
        /// <summary>
        /// Event implements IServerEntity and has no IsDeleted field. Its IsActive bool is a
        /// separate flag.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        /// <summary>
        /// EventType, MenuItemId and Visibility are short codes, and
        /// RecurringEventIntervalStartMethod is a byte.
        /// </summary>
        public short EventType { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public short MenuItemId { get; set; }
        public Guid FamilyId { get; set; }
        public string CustomLabel { get; set; }
        public short Visibility { get; set; }
        public bool IsActive { get; set; }
        public byte RecurringEventIntervalStartMethod { get; set; }
        public string ExtendedActivityData { get; set; }
        /// <summary>
        /// ChildId is nullable here, unlike on the child activities, so an event need not belong to
        /// one child.
        /// </summary>
        public Guid? ChildId { get; set; }
        /// <summary>
        /// StartDate and every recurrence field are nullable, so any of them can be unset. The hour
        /// and minute parts are bytes holding 0 to 255, and the day part is a short.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public short? DailyDaysOfWeek { get; set; }
        public long? DailyOccurAtTimeOfDayTicks { get; set; }
        public short? RecurringFrequencyDays { get; set; }
        public byte? RecurringFrequencyHours { get; set; }
        public byte? RecurringFrequencyMinutes { get; set; }
        public string ActiveDayTimeIntervals { get; set; }
    }

    public partial class FamilySetting : Contracts.IServerEntity
    {
        /// <summary>
        /// FamilySetting keeps one Settings string per row, tagged with a SettingType byte.
        /// LastUpdatedOn is nullable.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public DateTime CreatedOn { get; set; }
        public byte SettingType { get; set; }
        public string Settings { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
    }

    public partial class PolicyAcceptance : Contracts.IServerEntity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// The accepted version is a short, stored alongside the device, app and OS strings
        /// captured with it.
        /// </summary>
        public short VersionAccepted { get; set; }
        public DateTime AcceptedOn { get; set; }
        public string Device { get; set; }
        public string AppVersion { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string Manufacturer { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public partial class LiveEvent : Contracts.ISoftDeleteServerEntity
    {
        /// <summary>
        /// LiveEvent implements ISoftDeleteServerEntity, so it has an IsDeleted flag but no family,
        /// child or user key.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime DateTimeUtc { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Topic { get; set; }
        public string RegistrationUrl { get; set; }
        /// <summary>
        /// The time-zone lists and glance texts are plain strings.
        /// </summary>
        public string GlanceTimeZones { get; set; }
        public string ViewableTimeZones { get; set; }
        public string GlanceTitle { get; set; }
        public string GlanceSubTitle { get; set; }
        public string GlanceButtonLabel { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
    }

    public partial class MarketingCampaignState : Contracts.IServerEntity
    {
        /// <summary>
        /// A MarketingCampaignState pairs a UserId with a CampaignId.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid UserId { get; set; }
        public Guid CampaignId { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// ReadOn and the four ButtonNTappedOn fields are nullable timestamps, so null means no
        /// time has been recorded for that step.
        /// </summary>
        public DateTime? ReadOn { get; set; }
        public DateTime? Button1TappedOn { get; set; }
        public DateTime? Button2TappedOn { get; set; }
        public DateTime? Button3TappedOn { get; set; }
        public DateTime? Button4TappedOn { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
    }

    public partial class MBSetting : Contracts.IFamilyServerEntity
    {
        /// <summary>
        /// MBSetting implements IFamilyServerEntity and is keyed to a family by FamilyId.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        /// <summary>
        /// The expiration defaults are bytes, so each holds 0 to 255 months.
        /// </summary>
        public byte DefaultFreezerExpirationMonths { get; set; }
        public byte DefaultDeepFreezerExpirationMonths { get; set; }
        public bool IsOverrideMilkProduction { get; set; }
        /// <summary>
        /// The override amount is a non-nullable decimal, so it always holds a value even while
        /// IsOverrideMilkProduction is false. Its unit comes from IsMetricOverrideMilkProduction.
        /// </summary>
        public decimal OverrideDailyMilkProductionAmount { get; set; }
        public bool IsMetricOverrideMilkProduction { get; set; }
        public bool HideForDonationCheckbox { get; set; }
        public DateTime LastUpdatedOn { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Per-child rows refer back to the setting through SettingId.
        /// </summary>
        public DataServiceCollection<MBSettingChild> MBSettingChilds { get; set; } = new DataServiceCollection<MBSettingChild>();
    }

    public partial class MBInventoryItem : Contracts.IFamilyServerEntity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public DateTime DepositedOn { get; set; }
        /// <summary>
        /// ExpiresOn is non-nullable, unlike MedicineCabinet's. Location and Type are byte codes.
        /// </summary>
        public DateTime ExpiresOn { get; set; }
        public byte Location { get; set; }
        public byte Type { get; set; }
        public bool IsForDonation { get; set; }
        /// <summary>
        /// DepositAmount's unit is set by IsMetric on the same item.
        /// </summary>
        public decimal DepositAmount { get; set; }
        public bool IsMetric { get; set; }
        public string Label { get; set; }
        public string Notes { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime LastUpdatedOn { get; set; }
    }

    public partial class MBTransfer : Contracts.IFamilyServerEntity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public DateTime TransferredOn { get; set; }
        public byte TransferType { get; set; }
        public byte TransferFromLocation { get; set; }
        public byte TransferToLocation { get; set; }
        /// <summary>
        /// The adjustment is a signed short, so negative values fit as well as positive ones.
        /// </summary>
        public short ExpirationAdjustmentMonths { get; set; }
        public string Notes { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Full items record an amount with the previous and new expiry. Partial items record a
        /// source and a target inventory item, each with its own amount or expiry.
        /// </summary>
        public DataServiceCollection<MBTransferFullItem> MBTransferFullItems { get; set; } = new DataServiceCollection<MBTransferFullItem>();
        public DataServiceCollection<MBTransferPartialItem> MBTransferPartialItems { get; set; } = new DataServiceCollection<MBTransferPartialItem>();
    }

    public partial class MBWithdrawal : Contracts.IFamilyServerEntity
    {
        public Guid Id { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public DateTime WithdrawnOn { get; set; }
        public byte Location { get; set; }
        public byte Reason { get; set; }
        public string Notes { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Individual items name one inventory item each, while bulk items also carry an Amount.
        /// </summary>
        public DataServiceCollection<MBWithdrawalIndividualItem> MBWithdrawalIndividualItems { get; set; } = new DataServiceCollection<MBWithdrawalIndividualItem>();
        public DataServiceCollection<MBWithdrawalBulkItem> MBWithdrawalBulkItems { get; set; } = new DataServiceCollection<MBWithdrawalBulkItem>();
    }

    public partial class BathTimeProductUsage
    {
        /// <summary>
        /// The detail classes from here on hold a value and their parent's Guid. Only some of them
        /// also declare an Id: BottleFeedingContent, BreastFeedingInterval, SleepingInterruption,
        /// DoctorVisitPrescription, IllnessMedicationUsage, SupplementUsage and the MB item
        /// classes.
        /// </summary>
        public string Product { get; set; }
        public Guid BathTimeId { get; set; }
    }

    public partial class MassageProductUsage
    {
        public string Product { get; set; }
        public Guid MassageId { get; set; }
    }

    public partial class OutdoorCarrier
    {
        public string Carrier { get; set; }
        public Guid OutdoorId { get; set; }
    }

    public partial class PlaytimeType
    {
        public string Type { get; set; }
        public Guid PlaytimeId { get; set; }
    }

    public partial class ReadingBook
    {
        public string Title { get; set; }
        public Guid ReadingId { get; set; }
    }

    public partial class BottleFeedingContent
    {
        /// <summary>
        /// BottleFeedingContent has its own Id besides the BottleFeedingId link, and repeats the
        /// Amount and IsMetric pair of its parent.
        /// </summary>
        public Guid BottleFeedingId { get; set; }
        public string Contents { get; set; }
        public decimal Amount { get; set; }
        public bool IsMetric { get; set; }
        public Guid Id { get; set; }
    }

    public partial class BottleFeedingReaction
    {
        public string Reaction { get; set; }
        public Guid BottleFeedingId { get; set; }
    }

    public partial class BreastFeedingInterval
    {
        public byte BreastSide { get; set; }
        public DateTime Started { get; set; }
        /// <summary>
        /// Stopped is nullable, so an interval can carry a start time with no stop time.
        /// </summary>
        public DateTime? Stopped { get; set; }
        public Guid BreastFeedingId { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// A new interval starts with an empty list of stop reasons.
        /// </summary>
        public DataServiceCollection<BreastFeedingIntervalStopReason> BreastFeedingIntervalStopReasons { get; set; } = new DataServiceCollection<BreastFeedingIntervalStopReason>();
    }

    public partial class BreastFeedingIntervalStopReason
    {
        public string Reason { get; set; }
        public Guid BreastFeedingIntervalId { get; set; }
    }

    public partial class CryingPotentialReason
    {
        public Guid CryingId { get; set; }
        public string PotentialReason { get; set; }
    }

    public partial class CryingSoothingTechniqueUsed
    {
        public string SoothingTechniqueUsed { get; set; }
        public Guid CryingId { get; set; }
    }

    public partial class SleepingInterruption
    {
        /// <summary>
        /// Began and Ended are both nullable, so either end of an interruption can be missing.
        /// </summary>
        public DateTime? Began { get; set; }
        public DateTime? Ended { get; set; }
        public Guid SleepingId { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// Interruption reasons point back through SleepingInterruptionId, so they hang from the
        /// interruption rather than from the Sleeping.
        /// </summary>
        public DataServiceCollection<SleepingInterruptionReason> SleepingInterruptionReasons { get; set; } = new DataServiceCollection<SleepingInterruptionReason>();
    }

    public partial class SleepingInterruptionReason
    {
        public string Reason { get; set; }
        public Guid SleepingInterruptionId { get; set; }
    }

    public partial class SolidFoodFeedingReaction
    {
        public string Reaction { get; set; }
        public Guid SolidFoodFeedingId { get; set; }
    }

    public partial class SolidFoodFeedingTypesOfFood
    {
        public string TypeOfFood { get; set; }
        public Guid SolidFoodFeedingId { get; set; }
    }

    public partial class DoctorVisitPrescription
    {
        public Guid Id { get; set; }
        public string Medication { get; set; }
        public string Dose { get; set; }
        public string Frequency { get; set; }
        public Guid DoctorVisitId { get; set; }
    }

    public partial class DoctorVisitVaccine
    {
        /// <summary>
        /// DoctorVisitVaccine holds a Vaccination object plus DoctorVisitId.
        /// </summary>
        public Vaccination Vaccination { get; set; }
        public Guid DoctorVisitId { get; set; }
    }

    public partial class Vaccination
    {
        /// <summary>
        /// Vaccination holds only the Vaccine string and declares no key of its own.
        /// </summary>
        public string Vaccine { get; set; }
    }

    public partial class VitalStat : global::FenraVel.DataServiceClient.SyncService.Contracts.SharedModels.IVitalStat
    {
        /// <summary>
        /// This class has the same members and the same IVitalStat interface as
        /// RegistrationService.VitalStat, but it is a separate type, so an instance of one cannot
        /// be passed where the other class is expected.
        /// </summary>
        public Guid Id { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime RecordedOn { get; set; }
        public decimal? Weight { get; set; }
        public decimal? Length { get; set; }
        public decimal? HeadCircumference { get; set; }
        public bool IsWeightMetric { get; set; }
        public bool IsLengthMetric { get; set; }
        public bool IsHeadMetric { get; set; }
    }

    public partial class IllnessCondition
    {
        public string Condition { get; set; }
        public Guid IllnessId { get; set; }
    }

    public partial class IllnessMedicationUsage
    {
        public Guid Id { get; set; }
        public string Medication { get; set; }
        public string Dose { get; set; }
        /// <summary>
        /// Dose is a free string kept alongside DosageType and a nullable DosageAmount.
        /// </summary>
        public string DosageType { get; set; }
        public decimal? DosageAmount { get; set; }
        public Guid IllnessId { get; set; }
    }

    public partial class ManualVaccineVaccination
    {
        public Vaccination Vaccination { get; set; }
        public Guid ManualVaccineId { get; set; }
    }

    public partial class SupplementUsage
    {
        public Guid SupplementId { get; set; }
        public string SupplementName { get; set; }
        public decimal? DosageAmount { get; set; }
        public string DosageType { get; set; }
        public Guid Id { get; set; }
    }

    public partial class SupplementReaction
    {
        public Guid SupplementId { get; set; }
        public string Reaction { get; set; }
    }

    public partial class MBSettingChild
    {
        /// <summary>
        /// SettingId ties each row to an MBSetting and ChildId to a child. The consumption override
        /// mirrors the parent's production override, with its own metric flag.
        /// </summary>
        public Guid SettingId { get; set; }
        public Guid ChildId { get; set; }
        public bool IsGoalEnabled { get; set; }
        /// <summary>
        /// The goal age is an int count of months.
        /// </summary>
        public int GoalFeedWithBreastMilkUntilAgeInMonths { get; set; }
        public bool IsOverrideMilkConsumption { get; set; }
        public decimal OverrideDailyMilkConsumptionAmount { get; set; }
        public bool IsMetricOverrideMilkConsumption { get; set; }
    }

    public partial class MBTransferFullItem
    {
        public Guid Id { get; set; }
        public Guid InventoryItemId { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// The previous and new expiry are both non-nullable, so a full transfer always records
        /// both.
        /// </summary>
        public DateTime PreviousExpiresOn { get; set; }
        public DateTime NewExpiresOn { get; set; }
        public Guid TransferId { get; set; }
    }

    public partial class MBTransferPartialItem
    {
        public Guid Id { get; set; }
        /// <summary>
        /// The source and target are two inventory items, each with its own amount or expiry.
        /// </summary>
        public Guid SourceInventoryItemId { get; set; }
        public decimal SourceOriginalAmount { get; set; }
        public DateTime SourceExpiresOn { get; set; }
        public Guid TargetInventoryItemId { get; set; }
        public decimal TargetAmount { get; set; }
        public DateTime TargetExpiresOn { get; set; }
        public Guid TransferId { get; set; }
    }

    public partial class MBWithdrawalIndividualItem
    {
        public Guid Id { get; set; }
        public Guid InventoryItemId { get; set; }
        public Guid WithdrawalId { get; set; }
    }

    public partial class MBWithdrawalBulkItem
    {
        public Guid Id { get; set; }
        public Guid InventoryItemId { get; set; }
        /// <summary>
        /// Bulk items carry an Amount, while individual items only name the inventory item.
        /// </summary>
        public decimal Amount { get; set; }
        public Guid WithdrawalId { get; set; }
    }

    public partial class ShareFamilyUser
    {
        /// <summary>
        /// Status is a short code and MilkBankAccessLevel a byte.
        /// </summary>
        public short Status { get; set; }
        public Guid MemberId { get; set; }
        public Guid Id { get; set; }
        public Guid FamilyId { get; set; }
        public string Name { get; set; }
        public string InviteCode { get; set; }
        public byte MilkBankAccessLevel { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        /// <summary>
        /// Access is split into two lists: per child through ShareChildAccesses, each with its own
        /// per-activity list, and per family activity through ShareFamilyActivityAccesses.
        /// </summary>
        public DataServiceCollection<ShareChildAccess> ShareChildAccesses { get; set; } = new DataServiceCollection<ShareChildAccess>();
        public DataServiceCollection<ShareFamilyActivityAccess> ShareFamilyActivityAccesses { get; set; } = new DataServiceCollection<ShareFamilyActivityAccess>();
    }

    public partial class ShareChildAccess
    {
        public Guid Id { get; set; }
        public short AccessLevel { get; set; }
        public Guid ChildId { get; set; }
        public DataServiceCollection<ShareChildActivityAccess> ShareChildActivityAccesses { get; set; } = new DataServiceCollection<ShareChildActivityAccess>();
    }

    public partial class ShareChildActivityAccess
    {
        /// <summary>
        /// These rows hold only the ActivityId and AccessLevel shorts, with no key of their own,
        /// and are reached only through their parent lists.
        /// </summary>
        public short ActivityId { get; set; }
        public short AccessLevel { get; set; }
    }

    public partial class ShareFamilyActivityAccess
    {
        public short AccessLevel { get; set; }
        public short ActivityId { get; set; }
    }

    public partial class ShareMemberSetting
    {
        /// <summary>
        /// Both lists start out empty. ShareMemberActivityNotificationSetting declares no members
        /// here.
        /// </summary>
        public DataServiceCollection<ShareMemberChildSetting> ShareMemberChildSettings { get; set; } = new DataServiceCollection<ShareMemberChildSetting>();
        public DataServiceCollection<ShareMemberActivityNotificationSetting> ShareMemberActivityNotificationSettings { get; set; } = new DataServiceCollection<ShareMemberActivityNotificationSetting>();
        public DateTime LastSyncedOn { get; set; }
        /// <summary>
        /// ShareFamilyUserId links these settings to a ShareFamilyUser row.
        /// </summary>
        public Guid ShareFamilyUserId { get; set; }
        public Guid Id { get; set; }
        public string FamilyNickName { get; set; }
        public bool IsHidden { get; set; }
        public short NotificationLevel { get; set; }
    }

    public partial class ShareMemberChildSetting
    {
        /// <summary>
        /// Each per-child row keeps a NickName and a Color string keyed by ChildId.
        /// </summary>
        public Guid ChildId { get; set; }
        public string NickName { get; set; }
        public string Color { get; set; }
    }

    public partial class ShareMemberActivityNotificationSetting
    {
    }

    public partial class ServerActivitySyncInfo
    {
        /// <summary>
        /// MenuItemId is typed as ValidMenuItems from the application settings namespace, which is
        /// the only use of that using directive.
        /// </summary>
        public ValidMenuItems MenuItemId { get; set; }
        public Guid UserId { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public Guid ChildId { get; set; }
        /// <summary>
        /// LastSyncedOn is nullable here, while it is required on the synced entities themselves.
        /// </summary>
        public DateTime? LastSyncedOn { get; set; }
        public int DownloadActivityCount { get; set; }
    }

    public partial class ServerEntitySyncInfo
    {
        /// <summary>
        /// ServerEntitySyncInfo names its entity by the EntityName string instead of a menu item.
        /// It otherwise matches ServerActivitySyncInfo, with DownloadCount in place of
        /// DownloadActivityCount.
        /// </summary>
        public string EntityName { get; set; }
        public Guid UserId { get; set; }
        public string LastSyncedBy { get; set; }
        public Guid FamilyId { get; set; }
        public Guid ChildId { get; set; }
        public DateTime? LastSyncedOn { get; set; }
        public int DownloadCount { get; set; }
    }
}
