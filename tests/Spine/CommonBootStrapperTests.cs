/*
 * Starts the app on the Android host for each test and checks its dependency container: every
 * service interface the locator uses resolves, every store resolves in its generic form and with
 * the constructor argument its callers pass, and child activity stores are kept apart per child.
 * The container is read from App.CommonBootStrapper after the first page has settled, and the
 * first check confirms it is the same instance the view model locator holds. Types known only at
 * run time are resolved by reflection over Funq's generic Resolve overloads, with invocation
 * exceptions unwrapped so a missing registration shows the container's own error.
 */
using System;
using System.Reflection;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Common.Services.Security;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Authentication;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;
using FenraVel.Common.PCL.Contracts.Services.LocaleService;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Common.PCL.Contracts.Services.MarketingNotification;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Dispatcher;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.MilkBank;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Settings.StartUp;
using Funq;
using Xunit;

namespace DalbeTro.Tests.Spine
{
    /// <summary>
    /// The stores and services the view model locator resolves, as the start joins them: MainActivity
    /// builds the Android bootstrapper, whose container CommonBootStrapper shares and fills.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class CommonBootStrapperTests : IDisposable
    {
        /// <summary>
        /// Both are set in the constructor, which runs before each test; Dispose stops the activity
        /// afterwards.
        /// </summary>
        private readonly MainActivity _activity;
        private readonly Container _container;

        /// <summary>The app started and settled on its first page, with the data objects the start builds.</summary>
        public CommonBootStrapperTests()
        {
            _activity = AndroidHost.StartApp();
            // Settling lets the start finish, so registrations made during start-up are in place
            // before the container is read.
            AndroidHost.Settle(_activity);
            _container = App.CommonBootStrapper.Container;
        }

        public void Dispose() => AndroidHost.Stop(_activity);

        /// <summary>Registered by the Android bootstrapper, MainActivity, CommonBootStrapper and the locator itself.</summary>
        private static readonly Type[] ServiceTypes =
        {
            typeof(INavigationService), typeof(IFileStore), typeof(ISerializer), typeof(IAppDependencyHelper), typeof(IDevicePermissionService),
            typeof(IActivityEventHelperFactory), typeof(IReportDataService<ReportData>), typeof(IDeviceInfoService), typeof(IAnalytics),
            typeof(IRegistrationEngine), typeof(IRegistrationService), typeof(IMarketplaceService), typeof(IPurchaseLevelManager), typeof(ITrialService),
            typeof(IEventStore), typeof(IDeviceNotificationService), typeof(INotificationService), typeof(IPopupNotificationService),
            typeof(IMarketingNotificationService), typeof(ISecurityAccessService), typeof(IUpdateManager), typeof(IPlatformUpdateManager),
            typeof(ILongRunningTaskService), typeof(ILocaleService), typeof(ILocaleDateTimeService), typeof(IInProcessIndicatorService),
            typeof(IDeepLinkingService), typeof(ICommunicationService), typeof(IAuthenticationService), typeof(IDispatcherService)
        };

        /// <summary>
        /// Each is resolved as IChildActivityStore of that type with a ChildActivityStoreSettings
        /// argument, the shape per-child callers use.
        /// </summary>
        private static readonly Type[] ChildActivityTypes =
        {
            typeof(BottleFeeding), typeof(BreastFeeding), typeof(DiaperChange), typeof(SolidFoodFeeding), typeof(Sleeping),
            typeof(TummyTime), typeof(Crying), typeof(BathTime), typeof(Massage), typeof(NailClipping), typeof(OralCare),
            typeof(Outdoor), typeof(Playtime), typeof(Reading), typeof(Allergy), typeof(DoctorVisit), typeof(Illness),
            typeof(ManualVaccine), typeof(ManualVitalStat), typeof(Milestone), typeof(Supplement)
        };

        /// <summary>
        /// Each is resolved as IReferenceDataStore of that type with no argument.
        /// </summary>
        private static readonly Type[] ReferenceDataTypes =
        {
            typeof(BathProduct), typeof(BottleContents), typeof(BreastFeedingStopReason), typeof(CryingReason), typeof(DiaperChangeAmount),
            typeof(DiaperChangeColor), typeof(DiaperChangeConsistency), typeof(DosageType), typeof(MassageProduct), typeof(Medication),
            typeof(MilestoneDescription), typeof(IllnessCondition), typeof(OutdoorCarrier), typeof(PlaytimeType), typeof(Reaction),
            typeof(ReadingBookTitle), typeof(SleepingInterruptionReason), typeof(SolidFoodAmount), typeof(SolidFoodType),
            typeof(SoothingTechnique), typeof(SupplementDescription), typeof(SupplementReaction), typeof(Vaccine)
        };

        /// <summary>
        /// Resolves as the locator does for a type known only at run time (Resolve made generic).
        /// </summary>
        private object Resolve(Type service, Type argType = null, object arg = null)
        {
            // Funq's overloads are told apart by generic arity and parameters: with no argument,
            // the one with one type parameter and no parameters; with one, the one with two type
            // parameters whose single parameter is the second type parameter, which
            // MakeGenericMethodParameter(1) stands for.
            var method = argType == null
                ? typeof(Container).GetMethod(nameof(Container.Resolve), 1, Type.EmptyTypes).MakeGenericMethod(service)
                : typeof(Container).GetMethod(nameof(Container.Resolve), 2, new[] { Type.MakeGenericMethodParameter(1) }).MakeGenericMethod(service, argType);
            try
            {
                // A null argument array calls the parameterless overload; otherwise the single
                // argument is passed.
                return method.Invoke(_container, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the container throws, so the inner exception is thrown to
                // let a failure report the container's own error type and message.
                throw e.InnerException;
            }
        }

        [Fact]
        public void EveryServiceTheLocatorAsksForResolvesInThePlatformContainer()
        {
            // The locator and the platform bootstrapper must share one container, or a service
            // registered through one would be missing from the other.
            Assert.Same(ViewModelLocator.ContainerLocator.Container, _container);

            foreach (var serviceType in ServiceTypes)
            {
                // The type's name is the failure message, so a missing registration is named.
                Assert.True(Resolve(serviceType) != null, serviceType.Name);
            }
        }

        [Fact]
        public void EveryStoreResolvesInTheShapeItsCallersAskFor()
        {
            // Fresh ids keep these stores to a family and child that no other test uses.
            var settings = new ChildActivityStoreSettings(Guid.NewGuid(), Guid.NewGuid());
            foreach (var activityType in ChildActivityTypes)
            {
                // Settings are passed as the Resolve argument, as the per-child callers pass them.
                Assert.NotNull(Resolve(typeof(IChildActivityStore<>).MakeGenericType(activityType), typeof(ChildActivityStoreSettings), settings));
            }

            foreach (var referenceDataType in ReferenceDataTypes)
            {
                Assert.NotNull(Resolve(typeof(IReferenceDataStore<>).MakeGenericType(referenceDataType)));
            }

            // Family activity stores resolve both with a family id argument and with none.
            Assert.NotNull(_container.Resolve<IFamilyActivityStore<Pumping>, Guid>(settings.FamilyId));
            Assert.NotNull(_container.Resolve<IFamilyActivityStore<MedicineCabinet>, Guid>(settings.FamilyId));
            Assert.NotNull(_container.Resolve<IFamilyActivityStore<Pumping>>());
            Assert.NotNull(_container.Resolve<IFamilyActivityStore<MedicineCabinet>>());
            // Family entity stores are resolved with the family id as their argument.
            Assert.NotNull(_container.Resolve<IFamilyEntityStore<InventoryItem>, Guid>(settings.FamilyId));
            Assert.NotNull(_container.Resolve<IFamilyEntityStore<Transfer>, Guid>(settings.FamilyId));
            Assert.NotNull(_container.Resolve<IFamilyEntityStore<Withdrawal>, Guid>(settings.FamilyId));
            // In-process stores take no argument.
            Assert.NotNull(_container.Resolve<IInProcessChildActivityStore<InProcessBreastFeeding, BreastFeeding>>());
            Assert.NotNull(_container.Resolve<IInProcessFamilyActivityStore<InProcessPumping, Pumping>>());
            Assert.NotNull(_container.Resolve<IEntityStore<MarketingCampaignState>>());
            Assert.NotNull(_container.Resolve<IEntityStore<LiveEvent>>());
            Assert.NotNull(_container.Resolve<IEntityStore<PurchaseDetail>>());
            Assert.NotNull(_container.Resolve<IEntityStore<PolicyAcceptance>>());
            // Both interfaces resolve to the same object, so milk bank settings are read and
            // written through one store.
            Assert.Same(_container.Resolve<IMilkBankSettingsStore>(), _container.Resolve<IEntityStore<MilkBankSettings>>());
            Assert.NotNull(_container.Resolve<IFamilySettingsStore>());
            Assert.NotNull(_container.Resolve<IReminderStore>());
            Assert.NotNull(_container.Resolve<IEventReminderHistoryStore>());
            Assert.NotNull(_container.Resolve<IEventSettingsStore>());
            Assert.NotNull(_container.Resolve<IApplicationSettingsStore>());
            Assert.NotNull(_container.Resolve<IGrowthPercentilesStore>());
        }

        [Fact]
        public void EachChildGetsAStoreOfItsOwn()
        {
            // Two children of one family, so only the child id tells their settings apart.
            var familyId = Guid.NewGuid();
            var first = new ChildActivityStoreSettings(Guid.NewGuid(), familyId);
            var second = new ChildActivityStoreSettings(Guid.NewGuid(), familyId);

            _container.Resolve<IChildActivityStore<Sleeping>, ChildActivityStoreSettings>(first)
                      .SaveActivity(new Sleeping { ChildId = first.ChildId, OccurredDate = DateTime.Today });

            // A new resolve with the first settings still sees the saved sleep, while the second
            // child's store holds none, so each store's data is separated by child id.
            Assert.Equal(1, _container.Resolve<IChildActivityStore<Sleeping>, ChildActivityStoreSettings>(first).GetActivityCount());
            Assert.Equal(0, _container.Resolve<IChildActivityStore<Sleeping>, ChildActivityStoreSettings>(second).GetActivityCount());
        }
    }
}
