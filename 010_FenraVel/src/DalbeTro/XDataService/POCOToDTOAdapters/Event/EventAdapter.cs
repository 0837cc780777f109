/*
 * Maps events between the sync service's Event DTO and the app's Event model, in both directions.
 * ToPOCO reads enums from numeric columns and converts server UTC times to local time. It copies
 * nullable columns only when they hold a value and deserializes the active day-time intervals with
 * the injected serializer. ToDTO reverses these steps, writing times as UTC and turning an empty
 * ChildId into null.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Contracts;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace DalbeTro.XDataService.POCOToDTOAdapters.Event
{
	public class EventAdapter : IPOCOToDTOConverter<FenraVel.DataServiceClient.SyncService.Event, FenraVel.Models.Event.Event>
	{
        /// <summary>
        /// Serializer for the ActiveDayTimeIntervals string column in both directions; the
        /// constructor sets it once.
        /// </summary>
        ISerializer _serializer;

        public EventAdapter(ISerializer serializer) {
            _serializer = serializer;
        }

		#region IPOCOToDTOConverter implementation

        /// <summary>
        /// Fills an existing model from the DTO. Fields whose DTO columns are null are not touched,
        /// so a reused model keeps its old values for them.
        /// </summary>
        public void ToPOCO (FenraVel.DataServiceClient.SyncService.Event fromValue, FenraVel.Models.Event.Event toValue)
		{
			toValue.Id = fromValue.Id;

			// Additioanl BaseActivity type properties
			toValue.Type = (EventType)fromValue.EventType;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			// CreatedOn arrives from the server as UTC and is kept in local time; ToDTO turns it
			// back with ToUniversalTime.
			toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc ();
			toValue.MenuItem = (FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems)fromValue.MenuItemId;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.CustomLabel = fromValue.CustomLabel;

			// Mandatory Event interface properties
			toValue.EventVisibility = (EventVisibility)fromValue.Visibility;
			toValue.Type = (EventType)fromValue.EventType;
			toValue.IsActive = fromValue.IsActive; 
			toValue.RecurringEventIntervalStartMethod = (IntervalStartMethod)fromValue.RecurringEventIntervalStartMethod;
			toValue.ExtendedActivityData = fromValue.ExtendedActivityData;

			// Nullable values from DB
			if (fromValue.ChildId != null)
				toValue.ChildId = (Guid)fromValue.ChildId;
			
		    if (fromValue.StartDate != null)
				toValue.StartDate = ((DateTime)fromValue.StartDate).ToLocalTimeFromServerUtc ();

			if (fromValue.DailyDaysOfWeek != null)
				toValue.DailyDaysOfWeek = (DaysOfWeek)((short)fromValue.DailyDaysOfWeek);

			// The time of day is stored as a tick count. For example, 09:30 is 9.5 hours times
			// 36,000,000,000 ticks per hour, or 342,000,000,000 ticks, which FromTicks turns back
			// into a 09:30:00 span.
			if (fromValue.DailyOccurAtTimeOfDayTicks != null)
				toValue.DailyOccurAtTimeOfDay = TimeSpan.FromTicks ((long)fromValue.DailyOccurAtTimeOfDayTicks);

			if (fromValue.RecurringFrequencyDays != null)
				toValue.FrequencyDays = (int)fromValue.RecurringFrequencyDays;

		    if (fromValue.RecurringFrequencyHours != null)
				toValue.FrequencyHours = (byte)fromValue.RecurringFrequencyHours;

		    if (fromValue.RecurringFrequencyMinutes != null)
				toValue.FrequencyMinutes = (byte)fromValue.RecurringFrequencyMinutes;

            // The intervals travel as one serialized string; a null column leaves the model's
            // existing collection in place.
            if (fromValue.ActiveDayTimeIntervals != null)
				toValue.ActiveDayTimeIntervals = _serializer.Deserialize<ObservableCollection<DayTimeInterval>> (fromValue.ActiveDayTimeIntervals);
		}

		/// <summary>
		/// Fills an existing DTO from the model; the context argument is not used by this method.
		/// </summary>
		public void ToDTO (FenraVel.Models.Event.Event fromValue, FenraVel.DataServiceClient.SyncService.Event toValue, FenraVelEntities context)
		{
			toValue.Id = fromValue.Id;

			// Additioanl BaseActivity type properties
			toValue.EventType = (short)fromValue.Type;
			toValue.CreatedByUserId = fromValue.CreatedByUserId;
			toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime ();
			toValue.MenuItemId = (short)fromValue.MenuItem;
			toValue.FamilyId = fromValue.FamilyId;
			toValue.CustomLabel = fromValue.CustomLabel;

			// Mandatory Event interface properties
			toValue.Visibility = (short)fromValue.EventVisibility;
			toValue.EventType = (short)fromValue.Type;
			toValue.IsActive = fromValue.IsActive; 
			// StartDate is written on every call, while ToPOCO reads it only when the column is
			// non-null.
			toValue.StartDate = fromValue.StartDate.ToUniversalTime ();
			toValue.ExtendedActivityData = fromValue.ExtendedActivityData;

			// Support for NULLABLE values
			if (fromValue.ChildId != default(System.Guid))
				// Required for sqlite-net-pcl, otherwise, if we set toValue.ChildId = fromValue.ChildId, even if it's Guid.Empty, the
				// CoreFenraVel sync server will try to pull down non existent data on the server that has the Guid.Empty id.
				toValue.ChildId = fromValue.ChildId;
			else
				toValue.ChildId = default(System.Guid?);

			// These recurrence fields are written on every call, even when zero. Casts narrow them
			// to the column widths: short for days of week and frequency days, byte for hours and
			// minutes. Values must fit those ranges to come back unchanged.
			toValue.DailyDaysOfWeek = (short)fromValue.DailyDaysOfWeek;
			toValue.DailyOccurAtTimeOfDayTicks = fromValue.DailyOccurAtTimeOfDay.Ticks;
			toValue.RecurringFrequencyDays = (short)fromValue.FrequencyDays;
			toValue.RecurringFrequencyHours = (byte)fromValue.FrequencyHours;
			toValue.RecurringFrequencyMinutes = (byte)fromValue.FrequencyMinutes;
			toValue.RecurringEventIntervalStartMethod = (byte)fromValue.RecurringEventIntervalStartMethod;

            // A null collection leaves the DTO's string column as it was.
            if (fromValue.ActiveDayTimeIntervals != null)
				toValue.ActiveDayTimeIntervals = _serializer.Serialize (fromValue.ActiveDayTimeIntervals);
		}

		#endregion
	}
}
