using System.Runtime.Serialization;

namespace FenraVel.Models.Enums
{
	/// <summary>
	/// Specifies blood types
	/// </summary>
	[DataContract(Name = "BloodTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BloodTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// O Negative
		/// </summary>
		[EnumMember(Value = "1")]
		O_Negative = 1,

		/// <summary>
		/// O Positive
		/// </summary>
		[EnumMember(Value = "2")]
		O_Positive = 2,

		/// <summary>
		/// A Negative
		/// </summary>
		[EnumMember(Value = "3")]
		A_Negative = 3,

		/// <summary>
		/// A Positive
		/// </summary>
		[EnumMember(Value = "4")]
		A_Positive = 4,

		/// <summary>
		/// B Negative
		/// </summary>
		[EnumMember(Value = "5")]
		B_Negative = 5,

		/// <summary>
		/// B Positive
		/// </summary>
		[EnumMember(Value = "6")]
		B_Positive = 6,

		/// <summary>
		/// AB Negative
		/// </summary>
		[EnumMember(Value = "7")]
		AB_Negative = 7,

		/// <summary>
		/// AB Positive
		/// </summary>
		[EnumMember(Value = "8")]
		AB_Positive = 8
	}
}
