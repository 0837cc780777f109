using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Event
{
	/// <summary>
	/// Represents the different Recurring Pumping Last Activity Methods
	/// </summary>
	[DataContract(Name = "RecurringPumpingLastActivityMethod", Namespace = "http://FenraVel.example/FenraVel")]
	public enum RecurringPumpingLastActivityMethod
	{
		/// <summary>
		/// Only Pumping Activities
		/// </summary>
		[EnumMember(Value = "0")]
		Pumping = 0,

		/// <summary>
		/// Pumping or Breast Feeding
		/// </summary>
		[EnumMember(Value = "1")]
        PumpingOrBreastFeeding = 1
	}
}
