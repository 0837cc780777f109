using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Setting
{
	/// <summary>
	/// Specifies options for the action to take when the Glance item detail is selected on the Glance page
	/// </summary>
	[DataContract(Name = "GlanceItemDetailActionEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum GlanceItemDetailActionEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Show Popup
		/// </summary>
		[EnumMember(Value = "1")]
		ShowPopUp = 1,

		/// <summary>
		/// Add New (Activity)
		/// </summary>
		[EnumMember(Value = "2")]
		AddNew = 2,

		/// <summary>
		/// View History (Activites)
		/// </summary>
		[EnumMember(Value = "3")]
		ViewHistory = 3,

		/// <summary>
		/// View Event Detail (Events)
		/// </summary>
		[EnumMember(Value = "4")]
		ViewEventDetail = 4,

		/// <summary>
		/// Add New (Events)
		/// </summary>
		[EnumMember(Value = "5")]
		AddNewEvent = 5
	}
}
