/*
 * Keeps usage counters, timestamps and pending items, all serialized as data members. Most
 * collection properties create an empty collection on first read. This matters because a data
 * contract serializer runs no constructors or field initializers, so a field absent from stored
 * data stays null after loading. ValidMenuItemsRecorded has no such getter; ActivityTypeRecorded
 * creates it on demand instead. The methods at the end change counters and collections in place,
 * and mutating a collection bypasses its property setter, so only the counter update in
 * ActivityTypeRecorded raises a notification.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing
{
    /// <summary>
    /// What the app counts of the user's use to time its offers, tiles and reminders.
    /// </summary>
    [DataContract(Name = "MarketingAnalytics", Namespace = "http://FenraVel.example/FenraVel")]
    public class MarketingAnalytics : CustomModelBase
    {
        private DateTime? _activatedOn;
        private int _activitiesRecordedCount;
        /// <summary>
        /// Unlike the other collections, this one is not created lazily, so its getter can return
        /// null. Update it through ActivityTypeRecorded, or check for null before reading it.
        /// </summary>
        private Dictionary<ValidMenuItems, int> _validMenuItemsRecorded;
        private List<int> _daysOfUsage;
        private Dictionary<string, DateTime> _marketingTagsToSend;
        private List<string> _scheduledNotifications;
        private Dictionary<Guid, BlogPostHistory> _onboardingBlogPostHistoryItems;
        private bool _breastFeedingTrainingOfferViewed;
        private bool _hideBreastFeedingTrainingTab;
        /// <summary>
        /// These nullable timestamps stay null until first set, and nothing in this class writes
        /// them.
        /// </summary>
        private DateTime? _lastOpenedBlogAt;
        private DateTime? _lastDisplayedFeedbackFromTile;
        /// <summary>
        /// Each of these int fields sits next to a matching timestamp. They are plain stored
        /// numbers, and nothing in this class fills them.
        /// </summary>
        private int _lastDisplayedFeedbackFromTileActivityCount;
        private DateTime? _lastDisplayedUpgradeToProFromTile;
        private int _lastDisplayUpgradeToProFromTileActivityCount;
        private DateTime? _lastDisplayedTrialExpiredFromTile;
        private int _lastDisplayedTrialExpiredFromTileActivityCount;
        private DateTime? _lastClosedTrialExpiredTile;

        [DataMember]
        public DateTime? ActivatedOn
        {
            get { return _activatedOn; }
            set
            {
                if (_activatedOn == value) return;
                _activatedOn = value;
                RaisePropertyChanged(nameof(ActivatedOn));
            }
        }

        /// <summary>
        /// The total across all kinds. In this class, only ActivityTypeRecorded increments it.
        /// </summary>
        [DataMember]
        public int ActivitiesRecordedCount
        {
            get { return _activitiesRecordedCount; }
            set
            {
                if (_activitiesRecordedCount == value) return;
                _activitiesRecordedCount = value;
                RaisePropertyChanged(nameof(ActivitiesRecordedCount));
            }
        }

        /// <summary>
        /// How many activities of each kind were recorded.
        /// </summary>
        [DataMember]
        public Dictionary<ValidMenuItems, int> ValidMenuItemsRecorded
        {
            get { return _validMenuItemsRecorded; }
            set
            {
                if (_validMenuItemsRecorded == value) return;
                _validMenuItemsRecorded = value;
                RaisePropertyChanged(nameof(ValidMenuItemsRecorded));
            }
        }

        /// <summary>
        /// The days since activation on which an activity was recorded.
        /// </summary>
        [DataMember]
        public List<int> DaysOfUsage
        {
            // The ?? assignment creates the list on first read without calling the setter, so
            // creating it raises no notification. Later reads return the same list.
            get { return _daysOfUsage ?? (_daysOfUsage = new List<int>()); }
            set
            {
                if (_daysOfUsage == value) return;
                _daysOfUsage = value;
                RaisePropertyChanged(nameof(DaysOfUsage));
            }
        }

        /// <summary>
        /// Tags waiting to reach the cloud, with when each was added (UTC).
        /// </summary>
        [DataMember]
        public Dictionary<string, DateTime> MarketingTagsToSend
        {
            // Keyed by tag, so each tag appears at most once. AddMarketingTagToSend shows how a
            // repeated tag is handled.
            get { return _marketingTagsToSend ?? (_marketingTagsToSend = new Dictionary<string, DateTime>()); }
            set
            {
                if (_marketingTagsToSend == value) return;
                _marketingTagsToSend = value;
                RaisePropertyChanged(nameof(MarketingTagsToSend));
            }
        }

        /// <summary>
        /// The keys of the marketing notifications now scheduled.
        /// </summary>
        [DataMember]
        public List<string> ScheduledNotifications
        {
            // Created lazily like DaysOfUsage. NotificationScheduled and NotificationCancelled
            // rely on this getter never returning null.
            get { return _scheduledNotifications ?? (_scheduledNotifications = new List<string>()); }
            set
            {
                if (_scheduledNotifications == value) return;
                _scheduledNotifications = value;
                RaisePropertyChanged(nameof(ScheduledNotifications));
            }
        }

        /// <summary>
        /// Per child.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, BlogPostHistory> OnboardingBlogPostHistoryItems
        {
            // Created empty on first read. As a Dictionary it holds one BlogPostHistory per Guid
            // key.
            get { return _onboardingBlogPostHistoryItems ?? (_onboardingBlogPostHistoryItems = new Dictionary<Guid, BlogPostHistory>()); }
            set
            {
                if (_onboardingBlogPostHistoryItems == value) return;
                _onboardingBlogPostHistoryItems = value;
                RaisePropertyChanged(nameof(OnboardingBlogPostHistoryItems));
            }
        }

        [DataMember]
        public bool BreastFeedingTrainingOfferViewed
        {
            get { return _breastFeedingTrainingOfferViewed; }
            set
            {
                if (_breastFeedingTrainingOfferViewed == value) return;
                _breastFeedingTrainingOfferViewed = value;
                RaisePropertyChanged(nameof(BreastFeedingTrainingOfferViewed));
            }
        }

        [DataMember]
        public bool HideBreastFeedingTrainingTab
        {
            get { return _hideBreastFeedingTrainingTab; }
            set
            {
                if (_hideBreastFeedingTrainingTab == value) return;
                _hideBreastFeedingTrainingTab = value;
                RaisePropertyChanged(nameof(HideBreastFeedingTrainingTab));
            }
        }

        [DataMember]
        public DateTime? LastOpenedBlogAt
        {
            get { return _lastOpenedBlogAt; }
            set
            {
                if (_lastOpenedBlogAt == value) return;
                _lastOpenedBlogAt = value;
                RaisePropertyChanged(nameof(LastOpenedBlogAt));
            }
        }

        [DataMember]
        public DateTime? LastDisplayedFeedbackFromTile
        {
            get { return _lastDisplayedFeedbackFromTile; }
            set
            {
                if (_lastDisplayedFeedbackFromTile == value) return;
                _lastDisplayedFeedbackFromTile = value;
                RaisePropertyChanged(nameof(LastDisplayedFeedbackFromTile));
            }
        }

        [DataMember]
        public int LastDisplayedFeedbackFromTileActivityCount
        {
            get { return _lastDisplayedFeedbackFromTileActivityCount; }
            set
            {
                if (_lastDisplayedFeedbackFromTileActivityCount == value) return;
                _lastDisplayedFeedbackFromTileActivityCount = value;
                RaisePropertyChanged(nameof(LastDisplayedFeedbackFromTileActivityCount));
            }
        }

        [DataMember]
        public DateTime? LastDisplayedUpgradeToProFromTile
        {
            get { return _lastDisplayedUpgradeToProFromTile; }
            set
            {
                if (_lastDisplayedUpgradeToProFromTile == value) return;
                _lastDisplayedUpgradeToProFromTile = value;
                RaisePropertyChanged(nameof(LastDisplayedUpgradeToProFromTile));
            }
        }

        [DataMember]
        public int LastDisplayUpgradeToProFromTileActivityCount
        {
            get { return _lastDisplayUpgradeToProFromTileActivityCount; }
            set
            {
                if (_lastDisplayUpgradeToProFromTileActivityCount == value) return;
                _lastDisplayUpgradeToProFromTileActivityCount = value;
                RaisePropertyChanged(nameof(LastDisplayUpgradeToProFromTileActivityCount));
            }
        }

        [DataMember]
        public DateTime? LastDisplayedTrialExpiredFromTile
        {
            get { return _lastDisplayedTrialExpiredFromTile; }
            set
            {
                if (_lastDisplayedTrialExpiredFromTile == value) return;
                _lastDisplayedTrialExpiredFromTile = value;
                RaisePropertyChanged(nameof(LastDisplayedTrialExpiredFromTile));
            }
        }

        [DataMember]
        public int LastDisplayedTrialExpiredFromTileActivityCount
        {
            get { return _lastDisplayedTrialExpiredFromTileActivityCount; }
            set
            {
                if (_lastDisplayedTrialExpiredFromTileActivityCount == value) return;
                _lastDisplayedTrialExpiredFromTileActivityCount = value;
                RaisePropertyChanged(nameof(LastDisplayedTrialExpiredFromTileActivityCount));
            }
        }

        [DataMember]
        public DateTime? LastClosedTrialExpiredTile
        {
            get { return _lastClosedTrialExpiredTile; }
            set
            {
                if (_lastClosedTrialExpiredTile == value) return;
                _lastClosedTrialExpiredTile = value;
                RaisePropertyChanged(nameof(LastClosedTrialExpiredTile));
            }
        }

        /// <summary>
        /// Counts one more recorded activity, in all and for its kind.
        /// </summary>
        public void ActivityTypeRecorded(ValidMenuItems menuItem)
        {
            // The getter may return null, so the dictionary is created here before use. Assigning
            // it goes through the setter and raises one notification.
            if (ValidMenuItemsRecorded == null)
                ValidMenuItemsRecorded = new Dictionary<ValidMenuItems, int>();

            // TryGetValue leaves count at 0 for a missing key, so the first activity of a kind is
            // stored as 1, and an existing 2 becomes 3.
            ValidMenuItemsRecorded.TryGetValue(menuItem, out var count);
            // Writing through the indexer changes the dictionary in place, so no notification is
            // raised for ValidMenuItemsRecorded itself.
            ValidMenuItemsRecorded[menuItem] = count + 1;
            // The ++ reads and writes through the property, so ActivitiesRecordedCount raises its
            // notification on every call. The total grows alongside the per-kind counts: after
            // three calls for two kinds it is 3, while the dictionary holds 2 and 1.
            ActivitiesRecordedCount++;
        }

        public void AddMarketingTagToSend(string tag)
        {
            // The indexer adds or overwrites, so a tag added twice keeps only the later UTC time
            // and raises no error. A null tag throws ArgumentNullException from the dictionary.
            MarketingTagsToSend[tag] = DateTime.UtcNow;
        }

        public void NotificationScheduled(string notificationKey)
        {
            // The Contains check keeps each key at most once, so scheduling the same notification
            // twice leaves one entry.
            if (!ScheduledNotifications.Contains(notificationKey))
                ScheduledNotifications.Add(notificationKey);
        }

        public void NotificationCancelled(string notificationKey)
        {
            // Remove drops the first match and returns false, without error, when the key is
            // absent. Since scheduling never adds duplicates, one call clears the key.
            ScheduledNotifications.Remove(notificationKey);
        }
    }
}
