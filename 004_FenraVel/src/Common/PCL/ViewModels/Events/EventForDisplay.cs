/*
 * Pairs an event with its reminder and an extended-details label; the label and its flag are fixed
 * in the constructor, while Event and Reminder stay settable.
 */
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.ViewModels.Events
{
	public class EventForDisplay
	{
		public EventForDisplay(Event eventToSet, Reminder reminderToSet, string extendedActivityDetailsLabel)
		{
			Event = eventToSet;
			Reminder = reminderToSet;
			ExtendedActivityDetailsLabel = extendedActivityDetailsLabel;
			HasExtendedActivityDetailsLabel = !string.IsNullOrWhiteSpace(extendedActivityDetailsLabel);
		}

		public Event Event { get; set; }
		public Reminder Reminder { get; set; }

		/// <summary>
		/// A missing reminder reads as inactive.
		/// </summary>
		public bool IsReminderActive => Reminder?.IsActive ?? false;

		public bool HasExtendedActivityDetailsLabel { get; }
		public string ExtendedActivityDetailsLabel { get; }
	}
}
