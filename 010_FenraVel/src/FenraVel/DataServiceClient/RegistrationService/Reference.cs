// The client side of the registration data service, as a service reference generates it: one class per
// entity the service exposes, and the FenraVelEntities context with its entity sets and AddTo methods.
using System;
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.RegistrationService
{
    public partial class FenraVelEntities : DataServiceContext
    {
        /// <summary>
        /// Every entity set name passed by the members below is resolved against serviceRoot when
        /// requests are built.
        /// </summary>
        public FenraVelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        /// <summary>
        /// Each get builds a fresh DataServiceQuery, so filters composed on one access do not
        /// affect another. Nothing is sent to the service until the query is enumerated or
        /// executed.
        /// </summary>
        public DataServiceQuery<User> Users
        {
            get { return base.CreateQuery<User>("Users"); }
        }

        public DataServiceQuery<Family> Families
        {
            get { return base.CreateQuery<Family>("Families"); }
        }

        public DataServiceQuery<Child> Children
        {
            get { return base.CreateQuery<Child>("Children"); }
        }

        public DataServiceQuery<DeviceInfo> DeviceInfoes
        {
            get { return base.CreateQuery<DeviceInfo>("DeviceInfoes"); }
        }

        /// <summary>
        /// AddObject only marks the entity as Added in this context, and it is sent on the next
        /// SaveChanges. Passing an entity the context already tracks makes AddObject throw. The set
        /// name string must match the service's set exactly. IAPTrials can be added here but has no
        /// query property.
        /// </summary>
        public void AddToIAPTrials(IAPTrial iAPTrial)
        {
            base.AddObject("IAPTrials", iAPTrial);
        }

        public void AddToUsers(User user)
        {
            base.AddObject("Users", user);
        }

        public void AddToFamilies(Family family)
        {
            base.AddObject("Families", family);
        }

        /// <summary>
        /// UserFamily rows can be added but cannot be queried through this context, and the class
        /// declares no Id of its own.
        /// </summary>
        public void AddToUserFamilies(UserFamily userFamily)
        {
            base.AddObject("UserFamilies", userFamily);
        }

        public void AddToChildren(Child child)
        {
            base.AddObject("Children", child);
        }

        public void AddToVitalStats(VitalStat vitalStat)
        {
            base.AddObject("VitalStats", vitalStat);
        }

        /// <summary>
        /// The string keeps the "DeviceInfoes" spelling that the DeviceInfoes query property also
        /// uses, so both reach the same set.
        /// </summary>
        public void AddToDeviceInfoes(DeviceInfo deviceInfo)
        {
            base.AddObject("DeviceInfoes", deviceInfo);
        }
    }

    public partial class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string IdentityProviderId { get; set; }
        public bool UseMetric { get; set; }
        public string SessionId { get; set; }
        public DateTime CreatedOn { get; set; }
        public string LicenseKey { get; set; }
        /// <summary>
        /// The property is nullable, so a missing value stays distinct from an explicit false.
        /// </summary>
        public bool? IsAppReviewed { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        /// <summary>
        /// The collection starts out empty rather than null on a new User, so items can be added at
        /// once, although the setter can still replace it.
        /// </summary>
        public DataServiceCollection<IAPTrial> IAPTrials { get; set; } = new DataServiceCollection<IAPTrial>();
    }

    public partial class Family
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid MasterUserId { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        /// <summary>
        /// Children is also initialized to an empty collection on a new Family.
        /// </summary>
        public DataServiceCollection<Child> Children { get; set; } = new DataServiceCollection<Child>();
    }

    public partial class UserFamily
    {
        public Family Family { get; set; }
        public Guid UserId { get; set; }
    }

    public partial class Child
    {
        public Guid Id { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Name { get; set; }
        public Guid FamilyId { get; set; }
        /// <summary>
        /// Gender, UnspecifiedGrowthChartGender and BloodType are stored as short codes, while
        /// Color is a free string.
        /// </summary>
        public short Gender { get; set; }
        public short UnspecifiedGrowthChartGender { get; set; }
        public short BloodType { get; set; }
        public string Color { get; set; }
        public bool? IsBottleFeeding { get; set; }
        public bool? IsBreastFeeding { get; set; }
        public bool IsInactive { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? DueDate { get; set; }
        public bool IsPreemie { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        /// <summary>
        /// The object and its key are carried side by side. Because BirthVitalStatId is nullable, a
        /// child can exist with no birth vital stat.
        /// </summary>
        public VitalStat BirthVitalStat { get; set; }
        public Guid? BirthVitalStatId { get; set; }
    }

    public partial class VitalStat : global::FenraVel.DataServiceClient.SyncService.Contracts.SharedModels.IVitalStat
    {
        /// <summary>
        /// This class implements the IVitalStat interface from the sync service namespace, so it
        /// and the sync client's VitalStat can be handled through one interface. Each measure is
        /// nullable and has its own Is*Metric flag, so weight can be metric while length is not.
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

    public partial class DeviceInfo
    {
        public Guid Id { get; set; }
        public string InstanceId { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        /// <summary>
        /// AppPurchaseLevel is a short here but an int on PurchaseDetail, so copying from
        /// PurchaseDetail needs a narrowing cast.
        /// </summary>
        public short AppPurchaseLevel { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        /// <summary>
        /// The property is nullable, so a device can be recorded before any push installation
        /// exists.
        /// </summary>
        public Guid? PushInstallationId { get; set; }
        public bool IsPushEnabled { get; set; }
        public string Locale { get; set; }
        public string TimeZoneRegion { get; set; }
        public string TimeZoneOffset { get; set; }
        public Guid UserId { get; set; }
        public bool IsAnalyticsOn { get; set; }
    }

    public partial class PurchaseDetail
    {
        /// <summary>
        /// PurchaseDetail has neither a query property nor an AddTo method in this context.
        /// </summary>
        public bool IsDeleted { get; set; }
        public DateTime LastSyncedOn { get; set; }
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid? FamilyId { get; set; }
        public int AppPurchaseLevel { get; set; }
        public string TransactionId { get; set; }
        public int State { get; set; }
    }

    public partial class IAPTrial
    {
        public User User { get; set; }
        public Guid UserId { get; set; }
        public Guid Id { get; set; }
        public short AppPurchaseLevel { get; set; }
        public DateTime StartedOn { get; set; }
        /// <summary>
        /// The property is nullable, so a trial can exist without being tied to a device.
        /// </summary>
        public Guid? ActivatedOnDeviceId { get; set; }
    }
}
