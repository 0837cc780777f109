using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.BabyCare
{
	/// <summary>
	/// Represents options for Baby Mood
	/// </summary>
	[DataContract(Name = "BabyMoodEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BabyMoodEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Excited
		/// </summary>
		[EnumMember(Value = "1")]
		Excited = 1,

		/// <summary>
		/// Happy
		/// </summary>
		[EnumMember(Value = "2")]
		Happy = 2,

		/// <summary>
		/// Indifferent
		/// </summary>
		[EnumMember(Value = "3")]
		Indifferent = 3,

		/// <summary>
		/// Sad
		/// </summary>
		[EnumMember(Value = "4")]
		Sad = 4,

		/// <summary>
		/// Cry
		/// </summary>
		[EnumMember(Value = "5")]
		Cry = 5
	}
}
