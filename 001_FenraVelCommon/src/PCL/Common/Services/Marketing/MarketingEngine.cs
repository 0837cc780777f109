/*
 * Keeps a fixed list of marketing campaigns and one stored state per campaign, and syncs those
 * states with the server. SyncThenProcessCampaigns first pulls and merges server states and pushes
 * local changes. It then creates states for campaigns that newly qualify and pushes again.
 * GetMessageForCampaignState rebuilds a message and overlays its state's read and tap dates.
 * SaveStateForMessage writes those dates back, saves, syncs and broadcasts a change. The remaining
 * methods log analytics and open blog or training pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Services.Marketing.Campaigns;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Services;
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing
{
    public class MarketingEngine
    {
        /// <summary>
        /// Campaigns are matched to states by CampaignId, while the store itself deletes states by
        /// their own Id.
        /// </summary>
        private readonly IEntityStore<MarketingCampaignState> _campaignStateStore;
        private List<IMarketingCampaign> _campaigns;
        /// <summary>
        /// This settings key holds the server's timestamp from the last pull, which is passed back
        /// on the next pull.
        /// </summary>
        private const string MarketingCampaignStateLastSyncedOnKey = "MarketingCampaignStateLastSyncedOn";

        public MarketingEngine(IEntityStore<MarketingCampaignState> campaignStateStore)
        {
            _campaignStateStore = campaignStateStore;
            GenerateCampaigns();
        }

        /// <summary>
        /// Counts stored states whose ReadOn is unset, i.e. messages not yet opened.
        /// </summary>
        public async Task<int> GetCountOfNewMessages()
        {
            var states = await _campaignStateStore.LoadAsync(s => !s.ReadOn.HasValue).ConfigureAwait(false);
            return states.ToEnumerable().Count();
        }

        private void GenerateCampaigns()
        {
            // Lookups take the first campaign with a matching id, so an id appearing twice here
            // would always resolve to the earlier entry.
            _campaigns = new List<IMarketingCampaign>
            {
                new GettingStartedCampaign(),
                new NewUserCampaign(),
                new EventsAndRemindersCampaign(),
                new Version5Campaign(),
                new Version5_1Campaign(),
                new Version5_5Campaign(),
                new Version5_9Campaign(),
                new Version6_6Campaign(),
                new Version7_2Campaign(),
                new Version7_4Campaign(),
                new Version7_5Campaign(),
                new Version7_6Campaign(),
                new Version7_9Campaign(),
                new Version8_1Campaign(),
                new Version8_2Campaign(),
                new Version8_5Campaign(),
                new Version9_0Campaign(),
                new Version9_4Campaign(),
                new Version9_6Campaign(),
                new Version9_8Campaign(),
                new Version9_8_3Campaign(),
                new Version9_8_5Campaign(),
                new Version10_0Campaign(),
                new Version10_4Campaign(),
                new Version10_5Campaign()
            };
        }

        public async Task SyncThenProcessCampaigns()
        {
            // The flag is set as each step changes local data, so listeners are still notified
            // about completed steps when a later step throws.
            var localStateChanged = false;
            try
            {
                // Server states are merged first, so a state created on another device is present
                // before the creation step and no second state is made for that campaign here.
                if (await SyncCampaignStatesWithServer().ConfigureAwait(false))
                {
                    localStateChanged = true;
                }

                if (await GenerateStatesForValidCampaigns().ConfigureAwait(false))
                {
                    await GlobalServices.SyncEngine.SendEntitiesToCloudAsync(_campaignStateStore).ConfigureAwait(false);
                    localStateChanged = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so callers always see a completed
                // task.
                GlobalServices.Analytics.TrackError(ex, "method", "SyncThenGenerateMarketingMessages", true);
            }

            if (localStateChanged)
            {
                // A null payload signals a general change, unlike SaveStateForMessage, which
                // passes the edited message.
                Messenger.Default.Send(new Messages.MarketingMessageStateChanged(null));
            }
        }

        private async Task<bool> SyncCampaignStatesWithServer()
        {
            var syncEngine = GlobalServices.SyncEngine;
            // With no sync engine, nothing is pulled or pushed and this step reports no change.
            if (syncEngine == null)
            {
                return false;
            }

            var localUpdated = await UpdateLocalStatesFromServer(syncEngine).ConfigureAwait(false);
            // The push runs even when the pull changed nothing, so local edits saved since the
            // last sync are still sent.
            await syncEngine.SendEntitiesToCloudAsync(_campaignStateStore).ConfigureAwait(false);

            return localUpdated;
        }

        public async Task<bool> GenerateStatesForValidCampaigns()
        {
            //always return early if this is the demo version.
            if (GlobalSettings.IsDemoVersion || DesignerProperties.IsInDesignTool)
            {
                return false;
            }

            var statesCreated = false;
            var userId = GlobalSettings.AppSettings.UserAccount.UserId;

            var observableStates = await _campaignStateStore.LoadAllAsync().ConfigureAwait(false);
            // Each campaign is visited once per call, so this list does not need the states saved
            // inside the loop.
            var existingStates = observableStates.ToEnumerable().ToList();

            foreach (var campaign in _campaigns)
            {
                // A state is created at most once per campaign, and after that the campaign's
                // validity is not checked again.
                if (existingStates.Any(s => s.CampaignId == campaign.CampaignId))
                {
                    continue;
                }

                if (campaign.CheckIfValid() == false)
                {
                    continue;
                }

                // CreatedOn is in local time. When two devices create states for the same
                // campaign, the merge keeps the earliest value.
                var newState = new MarketingCampaignState {CampaignId = campaign.CampaignId, UserId = userId, CreatedOn = DateTime.Now};
                await _campaignStateStore.SaveAsync(newState);
                statesCreated = true;
            }

            return statesCreated;
        }

        private async Task<bool> UpdateLocalStatesFromServer(SyncEngine syncEngine)
        {
            var appSettings = GlobalSettings.AppSettings;
            var lastSyncedOn = appSettings.ApplicationSettingsStore.LoadSettings<DateTime?>(MarketingCampaignStateLastSyncedOnKey);
            var serverResponse = await syncEngine.GetMarketingCampaignStatesFromServer(lastSyncedOn).ConfigureAwait(false);

            //if no data, quit
            if (serverResponse.Entities == null)
            {
                return false;
            }

            //get the list of local states to compare with
            var localUpdated = false;
            var observableLocalStates = await _campaignStateStore.LoadAllAsync().ConfigureAwait(false);
            var localStates = observableLocalStates.ToEnumerable().ToList();

            //first, update local states to match server
            foreach (var serverState in serverResponse.Entities)
            {
                // By default a pulled state is saved without a sync record, so it is not pushed
                // back unchanged.
                var doNotStoreSyncRecord = true;
                //check for an edge case where another state was submitted on a different device for the same campaign, but has a different id
                //in this scenario, we want to keep the state with the earliest createdon value, as this is good for analytics purposes
                var localWithDifferentId = localStates.FirstOrDefault(s => s.CampaignId == serverState.CampaignId && s.Id != serverState.Id);
                if (localWithDifferentId != null)
                {
                    // If the merge took any value from the local duplicate, the server copy now
                    // differs and is saved with a sync record for the next push. For example, a
                    // server CreatedOn later than the local one is replaced, the merge returns
                    // true, and the flag becomes false.
                    doNotStoreSyncRecord = !UpdateServerMessageFromLocal(serverState, localWithDifferentId);

                    // The local duplicate and its pending sync records are removed, leaving only
                    // the server's id for this campaign.
                    await _campaignStateStore.DeleteAsync(localWithDifferentId.Id).ConfigureAwait(false);
                    await _campaignStateStore.DeleteSyncRecordsByIdAsync(localWithDifferentId.Id).ConfigureAwait(false);
                }

                // Every server entity counts as a local update, even one identical to what was
                // already stored.
                await _campaignStateStore.SaveAsync(serverState, doNotStoreSyncRecord).ConfigureAwait(false);
                localUpdated = true;
            }

            if (localUpdated)
            {
                // The timestamp only advances after at least one entity has been saved. An empty
                // list leaves it unchanged and returns false.
                appSettings.ApplicationSettingsStore.SaveSettings(MarketingCampaignStateLastSyncedOnKey, serverResponse.LastSyncedOn);
            }

            return localUpdated;
        }

        public MarketingMessage GetMessageForCampaignState(MarketingCampaignState state)
        {
            // Returns null when the state's campaign id is not in the list, so callers must handle
            // unknown campaigns.
            var campaign = _campaigns.FirstOrDefault(c => c.CampaignId == state.CampaignId);
            if (campaign == null)
            {
                return null;
            }

            var message = campaign.GenerateMessage();
            // A fresh message is built on each call, so its read and tap values come only from the
            // state.
            ApplyCampaignStateToMessage(state, message);
            return message;
        }

        public Task SaveStateForMessage(MarketingMessage message)
        {
            // This runs on a thread-pool thread, so the change message is sent from that thread
            // rather than the caller's.
            return Task.Run(async () =>
            {
                // The message must come from GetMessageForCampaignState, because its CampaignState
                // is the object that is updated and saved here.
                UpdateCampaignStateFromMessage(message);
                await _campaignStateStore.SaveAsync(message.CampaignState).ConfigureAwait(false);

                await SyncCampaignStatesWithServer().ConfigureAwait(false);

                //send a message that the campaign state was updated
                Messenger.Default.Send(new Messages.MarketingMessageStateChanged(message));
            });
        }

        #region Marketing Message/Campaign State Conversions

        private static bool UpdateServerMessageFromLocal(MarketingCampaignState serverState, MarketingCampaignState localState)
        {
            var serverStateUpdated = false;

            // A default server CreatedOn counts as unset and is always replaced by the local
            // value.
            if (serverState.CreatedOn == default(DateTime) || serverState.CreatedOn > localState.CreatedOn)
            {
                //set the createdon to the earliest value
                serverState.CreatedOn = localState.CreatedOn;
                serverStateUpdated = true;
            }

            var serverReadOn = serverState.ReadOn;
            var localReadOn = localState.ReadOn;
            // ReadOn moves to the later value only when both sides have one. For example, if the
            // server was read on day 3 and the local copy on day 5, the server takes day 5.
            if (serverReadOn.HasValue && localReadOn.HasValue && serverReadOn.Value < localReadOn.Value)
            {
                serverState.ReadOn = localReadOn;
                serverStateUpdated = true;
            }

            // Indexes 1 to 4 match the four button fields. For each, a local tap date that
            // compares later than the server's replaces it.
            for (var i = 1; i < 5; i++)
            {
                //set the button tapped dates
                var serverTappedOn = GetButtonTappedOnDateForSection(i, serverState);
                var localTappedOn = GetButtonTappedOnDateForSection(i, localState);
                if (localTappedOn.HasValue && localTappedOn.Value > serverTappedOn)
                {
                    SetButtonTappedOnDateForSection(i, serverState, localTappedOn);
                    serverStateUpdated = true;
                }
            }

            return serverStateUpdated;
        }

        private static void SetButtonTappedOnDateForSection(int sectionId, MarketingCampaignState state, DateTime? dateTime)
        {
            // Section numbers outside 1 to 4 are ignored, so a section numbered 5 never records a
            // tap.
            switch (sectionId)
            {
                case 1:
                    state.Button1TappedOn = dateTime;
                    break;
                case 2:
                    state.Button2TappedOn = dateTime;
                    break;
                case 3:
                    state.Button3TappedOn = dateTime;
                    break;
                case 4:
                    state.Button4TappedOn = dateTime;
                    break;
            }
        }

        private static DateTime? GetButtonTappedOnDateForSection(int sectionId, MarketingCampaignState state)
        {
            switch (sectionId)
            {
                case 1:
                    return state.Button1TappedOn;
                case 2:
                    return state.Button2TappedOn;
                case 3:
                    return state.Button3TappedOn;
                case 4:
                    return state.Button4TappedOn;
            }

            // Numbers outside 1 to 4 read as not tapped.
            return null;
        }

        private static void ApplyCampaignStateToMessage(MarketingCampaignState state, MarketingMessage message)
        {
            message.CampaignState = state;
            message.ReadOn = state.ReadOn;

            foreach (var section in message.Sections)
            {
                section.ButtonTappedOn = GetButtonTappedOnDateForSection(section.SectionNumber, state);
            }
        }

        private static void UpdateCampaignStateFromMessage(MarketingMessage message)
        {
            var state = message.CampaignState;
            // ReadOn and tap dates are copied as they are, nulls included, so the message's values
            // overwrite whatever the state held.
            state.ReadOn = message.ReadOn;

            foreach (var section in message.Sections)
            {
                SetButtonTappedOnDateForSection(section.SectionNumber, state, section.ButtonTappedOn);
            }
        }

        #endregion

        #region Launch Webpages

        public async Task OpenBlog(string referrer, string relativeUrlForPost = null)
        {
            // A null or whitespace-only path counts as missing and opens the blog home page.
            var canOpenPost = !string.IsNullOrWhiteSpace(relativeUrlForPost);

            GlobalServices.Analytics.TrackEvent("Blog", "OpenBlog",
                new Dictionary<string, string>
                {
                    {"Referrer", referrer},
                    {"LocationToOpen", canOpenPost ? relativeUrlForPost : "Home"}
                });

            //build the url
            var url = canOpenPost ? "https://parenting.example/" + relativeUrlForPost.TrimStart('/') : "https://parenting.example/blog";
            // Trailing slashes are trimmed before the query is appended. The medium is the first
            // two letters of the lowercased referrer, so "Dashboard" gives "da". The referrer must
            // therefore be non-null and at least two characters long, or Substring throws.
            url = url.TrimEnd('/') + "/?utm_source=app&utm_medium=" + referrer.ToLowerInvariant().Substring(0, 2);

            //save that its opened
            var appSettings = GlobalSettings.AppSettings;
            appSettings.MarketingAnalytics.LastOpenedBlogAt = DateTime.Now;
            await appSettings.SaveMarketingAnalytics();

            //open the url
            GlobalServices.DeviceInfoService.NavigateToUrl(url);
        }

        public Task OpenBlogPost(BlogPost postToOpen, Guid childId, string referrer, bool isOnboarding = false)
        {
            //if blog post opened in onboarding, track it
            var analyticsSettings = GlobalSettings.AppSettings.MarketingAnalytics;
            BlogPostHistory onboardingPost;
            // Only onboarding opens for a child with an existing history entry are stamped, in
            // UTC. OpenBlog then calls SaveMarketingAnalytics on these settings.
            if (isOnboarding && analyticsSettings.OnboardingBlogPostHistoryItems.TryGetValue(childId, out onboardingPost))
            {
                onboardingPost.OpenedOnUtc = DateTime.UtcNow;
            }

            return OpenBlog(referrer, postToOpen.PostRelativeUrl);
        }

        public void OpenTraining(string referrer, string locationToOpen, string messageType)
        {
            var appSettings = GlobalSettings.AppSettings;

            // DaysOfUsage counts whole elapsed days since account creation, truncated, so 2.9 days
            // gives 2.
            var detailsToTrack = new Dictionary<string, string>
            {
                {"Referrer", referrer},
                {"LocationToOpen", locationToOpen},
                {"ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString()},
                {"DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture)},
                {"MessageType", messageType}
            };
            // SelectedChild is used without a null check, so a child must be selected before this
            // runs.
            var child = appSettings.SelectedChild;
            if (child.BirthDate.HasValue)
            {
                // The age is rounded to one decimal and formatted with the invariant culture, so
                // 10.26 days becomes "10.3" on any device locale.
                detailsToTrack.Add("BabyAgeInDays", Math.Round((DateTime.Now - child.BirthDate.Value).TotalDays, 1).ToString(CultureInfo.InvariantCulture));
            }
            if (child.DueDate.HasValue)
            {
                // The value is positive before the due date and negative once it has passed.
                detailsToTrack.Add("DueDateInDays", Math.Round((child.DueDate.Value - DateTime.Now).TotalDays, 1).ToString(CultureInfo.InvariantCulture));
            }

            GlobalServices.Analytics.TrackEvent("Training", "OpenTraining", detailsToTrack);
            GlobalServices.DeviceInfoService.NavigateToUrl("https://courses.example/p/breastfeeding");
        }

        #endregion
    }
}
