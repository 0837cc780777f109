using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Health
{
	/// <summary>
	/// Represents options for Doctor Visit Type
	/// </summary>
	[DataContract(Name = "DoctorVisitTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum DoctorVisitTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Check Up - Vaccination
		/// </summary>
		[EnumMember(Value = "1")]
		CheckUpVaccine = 1,

		/// <summary>
		/// Sick Visit
		/// </summary>
		[EnumMember(Value = "2")]
		Illness = 2
	}
}
