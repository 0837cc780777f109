using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.BabyCare
{
	/// <summary>
	/// Specifies different bath time types
	/// </summary>
	[DataContract(Name = "BathTimeTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum BathTimeTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// HeadAndBody
		/// </summary>
		[EnumMember(Value = "1")]
    	HeadAndBody = 1,
		/// <summary>
		/// Head
		/// </summary>
		[EnumMember(Value = "2")]
		Head = 2,
		/// <summary>
		/// Body
		/// </summary>
		[EnumMember(Value = "3")]
		Body = 3
	}
}
