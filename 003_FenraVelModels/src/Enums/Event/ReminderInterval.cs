using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents options for Reminder Interval
	/// </summary>
	[DataContract(Name = "ReminderInterval", Namespace = "http://FenraVel.example/FenraVel")]
	public enum ReminderInterval
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// None
		/// </summary>
		[EnumMember(Value = "1")]
		None = 1,

		/// <summary>
		/// At the time of the event
		/// </summary>
		[EnumMember(Value = "2")]
		AtTimeOfEvent = 2,

		/// <summary>
		/// 5 minutes prior
		/// </summary>
		[EnumMember(Value = "3")]
		MinPrior5 = 3,

		/// <summary>
		/// 10 minutes prior
		/// </summary>
		[EnumMember(Value = "4")]
		MinPrior10 = 4,

		/// <summary>
		/// 15 minutes prior
		/// </summary>
		[EnumMember(Value = "5")]
		MinPrior15 = 5,

		/// <summary>
		/// 20 minutes prior
		/// </summary>
		[EnumMember(Value = "6")]
		MinPrior20 = 6,

		/// <summary>
		/// 25 minutes prior
		/// </summary>
		[EnumMember(Value = "7")]
		MinPrior25 = 7,

		/// <summary>
		/// 30 minutes prior
		/// </summary>
		[EnumMember(Value = "8")]
		MinPrior30 = 8,

		/// <summary>
		/// 1 hour prior
		/// </summary>
		[EnumMember(Value = "9")]
		HourPrior1 = 9,

		/// <summary>
		/// 1 day prior
		/// </summary>
		[EnumMember(Value = "10")]
		DayPrior1 = 10,

		/// <summary>
		/// 1 week prior
		/// </summary>
		[EnumMember(Value = "11")]
		WeekPrior1 = 11,

		/// <summary>
		/// Alert time is set to a specific time
		/// </summary>
		[EnumMember(Value = "99")]
		Custom = 99
	}
}
