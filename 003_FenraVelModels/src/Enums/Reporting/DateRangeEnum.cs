using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents the different Date Ranges available in the Activity Report
	/// </summary>
	[DataContract(Name = "DateRangeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum DateRangeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// Today
		/// </summary>
		[EnumMember(Value = "1")]
		Today = 1,
		/// <summary>
		/// 12 Hours
		/// </summary>
		[EnumMember(Value = "2")]
		Hours12 = 2,
		/// <summary>
		/// 24 Hours
		/// </summary>
		[EnumMember(Value = "3")]
		Hours24 = 3,
		/// <summary>
		/// 48 Hours
		/// </summary>
		[EnumMember(Value = "4")]
		Hours48 = 4,
		/// <summary>
		/// 72 Hours
		/// </summary>
		[EnumMember(Value = "5")]
		Hours72 = 5,
		/// <summary>
		/// 1 Week
		/// </summary>
		[EnumMember(Value = "6")]
		Week1 = 6,
		/// <summary>
		/// 2 Weeks
		/// </summary>
		[EnumMember(Value = "7")]
		Week2 = 7,
		/// <summary>
		/// 3 Weeks
		/// </summary>
		[EnumMember(Value = "8")]
		Week3 = 8,
		/// <summary>
		/// 1 Month
		/// </summary>
		[EnumMember(Value = "9")]
		Month1 = 9,
		/// <summary>
		/// 2 Months
		/// </summary>
		[EnumMember(Value = "10")]
		Month2 = 10,
		/// <summary>
		/// 3 Months
		/// </summary>
		[EnumMember(Value = "11")]
		Month3 = 11,
		/// <summary>
		/// 1 Year
		/// </summary>
		[EnumMember(Value = "12")]
		Year1 = 12,
		[EnumMember(Value = "13")]
		Days10 = 13,
		[EnumMember(Value = "14")]
		Month6 = 14,
		[EnumMember(Value = "15")]
		Year2 = 15,
		[EnumMember(Value = "16")]
		Year3 = 16,
		[EnumMember(Value = "17")]
		Year4 = 17,
		[EnumMember(Value = "18")]
		From12To23Months = 18,
		/// <summary>
		/// All
		/// </summary>
		[EnumMember(Value = "100")]
		All = 100,
		/// <summary>
		/// Custom
		/// </summary>
		[EnumMember(Value = "101")]
		Custom = 101
	}
}
