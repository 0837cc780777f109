using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents a list of weekdays
	/// </summary>
	[DataContract(Name = "DaysOfWeek", Namespace = "http://FenraVel.example/FenraVel")]
	[Flags]
	public enum DaysOfWeek
	{
		/// <summary>
		/// None
		/// </summary>
		[EnumMemberAttribute]
		None = 0,
		/// <summary>
		/// Sunday
		/// </summary>
		[EnumMemberAttribute]
		Sunday = 1,
		/// <summary>
		/// Monday
		/// </summary>
		[EnumMemberAttribute]
		Monday = 2,
		/// <summary>
		/// Tuesday
		/// </summary>
		[EnumMemberAttribute]
		Tuesday = 4,
		/// <summary>
		/// Wednesday
		/// </summary>
		[EnumMemberAttribute]
		Wednesday = 8,
		/// <summary>
		/// Thursday
		/// </summary>
		[EnumMemberAttribute]
		Thursday = 16,
		/// <summary>
		/// Friday
		/// </summary>
		[EnumMemberAttribute]
		Friday = 32,
		/// <summary>
		/// Saturday
		/// </summary>
		[EnumMemberAttribute]
		Saturday = 64,
		/// <summary>
		/// Every day of the week
		/// </summary>
		Daily = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
		/// <summary>
		/// Monday to Friday
		/// </summary>
		Weekdays = Monday | Tuesday | Wednesday | Thursday | Friday
	}
}
