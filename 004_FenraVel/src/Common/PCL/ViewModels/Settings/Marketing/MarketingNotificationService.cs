/*
 * Schedules and cancels local marketing notifications, first from a child's birth or due date when
 * registration completes and then from each activity the user saves. RegistrationComplete takes
 * the first active child and picks one of three schedules: past birth date, due date only, or no
 * dates. ProcessNewActivitySaved updates the marketing analytics, cancels every pending
 * registration prompt, and queues a reactivation prompt. On the very first recorded activity it
 * also queues prompts for the activity types not yet recorded. Every prompt goes through
 * ScheduleNotificationAsync, which checks device permissions and then records the key in the
 * shared MarketingAnalytics. RemoveNotification cancels only keys listed there, so the device
 * schedule and that list must stay in step, and UpdatePromptAtToAReasonableTime moves every
 * relative prompt time into a 10:00 to 20:00 window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.MarketingNotification;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketing;

namespace FenraVel.Common.PCL.ViewModels.Settings.Marketing
{
	/// <summary>
	/// Handles generating marketing notification to our users
	/// This will be used when registering new user when app is first installed,
	/// and when new activities are recorded.
	/// 
	/// Rules :: Supports notifications up to 6 days after user activation
	/// First login, takes in consideration birthdate or duedate if any, if birthdate is more than 40 days before now, changes messages.
	/// No notifications are scheduled when baby is a preemie.
	/// </summary>
	public class MarketingNotificationService : IMarketingNotificationService
	{
		/// <summary>
		/// Whole days since analytics.ActivatedOn after which ProcessNewActivitySaved stops
		/// scheduling; the check is strictly greater, so day 6 is still processed and day 7 returns
		/// early.
		/// </summary>
		public const int StopProcessingNotificationsAfterDaysThreshold = 6;

		/// <summary>
		/// Added to the analytics only by AddMarketingTagIfNeeded, for the first breastfeeding
		/// recorded within 14 days of user creation.
		/// </summary>
		private const string MarketingTagRecordedBreastfeeding = "RecordedBreastfeeding";
		/// <summary>
		/// Each key names one scheduled device notification and is the same string used to schedule
		/// it, cancel it and record it in the analytics, so renaming a key leaves prompts already
		/// scheduled under the old value uncancellable; these four belong to the past-birth-date
		/// schedule.
		/// </summary>
		public const string ActivationFirstKey = "Activation-First";
		public const string ActivationSecondKey = "Activation-Second";
		public const string ActivationThirdKey = "Activation-Third";
		public const string ActivationFourthKey = "Activation-Fourth";

		/// <summary>
		/// Keys of the due-date schedule; each fires at noon on a day set relative to the due date.
		/// </summary>
		public const string Activation2WeeksBeforeDueDateKey = "Activation-2WeeksBeforeDueDate";
		public const string Activation1WeekBeforeDueDateKey = "Activation-1WeekBeforeDueDate";
		public const string ActivationOnDueDateKey = "Activation-OnDueDate";
		public const string Activation1WeekAfterDueDateKey = "Activation-1WeekAfterDueDate";

		/// <summary>
		/// Keys of the two prompts used when neither a birth date nor a due date is known.
		/// </summary>
		public const string ActivationNoDatesFirstKey = "Activation-NoDates-First";
		public const string ActivationNoDatesSecondKey = "Activation-NoDates-Second";

		/// <summary>
		/// Prefix only: the real key appends the menu item's enum name, giving each reactivation
		/// activity type its own key so they replace one another independently.
		/// </summary>
		public const string RetentionFollowUpKey = "Retention-FollowUp";

		/// <summary>
		/// RecordFirstFeedingKey is shared by all feeding menu items, while RecordFirstActivityKey
		/// is a prefix that GetNotificationKeyForActivity joins with the menu item name.
		/// </summary>
		public const string RecordFirstFeedingKey = "RecordFirstFeeding";
		public const string RecordFirstActivityKey = "RecordFirstActivity";

		private readonly ISerializer _serializer;
		/// <summary>
		/// Supplies the clock, demo flag, user, family, children and the MarketingAnalytics object
		/// that the scheduling bookkeeping reads and saves.
		/// </summary>
		private readonly IAppDependencyHelper _appDependencyHelper;
		private readonly IDeviceNotificationService _deviceNotificationService;
		private readonly IDevicePermissionService _devicePermissionService;
		private readonly IAnalytics _analytics;

		/// <summary>
		/// Compared by exact runtime type in ScheduleReactivationNotification, so subclasses do not
		/// match; each listed type is cast to IChildActivity there, so any type added here must
		/// implement it.
		/// </summary>
		private readonly List<Type> _activityTypesUsedInReactivation = new List<Type>
        {
            typeof(BottleFeeding),
            typeof(BreastFeeding),
            typeof(DiaperChange),
            typeof(Sleeping),
        };

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serializer"></param>
		/// <param name="appDependencyHelper"></param>
		/// <param name="deviceNotificationService"></param>
		/// <param name="devicePermissionService"></param>
		/// <param name="analytics"></param>
		public MarketingNotificationService(
			ISerializer serializer,
			IAppDependencyHelper appDependencyHelper,
			IDeviceNotificationService deviceNotificationService,
			IDevicePermissionService devicePermissionService,
			IAnalytics analytics)
		{
			_serializer = serializer;
			_appDependencyHelper = appDependencyHelper;
			_deviceNotificationService = deviceNotificationService;
			_devicePermissionService = devicePermissionService;
			_analytics = analytics;
		}

		/// <summary>
		/// Called after registration is complete
		/// </summary>
		/// <returns></returns>
		public async Task RegistrationComplete()
		{
			// Nothing happens for demos
			if (_appDependencyHelper.IsDemoVersion())
			{
				return;
			}

			// Permission is checked before any child lookup; without it the method returns and
			// nothing is scheduled.
			if (!_devicePermissionService.AllowMarketingNotificationMessages())
			{
				return;
			}

			var family = _appDependencyHelper.GetOwnerOfFamily();
			// Picks the first non-null, non-inactive child; a missing family or children list also
			// yields null and ends processing below.
			var child = family?.Children?.FirstOrDefault(c => c != null && !c.IsInactive);

			if (child == null)
			{
				return;
			}

			// Read once so that every date comparison and prompt offset below uses the same
			// instant.
			var now = _appDependencyHelper.Now();

			// Skip entirely when baby is a preemie
			if (child.IsPreemie)
			{
				return;
			}

			// First logic should be based on birth date provided
			if (child.BirthDate != null)
			{
				// Birth date in the future is ignored
				if (child.BirthDate > now)
				{
					return;
				}

				// TimeSpan.Days truncates to whole days, so a baby born 40 days and 23 hours ago
				// counts as 40.
				var daysOld = (now - child.BirthDate.Value).Days;
				// Notifications should not be scheduled for babies older than 180 days

			    if (daysOld <= 180)
			    {
			        // Age 0 through 180 inclusive qualifies: 180 days schedules the four prompts,
			        // 181 schedules nothing, and a due date is never consulted once a birth date
			        // exists.
			        await ScheduleNotificationsForPastBirthdate(now, child, daysOld);
			    }
			}
			else
			{
				// Only reached when BirthDate is null, so the due date alone decides between the
				// pre-birth and no-dates schedules.
				var dueDate = child.DueDate;

				// DueDate provided
				if (dueDate != null)
				{
					// The due date may already be past; ScheduleNotificationsForPreBirth decides
					// per prompt which ones still apply.
					await ScheduleNotificationsForPreBirth(child, now);
				}
				// NO birth or due date provided
				else
				{
					// Fallback schedule when the child has neither date set.
					await ScheduleNotificationsForNoDatesProvided(now);
				}
			}
		}

		/// <summary>
		/// Chains four prompts from now at +1h, +5h, +6h and +6h, clamping each before the next
		/// offset is added, so one clamp shifts every later prompt. Example: now 08:00 gives first
		/// 09:00, clamped to 10:00; second 15:00; third 21:00, clamped to next day 10:00; fourth
		/// next day 16:00.
		/// </summary>
		private async Task ScheduleNotificationsForPastBirthdate(DateTime now, Child child, int daysOld)
		{
			// Scheduled Activation Prompt Notifications
			// There are scheduled to run up to 4 times after log in

			// Activation Prompt 1st (1 hour)
			var firstPromptAt = now.AddHours(1);
			firstPromptAt = UpdatePromptAtToAReasonableTime(firstPromptAt);
			// Recomputes the same whole-day age as daysOld; 0 to 40 days gets the fixed text and
			// 41 or more gets the unit-dependent text from
			// GetActivationPrompt1stMessageFor40PlusDays.
			var firstMessage = ((now - child.BirthDate.Value).Days) < 41 ? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_1st_0to40Days_Message : GetActivationPrompt1stMessageFor40PlusDays();
			var firstMarketingNotificationData = new MarketingNotificationData()
			{
				MessageType = MessageTypeEnum.Activation
			};
			// ExtendedData holds the serialized MarketingNotificationData; this first prompt
			// carries only the message type, with no child or menu item.
			await ScheduleNotificationAsync(firstPromptAt, Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_1st_Title, firstMessage, new DeviceNotificationData { Key = ActivationFirstKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(firstMarketingNotificationData) });

			// Activation Prompt 2nd (1st + 5 hours)
			var secondPromptAt = firstPromptAt.AddHours(5);
			secondPromptAt = UpdatePromptAtToAReasonableTime(secondPromptAt);
			// True for ages 0 to 4 whole days; older babies get a title formatted with the child's
			// name.
			bool lessThan5DaysOld = daysOld < 5;
			var secondMessageTitle = lessThan5DaysOld
				? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_0to4Days_Title
				: string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_5to40Days_Title, child.Name);
			var secondMessageMessage = lessThan5DaysOld
				? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_0to4Days_Message
				: Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_5to40Days_Message;
			// Second and fourth prompts carry the child id and the Diaper menu item alongside the
			// message type.
			var secondMarketingNotificationData = new MarketingNotificationData()
			{
				MessageType = MessageTypeEnum.Activation,
				ChildId = child.ChildId,
				MenuItem = ValidMenuItems.Diaper
			};
			await ScheduleNotificationAsync(secondPromptAt, secondMessageTitle, secondMessageMessage, new DeviceNotificationData { Key = ActivationSecondKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(secondMarketingNotificationData) });

			// Activation Prompt 3rd (2nd + 6 hours)
			var thirdPromptAt = secondPromptAt.AddHours(6);
			thirdPromptAt = UpdatePromptAtToAReasonableTime(thirdPromptAt);
			// Repeats the first prompt's title and message choice under its own key, so both can
			// be scheduled at once.
			var thirdMessage = ((now - child.BirthDate.Value).Days) < 41 ? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_1st_0to40Days_Message : GetActivationPrompt1stMessageFor40PlusDays();
			var thirdMarketingNotificationData = new MarketingNotificationData()
			{
				MessageType = MessageTypeEnum.Activation
			};
			await ScheduleNotificationAsync(thirdPromptAt, Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_1st_Title, thirdMessage, new DeviceNotificationData { Key = ActivationThirdKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(thirdMarketingNotificationData) });

			// Activation Prompt 4th (3rd + 6 hours)
			var fourthPromptAt = thirdPromptAt.AddHours(6);
			fourthPromptAt = UpdatePromptAtToAReasonableTime(fourthPromptAt);
			// Mirrors the second prompt's title and message choice for the fourth prompt.
			var fourthMessageTitle = lessThan5DaysOld
				? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_0to4Days_Title
				: string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_5to40Days_Title, child.Name);
			var fourthMessageMessage = lessThan5DaysOld
				? Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_0to4Days_Message
				: Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_2nd_5to40Days_Message;
			var fourthMarketingNotificationData = new MarketingNotificationData()
			{
				MessageType = MessageTypeEnum.Activation,
				ChildId = child.ChildId,
				MenuItem = ValidMenuItems.Diaper
			};
			await ScheduleNotificationAsync(fourthPromptAt, fourthMessageTitle, fourthMessageMessage, new DeviceNotificationData { Key = ActivationFourthKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(fourthMarketingNotificationData) });
		}

		/// <summary>
		/// Each prompt fires at noon on its own day (date part plus 12 hours) and needs no
		/// clamping; a prompt is scheduled only when the due date is more than 16, 9 or 4 days
		/// ahead, or for the last one when due date plus 9 days is still ahead. Example: due 11
		/// days ahead skips the two-weeks prompt and schedules noon 4 days ahead, noon on the due
		/// date and noon 7 days after it.
		/// </summary>
		private async Task ScheduleNotificationsForPreBirth(Child child, DateTime now)
		{
			// The comparisons use the full DueDate including its time of day, while the prompt
			// times use only its date part.
			if (child.DueDate > now.AddDays(16))
			{
				var notificationKey = Activation2WeeksBeforeDueDateKey;
				var promptAt = child.DueDate.Value.Date.AddDays(-14).AddHours(12);
				var title = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_2_Weeks_Before_Birth_Title;
				var message = string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_2_Weeks_Before_Birth_Message, child.Name);

				var data = new MarketingNotificationData
				{
					MessageType = MessageTypeEnum.Activation
				};
				await ScheduleNotificationAsync(promptAt, title, message, new DeviceNotificationData { Key = notificationKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(data) });
			}

			if (child.DueDate > now.AddDays(9))
			{
				var notificationKey = Activation1WeekBeforeDueDateKey;
				var promptAt = child.DueDate.Value.Date.AddDays(-7).AddHours(12);
				var title = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_1_Week_Before_Birth_Title;
				var message = string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_1_Week_Before_Birth_Message, child.Name);

				var data = new MarketingNotificationData
				{
					MessageType = MessageTypeEnum.Activation
				};
				await ScheduleNotificationAsync(promptAt, title, message, new DeviceNotificationData { Key = notificationKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(data) });
			}

			if (child.DueDate > now.AddDays(4))
			{
				var notificationKey = ActivationOnDueDateKey;
				var promptAt = child.DueDate.Value.Date.AddHours(12);
				var title = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_OnDueDate_Title;
				var message = string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_OnDueDate_Message, child.Name);

				var data = new MarketingNotificationData
				{
					MessageType = MessageTypeEnum.Activation
				};
				await ScheduleNotificationAsync(promptAt, title, message, new DeviceNotificationData { Key = notificationKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(data) });
			}

			// Holds for any future due date and for due dates up to 9 days past, so a due date 10
			// days ago schedules nothing at all.
			if ((child.DueDate.Value).AddDays(9) > now)
			{
				var notificationKey = Activation1WeekAfterDueDateKey;
				var promptAt = child.DueDate.Value.Date.AddDays(7).AddHours(12);
				var title = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_1_Week_After_Birth_Title;
				var message = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_PreBirth_1_Week_After_Birth_Message;

				var data = new MarketingNotificationData
				{
					MessageType = MessageTypeEnum.Activation
				};
				await ScheduleNotificationAsync(promptAt, title, message, new DeviceNotificationData { Key = notificationKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(data) });
			}
		}

		/// <summary>
		/// Two prompts at now+1h and now+1 day, each clamped from now independently. Example: now
		/// 21:00 gives the first at 10:00 next day and the second, from 21:00 next day, at 10:00
		/// the day after.
		/// </summary>
		private async Task ScheduleNotificationsForNoDatesProvided(DateTime now)
		{
			// Scheduled Activation Prompt Notifications
			// There are scheduled to run up to 2 times within 24 hours of log in

			// 1st prompt
			var firstPromptAt = UpdatePromptAtToAReasonableTime(now.AddHours(1));
			var firstMessage = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_NoBirthDate_And_No_DueDate_First_Message;
			var firstMarketingNotificationData = new MarketingNotificationData
			{
				MessageType = MessageTypeEnum.Activation
			};
			await ScheduleNotificationAsync(firstPromptAt, Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_NoBirthDate_And_No_DueDate_First_Title, firstMessage, new DeviceNotificationData { Key = ActivationNoDatesFirstKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(firstMarketingNotificationData) });

			// 2nd prompt
			var secondPromptAt = UpdatePromptAtToAReasonableTime(now.AddDays(1));
			var secondMessage = Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_NoBirthDate_And_No_DueDate_Second_Message;
			var secondMarketingNotificationData = new MarketingNotificationData
			{
				MessageType = MessageTypeEnum.Activation
			};
			await ScheduleNotificationAsync(secondPromptAt, Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_NoBirthDate_And_No_DueDate_Second_Title, secondMessage, new DeviceNotificationData { Key = ActivationNoDatesSecondKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(secondMarketingNotificationData) });
		}

		/// <summary>
		/// Called after a new activity is saved
		/// </summary>
		/// <returns></returns>
		public async Task ProcessNewActivitySaved(IActivity activity)
		{
			// Nothing happens for demos
			if (_appDependencyHelper.IsDemoVersion())
			{
				return;
			}

			// The activity type is counted and saved before any permission or age check, so it is
			// tracked even when no notification is scheduled.
			var analytics = _appDependencyHelper.GetMarketingAnalytics();
			var menuItem = _appDependencyHelper.GetMenuItemForActivity(activity);

			analytics.ActivityTypeRecorded(menuItem.MenuItemId);
			await _appDependencyHelper.SaveMarketingAnalytics();

			var now = _appDependencyHelper.Now();
			// Also runs before the permission check, so the breastfeeding tag can be added for
			// users who refuse marketing messages.
			await AddMarketingTagIfNeeded(now, analytics, menuItem.MenuItemId);

			if (!_devicePermissionService.AllowMarketingNotificationMessages())
			{
				return;
			}

			// Do not process notifications after 6 days since activation
			var days = 0;
			// A null ActivatedOn leaves days at 0, which keeps processing open; otherwise whole
			// days since activation are compared against the threshold.
			if (analytics.ActivatedOn != null)
			{
				days = (int)(now - analytics.ActivatedOn.Value).Days;
			}
			// Make sure we do not exceed ActivationPrompt days
			if (days > StopProcessingNotificationsAfterDaysThreshold)
			{
				return;
			}
			// A second cutoff based on the account's CreatedOn: more than 80 whole days stops
			// processing regardless of the activation date.
			if ((now - _appDependencyHelper.GetUser().CreatedOn).Days > 80)
			{
				return;
			}

			var family = _appDependencyHelper.GetOwnerOfFamily();
			// Any saved activity cancels all ten registration-time prompts; RemoveNotification
			// skips keys not listed as scheduled, so repeated calls change nothing beyond the
			// lookup.
			await RemoveNotification(ActivationFirstKey);
			await RemoveNotification(ActivationSecondKey);
			await RemoveNotification(ActivationThirdKey);
			await RemoveNotification(ActivationFourthKey);

			await RemoveNotification(Activation2WeeksBeforeDueDateKey);
			await RemoveNotification(Activation1WeekBeforeDueDateKey);
			await RemoveNotification(Activation1WeekAfterDueDateKey);
			await RemoveNotification(ActivationOnDueDateKey);

			await RemoveNotification(ActivationNoDatesFirstKey);
			await RemoveNotification(ActivationNoDatesSecondKey);

			// With no active child, processing ends after the cancellations, so no reactivation or
			// first-activity prompts are queued.
			var child = family?.Children?.FirstOrDefault(c => c != null && !c.IsInactive);
			if (child == null)
			{
				return;
			}

			// Kept as the reference time that the first-activity prompts must not coincide with
			// after clamping.
			var startedActivityAt = now;

			await ScheduleReactivationNotification(activity, days, menuItem.MenuItemId, now);
			// Cancels the pending first-activity prompt for the type just recorded; because all
			// feeding types share one key, any feeding cancels the feeding prompt.
			await RemoveNotification(GetNotificationKeyForActivity(menuItem.MenuItemId));

			// For FTUE process of prompts
			if (analytics.ActivitiesRecordedCount == 1)
			{
				// If this is a child activity we use it to get the child
				var childActivity = activity as IChildActivity;
				// Only the first recorded activity (count exactly 1) reaches here; the child is
				// re-resolved from the activity's ChildId when it has one, otherwise from the
				// family again, and a null result stops the series.
				if (childActivity != null)
				{
					child = _appDependencyHelper.GetChildFromId(childActivity.ChildId);
				}
				else
				{
					// family cannot be null here, because a child was already found through it
					// earlier in this method.
					child = family.Children.FirstOrDefault(c => c != null && !c.IsInactive);
				}
				if (child == null)
				{
					return;
				}

				// Skip entirely when baby is a preemie
				if (child.IsPreemie)
				{
					return;
				}

				// Queues a prompt for each type other than the one just recorded: feeding at +2h,
				// diaper 2h after the feeding time, sleeping +24h, tummy time +48h, doctor visit
				// +72h, supplement +96h, bath +120h, each clamped. Example: a diaper change at
				// 19:00 puts the feeding prompt at 21:00, clamped to 10:00 next day.
				var promptFeedingAt = startedActivityAt;

				// Feeding prompt
				if (!IsFeedingActivity(menuItem.MenuItemId))
				{
					// When the recorded activity is a feeding, this block is skipped and
					// promptFeedingAt stays at now, so the diaper prompt comes only 2 hours after
					// the activity.
					promptFeedingAt = promptFeedingAt.AddHours(2);
					promptFeedingAt = UpdatePromptAtToAReasonableTime(promptFeedingAt);
					if (promptFeedingAt == startedActivityAt)
					{
						// If clamping lands exactly on the activity's own time, the prompt is
						// pushed one hour later.
						promptFeedingAt = promptFeedingAt.AddHours(1);
					}

					string messageMessage;
					// Any gender value other than Male or Female uses the unspecified text; the
					// chosen text is formatted with the child's name when scheduled.
					switch (child.Gender)
					{
						case GenderEnum.Male:
							messageMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Feeding_Message_Male;
							break;
						case GenderEnum.Female:
							messageMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Feeding_Message_Female;
							break;
						default:
							messageMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Feeding_Message_Unspecified;
							break;
					}
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						ChildId = child.ChildId
					};
					// Scheduled under RecordFirstFeedingKey, so a later feeding of any kind
					// cancels it through the removal above.
					await ScheduleNotificationAsync(promptFeedingAt, Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Feeding_Title, string.Format(messageMessage, child.Name), new DeviceNotificationData { Key = RecordFirstFeedingKey, NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// Diaper change prompt
				if (menuItem.MenuItemId != ValidMenuItems.Diaper)
				{
					// Chained from the already clamped feeding time rather than from now, so a
					// clamped feeding prompt moves this one too. Example: feeding prompt at 10:00
					// next day puts the diaper prompt at 12:00.
					var promptDiaperAt = promptFeedingAt.AddHours(2);
					promptDiaperAt = UpdatePromptAtToAReasonableTime(promptDiaperAt);
					if (promptDiaperAt == startedActivityAt)
					{
						promptDiaperAt = promptDiaperAt.AddHours(1);
					}

					string diaperChangMessage;
					switch (child.Gender)
					{
						case GenderEnum.Male:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DiaperChange_Message_Male;
							break;
						case GenderEnum.Female:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DiaperChange_Message_Female;
							break;
						default:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DiaperChange_Message_Unspecified;
							break;
					}
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.Diaper,
						ChildId = child.ChildId
					};
					// The key resolves to RecordFirstActivityKey joined with the Diaper enum name,
					// so recording a diaper change later cancels this prompt.
					await ScheduleNotificationAsync(promptDiaperAt, string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DiaperChange_Title, child.Name), string.Format(diaperChangMessage, child.Name), new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.Diaper), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// Sleeping prompt
				if (menuItem.MenuItemId != ValidMenuItems.Sleeping)
				{
					// Counted from now, not chained, and uses the same coincidence check as the
					// two prompts above.
					var promptGrowthAt = now.AddHours(24);
					promptGrowthAt = UpdatePromptAtToAReasonableTime(promptGrowthAt);
					if (promptGrowthAt == startedActivityAt)
					{
						promptGrowthAt = promptGrowthAt.AddHours(1);
					}

					string growthMessage;
					switch (child.Gender)
					{
						case GenderEnum.Male:
							growthMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Sleeping_Message_Male;
							break;
						case GenderEnum.Female:
							growthMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Sleeping_Message_Female;
							break;
						default:
							growthMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Sleeping_Message_Unspecified;
							break;
					}
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.Sleeping,
						ChildId = child.ChildId
					};
					await ScheduleNotificationAsync(promptGrowthAt, string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Sleeping_Title, child.Name), string.Format(growthMessage, child.Name), new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.Sleeping), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// Tummy time
				if (menuItem.MenuItemId != ValidMenuItems.TummyTime)
				{
					// Counted from now at 48 hours, with no gender variants and no coincidence
					// check.
					var promptDiaperAt = now.AddHours(48);
					promptDiaperAt = UpdatePromptAtToAReasonableTime(promptDiaperAt);

					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.TummyTime,
						ChildId = child.ChildId
					};
					await ScheduleNotificationAsync(promptDiaperAt, Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_TummyTime_Title, string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_TummyTime_Message, child.Name), new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.TummyTime), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// Doctor visit
				if (menuItem.MenuItemId != ValidMenuItems.DoctorVisit)
				{
					var promptDoctorVisitAt = now.AddHours(72);
					promptDoctorVisitAt = UpdatePromptAtToAReasonableTime(promptDoctorVisitAt);

					// For the doctor visit, the gender switch chooses the title, not the message.
					string diaperChangMessage;
					switch (child.Gender)
					{
						case GenderEnum.Male:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DoctorVisit_Title_Male;
							break;
						case GenderEnum.Female:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DoctorVisit_Title_Female;
							break;
						default:
							diaperChangMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DoctorVisit_Title_Unspecified;
							break;
					}
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.DoctorVisit,
						ChildId = child.ChildId
					};
					await ScheduleNotificationAsync(promptDoctorVisitAt, string.Format(diaperChangMessage, child.Name), string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_DoctorVisit_Message, child.Name), new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.DoctorVisit), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// Supplement
				if (menuItem.MenuItemId != ValidMenuItems.Supplement)
				{
					// Counted from now at 96 hours; the title carries the child's name and the
					// message is fixed text.
					var promptSupplementAt = now.AddHours(96);
					promptSupplementAt = UpdatePromptAtToAReasonableTime(promptSupplementAt);

					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.Supplement,
						ChildId = child.ChildId
					};
					await ScheduleNotificationAsync(promptSupplementAt, string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Supplement_Title, child.Name), Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_Supplement_Message, new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.Supplement), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}

				// bath time
				if (menuItem.MenuItemId != ValidMenuItems.BathTime)
				{
					// Counted from now at 120 hours with gender-specific message text.
					var promptBathAt = now.AddHours(120);
					promptBathAt = UpdatePromptAtToAReasonableTime(promptBathAt);

					string bathMessage;
					switch (child.Gender)
					{
						case GenderEnum.Male:
							bathMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_BathTime_Message_Male;
							break;
						case GenderEnum.Female:
							bathMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_BathTime_Message_Female;
							break;
						default:
							bathMessage = Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_BathTime_Message_Unspecified;
							break;
					}
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = ValidMenuItems.BathTime,
						ChildId = child.ChildId
					};
					await ScheduleNotificationAsync(promptBathAt, string.Format(Resx.Notifications.Locale_MarketingNotifications.RecordFirstActivityPrompt_BathTime_Title, child.Name), string.Format(bathMessage, child.Name), new DeviceNotificationData { Key = GetNotificationKeyForActivity(ValidMenuItems.BathTime), NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}
			}
		}

		/// <summary>
		/// Adds the tag only when a breastfeeding was recorded, its entry in ValidMenuItemsRecorded
		/// equals exactly 1, and the user was created fewer than 14 whole days ago; a missing entry
		/// fails TryGetValue and adds nothing.
		/// </summary>
		private async Task AddMarketingTagIfNeeded(DateTime now, MarketingAnalytics analytics, ValidMenuItems menuItemId)
		{
			int count;
			if (menuItemId == ValidMenuItems.BreastFeeding
				&& analytics.ValidMenuItemsRecorded.TryGetValue(ValidMenuItems.BreastFeeding, out count)
				&& count == 1)
			{
				// Math.Abs makes the 14-day window symmetric, so a CreatedOn up to 13 days after
				// now also passes.
				if (Math.Abs((now - _appDependencyHelper.GetUser().CreatedOn).Days) < 14)
				{
					analytics.AddMarketingTagToSend(MarketingTagRecordedBreastfeeding);
					await _appDependencyHelper.SaveMarketingAnalytics();
				}
			}
		}

		/// <summary>
		/// Only the four exact types in _activityTypesUsedInReactivation count, and only while
		/// daysOfUsage is 0 to 5. The earlier prompt for the same menu item is cancelled first, so
		/// each new activity of that type pushes its prompt forward. Example: a breastfeeding at
		/// 15:00 gives 21:00, clamped to 10:00 next day.
		/// </summary>
		private async Task ScheduleReactivationNotification(IActivity activity, int daysOfUsage, ValidMenuItems menuItemId, DateTime now)
		{
			// Only certain activities can cause reactivation prompts
			if (_activityTypesUsedInReactivation.Any(t => t == activity.GetType()))
			{
				// Skip if they are already 6 days past launch
				if (daysOfUsage < 6)
				{
					var child = _appDependencyHelper.GetChildFromId(((IChildActivity)activity).ChildId);

					await RemoveNotification($"{RetentionFollowUpKey}-{menuItemId}");

					// This is when we would like to trigger it
					var runAt = now.AddHours(6);
					runAt = UpdatePromptAtToAReasonableTime(runAt);

					// The menu item's display text becomes the second format argument of the
					// message, after the child's name.
					var activityTypeAsString = EnumHelpers.ValidMenuItemsToString(menuItemId);
					var marketingData = new MarketingNotificationData
					{
						MessageType = MessageTypeEnum.RecordActivity,
						MenuItem = menuItemId,
						ChildId = child.ChildId
					};

					await ScheduleNotificationAsync(runAt, Resx.Notifications.Locale_MarketingNotifications.Reactivation_ActivityPrompt_Title, string.Format(Resx.Notifications.Locale_MarketingNotifications.Reactivation_ActivityPrompt_Message, child.Name, activityTypeAsString), new DeviceNotificationData { Key = $"{RetentionFollowUpKey}-{menuItemId}", NotificationType = DeviceNotificationTypeEnum.Marketing, ExtendedData = _serializer.Serialize(marketingData) });
				}
			}
		}

		/// <summary>
		/// Shared with callers outside this class: the three feeding items all map to
		/// RecordFirstFeedingKey, and any other item becomes the prefix joined with its enum name,
		/// such as RecordFirstActivity-Diaper.
		/// </summary>
		public static string GetNotificationKeyForActivity(ValidMenuItems menuItem)
		{
			if (IsFeedingActivity(menuItem))
			{
				return RecordFirstFeedingKey;
			}
			return $"{RecordFirstActivityKey}-{menuItem}";
		}

		/// <summary>
		/// Bottle, breast and solid-food feeding are the feeding types that share one
		/// first-activity prompt.
		/// </summary>
		private static bool IsFeedingActivity(ValidMenuItems menuItem)
		{
			return menuItem == ValidMenuItems.BottleFeeding ||
					menuItem == ValidMenuItems.BreastFeeding ||
					menuItem == ValidMenuItems.SolidFoodFeeding;
		}

		/// <summary>
		/// Schedules the desired notification for the future
		/// </summary>
		/// <param name="promptAt"></param>
		/// <param name="title"></param>
		/// <param name="message"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		private async Task ScheduleNotificationAsync(DateTime promptAt, string title, string message, DeviceNotificationData data)
		{
			// When either permission is off, the method returns before scheduling or recording
			// anything, so RemoveNotification will not try to cancel that key later.
			var marketingAnalytics = _appDependencyHelper.GetMarketingAnalytics();
			if (!await IsNotificationsEnabled(marketingAnalytics))
			{
				return;
			}
			await _deviceNotificationService.ScheduleNotificationAsync(promptAt, title, message, data);

			// The key is recorded only after the device call returns, then saved and reported as
			// an analytics event.
			marketingAnalytics.NotificationScheduled(data.Key);
			await _appDependencyHelper.SaveMarketingAnalytics();

			_analytics.TrackEvent("Marketing", "NotificationScheduled", new Dictionary<string, string>
			{
				{ "Key", data.Key }
			});
		}

		public async Task<bool> IsNotificationsEnabled(MarketingAnalytics marketingAnalytics)
		{
			// The display check runs only when scheduling is enabled; both must be true for the
			// result to be true.
			var notificationsEnabled = await _devicePermissionService.IsSchedulingOfNotificationsEnabled(false);
			if (notificationsEnabled)
			{
				notificationsEnabled = await _devicePermissionService.IsDisplayNotificationsEnabled();
			}
			return notificationsEnabled;
		}

		/// <summary>
		/// Removes the desired notification if it was scheduled
		/// </summary>
		/// <param name="notificationKey"></param>
		/// <returns></returns>
		private async Task RemoveNotification(string notificationKey)
		{
			// Only keys present in ScheduledNotifications are cancelled, then marked cancelled,
			// saved and reported; any other key is left untouched.
			if (_appDependencyHelper.GetMarketingAnalytics().ScheduledNotifications.Any(n => n == notificationKey))
			{
				await _deviceNotificationService.CancelNotificationAsync(notificationKey);
				_appDependencyHelper.GetMarketingAnalytics().NotificationCancelled(notificationKey);
				await _appDependencyHelper.SaveMarketingAnalytics();

				_analytics.TrackEvent("Marketing", "NotificationRemoved", new Dictionary<string, string>
				{
					{ "Key", notificationKey }
				});
			}
		}

		/// <summary>
		/// Picks fixed amounts with unit suffixes by the user's UseMetric flag and inserts them
		/// into the resource message as its two format arguments.
		/// </summary>
		private string GetActivationPrompt1stMessageFor40PlusDays()
		{
			string affirmationWeightByAge;
			string affirmationWeightAffirmationByAge;
			if (!_appDependencyHelper.GetUser().UseMetric)
			{
				affirmationWeightByAge = $"13 {Resx.Shared.Locale_Shared.PoundsSuffix}";
				affirmationWeightAffirmationByAge = $"30-40 {Resx.Shared.Locale_Shared.FluidOuncesSuffix}";
			}
			else
			{
				affirmationWeightByAge = $"6 {Resx.Shared.Locale_Shared.KilogramSuffix}";
				affirmationWeightAffirmationByAge = $"900-1200 {Resx.Shared.Locale_Shared.FluidMillilitersSuffix}";
			}
			return string.Format(Resx.Notifications.Locale_MarketingNotifications.ActivationPrompt_Past_BirthDate_1st_40PlusDays_Message, affirmationWeightByAge, affirmationWeightAffirmationByAge);
		}

		/// <summary>
		/// Hours 0 to 9 move to 10:00 on the same day, hours 20 to 23 move to 10:00 on the next
		/// day, and hours 10 to 19 pass through with their minutes kept. Example: 09:59 becomes
		/// 10:00, 19:30 stays, 20:00 becomes 10:00 next day.
		/// </summary>
		private DateTime UpdatePromptAtToAReasonableTime(DateTime promptAt)
		{
			if (promptAt.Hour < 10) // before 10 it's 10
			{
				promptAt = promptAt.Date.AddHours(10);
			}
			else if (promptAt.Hour >= 20) // after 8 it's tomorrow at 10
			{
				promptAt = promptAt.Date.AddDays(1).AddHours(10);
			}
			return promptAt;
		}
	}
}
