/*
 * Builds the dependency container for the sync service. It creates a new Funq container and fills
 * it with two registrations for every synced server type: a converter that maps the server type to
 * its local model, and a sync-settings object for that server type. Both are keyed by a closed
 * generic interface type, so a lookup must name exactly the same type arguments used here. Three
 * converters are built with the shared _serializer field, so that field must already be set when
 * InitDIContainer runs.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity;
using FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Health;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Marketing;
using DalbeTro.XDataService.POCOToDTOAdapters.InProcessActivity;
using DalbeTro.XDataService.POCOToDTOAdapters.Settings;
using DalbeTro.XDataService.POCOToDTOAdapters.Event;
using DalbeTro.XDataService.POCOToDTOAdapters.MilkBank;
using FenraVel.DataServiceClient.SyncService.Settings.DailyActivity;
using FenraVel.DataServiceClient.SyncService.Settings.Health;
using FenraVel.DataServiceClient.SyncService.Settings.BabyCare;
using FenraVel.DataServiceClient.SyncService.Settings.InProcessActivity;
using FenraVel.DataServiceClient.SyncService.Settings.Marketing;
using FenraVel.DataServiceClient.SyncService.Settings.Event;
using FenraVel.DataServiceClient.SyncService.Settings.PolicyAcceptance;
using FenraVel.DataServiceClient.SyncService.Settings.FamilySetting;
using FenraVel.DataServiceClient.SyncService.Settings.MilkBank;
using DataServiceClient = FenraVel.DataServiceClient;

namespace DalbeTro.XDataService
{ 
	public partial class SyncService : ISyncService
	{
		/// <summary>
		/// Calling this a second time assigns a brand-new container to _serviceDIcontainer and
		/// registers everything again. Code that still holds the old container keeps the old
		/// instances. The converter half and the settings half below register the same 34 server
		/// types, so a type added to one half needs a matching line in the other.
		/// </summary>
		private void InitDIContainer()
		{
			// The container is created before any Register call, because every line that follows
			// writes into this instance.
			_serviceDIcontainer = new Funq.Container();

			// Each converter key is IPOCOToDTOConverter<server type, local model>, with the
			// FenraVel.DataServiceClient.SyncService type first. Funq stores the instance passed
			// to Register, so every lookup of this key returns this one BottleFeedingAdapter
			// object rather than a new one. Any state an adapter holds is therefore shared by all
			// callers.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.BottleFeeding, FenraVel.Models.DailyActivity.BottleFeeding>>(new BottleFeedingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.BreastFeeding, FenraVel.Models.DailyActivity.BreastFeeding>>(new BreastFeedingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Crying, FenraVel.Models.DailyActivity.Crying>>(new CryingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.DiaperChange, FenraVel.Models.DailyActivity.DiaperChange>>(new DiaperChangeAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Pumping, FenraVel.Models.DailyActivity.Pumping>>(new PumpingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Sleeping, FenraVel.Models.DailyActivity.Sleeping>>(new SleepingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.SolidFoodFeeding, FenraVel.Models.DailyActivity.SolidFoodFeeding>>(new SolidFoodFeedingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.TummyTime, FenraVel.Models.DailyActivity.TummyTime>>(new TummyTimeAdapter());

			// Health converters pair each server type with a model of the same name in
			// FenraVel.Models.Health. Because the key is the whole generic type, asking for
			// IPOCOToDTOConverter<Allergy, SomeOtherModel> does not find this entry.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Allergy, FenraVel.Models.Health.Allergy>>(new AllergyAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.DoctorVisit, FenraVel.Models.Health.DoctorVisit>>(new DoctorVisitAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Illness, FenraVel.Models.Health.Illness>>(new IllnessAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.ManualVitalStat, FenraVel.Models.Health.ManualVitalStat>>(new ManualVitalStatAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.ManualVaccine, FenraVel.Models.Health.ManualVaccine>>(new ManualVaccineAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MedicineCabinet, FenraVel.Models.Health.MedicineCabinet>>(new MedicineCabinetAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Milestone, FenraVel.Models.Health.Milestone>>(new MilestoneAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Supplement, FenraVel.Models.Health.Supplement>>(new SupplementAdapter());

			// Care activity converters follow the same pattern, with each server type in
			// FenraVel.DataServiceClient.SyncService mapped to its model in
			// FenraVel.Models.BabyCare.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.BathTime, FenraVel.Models.BabyCare.BathTime>>(new BathTimeAdapter());
			// Like every converter in this block, MassageAdapter takes no constructor arguments,
			// so its registration does not depend on any field of SyncService being set first.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Massage, FenraVel.Models.BabyCare.Massage>>(new MassageAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.NailClipping, FenraVel.Models.BabyCare.NailClipping>>(new NailClippingAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Playtime, FenraVel.Models.BabyCare.Playtime>>(new PlaytimeAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.OralCare, FenraVel.Models.BabyCare.OralCare>>(new OralCareAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Outdoor, FenraVel.Models.BabyCare.Outdoor>>(new OutdoorAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Reading, FenraVel.Models.BabyCare.Reading>>(new ReadingAdapter());

			// The two in-process adapters receive _serializer at construction and keep that
			// reference. If _serializer is null or not yet assigned when this runs, that value is
			// what they are built with, and reassigning _serializer afterwards does not reach
			// these instances.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.InProcessBreastFeeding, FenraVel.Models.InProcessActivity.InProcessBreastFeeding>>(new InProcessBreastFeedingAdapter(_serializer));
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.InProcessSleeping, FenraVel.Models.InProcessActivity.InProcessSleeping>>(new InProcessSleepingAdapter(_serializer));

			// Marketing and policy types map to models under FenraVel.Models.Setting rather than a
			// namespace named after their adapter. When adding a type here, check the model
			// namespace, not only the adapter folder.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MarketingCampaignState, FenraVel.Models.Setting.Marketing.MarketingCampaignState>>(new MarketingCampaignStateAdapter());
			// LiveEvent maps to a model under the same FenraVel.Models.Setting.Marketing namespace
			// as MarketingCampaignState, even though it is registered with its own adapter.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.LiveEvent, FenraVel.Models.Setting.Marketing.LiveEvent>>(new LiveEventAdapter());
			// PolicyAcceptance maps to FenraVel.Models.Setting.PolicyAcceptance, one namespace
			// level above the marketing models, and not under Setting.Marketing.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.PolicyAcceptance, FenraVel.Models.Setting.PolicyAcceptance>>(new PolicyAcceptanceAdapter());
			// Event is the third converter built with _serializer, which puts it under the same
			// ordering rule as the in-process adapters. Its model lives in FenraVel.Models.Event,
			// not under Setting.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.Event, FenraVel.Models.Event.Event>>(new EventAdapter(_serializer));
			// The server type FamilySetting is singular but the local model FamilySettings is
			// plural. Both generic arguments must be written exactly as they are here for a lookup
			// to match.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.FamilySetting, FenraVel.Models.Setting.FamilySettings>>(new FamilySettingAdapter());
			// The server type MBSetting pairs with the local MilkBankSettings, and the MB* server
			// types below pair with the types in FenraVel.Models.MilkBank. These names differ on
			// each side, so copying a neighbouring line without changing both arguments registers
			// an entry under the wrong key.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MBSetting, FenraVel.Models.Setting.MilkBank.MilkBankSettings>>(new MBSettingAdapter());
			// The MB prefix appears only on the server side of each pair, for example
			// MBInventoryItem on the server and InventoryItem locally.
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MBInventoryItem, FenraVel.Models.MilkBank.InventoryItem>>(new MBInventoryItemAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MBTransfer, FenraVel.Models.MilkBank.Transfer>>(new MBTransferAdapter());
			_serviceDIcontainer.Register<IPOCOToDTOConverter<DataServiceClient.SyncService.MBWithdrawal, FenraVel.Models.MilkBank.Withdrawal>>(new MBWithdrawalAdapter());

			// Settings keys take only the server type as their argument,
			// ISyncEntitySettings<server type>. A server type therefore has one settings object no
			// matter which local model its converter produces. These instances are also stored as
			// given, so a lookup returns the same object each time.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.BottleFeeding>>(new BottleFeedingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.BreastFeeding>>(new BreastFeedingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Crying>>(new CryingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.DiaperChange>>(new DiaperChangeSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Pumping>>(new PumpingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Sleeping>>(new SleepingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.SolidFoodFeeding>>(new SolidFoodFeedingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.TummyTime>>(new TummyTimeSyncSettings());

			// The health settings repeat the eight health server types in the same order as the
			// converter block. Keeping the two blocks in step makes it easier to confirm that no
			// type has one registration without the other.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Allergy>>(new AllergySyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.DoctorVisit>>(new DoctorVisitSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Illness>>(new IllnessSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.ManualVitalStat>>(new ManualVitalStatSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.ManualVaccine>>(new ManualVaccineSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MedicineCabinet>>(new MedicineCabinetSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Milestone>>(new MilestoneSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Supplement>>(new SupplementSyncSettings());

			// The care settings cover the same seven server types as the BabyCare converters
			// above, starting with BathTime.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.BathTime>>(new BathTimeSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Massage>>(new MassageSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.NailClipping>>(new NailClippingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Playtime>>(new PlaytimeSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.OralCare>>(new OralCareSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Outdoor>>(new OutdoorSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Reading>>(new ReadingSyncSettings());

			// Unlike their converters, the in-process settings are built without _serializer, so
			// these lines do not depend on that field being set.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.InProcessBreastFeeding>>(new InProcessBreastFeedingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.InProcessSleeping>>(new InProcessSleepingSyncSettings());

			// From here on, the settings keep the remaining server types as one unbroken run,
			// while the converter half splits them by namespace. This run lists Event before
			// PolicyAcceptance, which is the reverse of the converter order. Order does not matter
			// here because each line uses a different key.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MarketingCampaignState>>(new MarketingCampaignStateSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.LiveEvent>>(new LiveEventSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.Event>>(new EventSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.PolicyAcceptance>>(new PolicyAcceptanceSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.FamilySetting>>(new FamilySettingSyncSettings());
			// MBSetting settings are keyed by the server type MBSetting alone. The local
			// MilkBankSettings name does not appear in this key.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MBSetting>>(new MBSettingSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MBInventoryItem>>(new MBInventoryItemSyncSettings());
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MBTransfer>>(new MBTransferSyncSettings());
			// This is the last registration. After it, every server type that has a converter also
			// has a settings entry. With Funq, resolving a key that was never registered fails, so
			// a type missing from either half shows up only when it is first looked up, not when
			// the container is built.
			_serviceDIcontainer.Register<FenraVel.DataServiceClient.SyncService.Settings.Base.ISyncEntitySettings<DataServiceClient.SyncService.MBWithdrawal>>(new MBWithdrawalSyncSettings());
		}
	}
}
