using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents the Reference Data Type
	/// </summary>
	[DataContract(Name = "ReferenceDataTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum ReferenceDataTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Bottle Contents
		/// </summary>
		[EnumMember(Value = "1")]
		BottleContents = 1
	}
}
