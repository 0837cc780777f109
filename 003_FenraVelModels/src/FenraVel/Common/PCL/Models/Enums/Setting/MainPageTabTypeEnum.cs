using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Models.Enums.Setting
{
	/// <summary>
	/// Represents the different main tab types available on the main page of the app
	/// </summary>
	[DataContract( Name = "MainPageTabTypeEnum", Namespace = "http://FenraVel.example/FenraVel" )]
	public enum MainPageTabTypeEnum
	{
		/// <summary>
		/// Unknown type
		/// </summary>
		[EnumMember( Value = "0" )]
		Unknown = 0,
		/// <summary>
		/// Favorites
		/// </summary>
		[EnumMember( Value = "1" )]
		Favorites = 1,
		/// <summary>
		/// Glance
		/// </summary>
		[EnumMember( Value = "2" )]
		Glance = 2,
		/// <summary>
		/// Journal
		/// </summary>
		[EnumMember( Value = "3" )]
		Journal = 3,
		/// <summary>
		/// StatSummary
		/// </summary>
		[EnumMember( Value = "4" )]
		StatSummary = 4
	}
}
