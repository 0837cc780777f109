using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.Marketing
{
	/// <summary>
	/// Represents the actual result of the Feedback action
	/// </summary>
	[DataContract(Name = "FeedbackActionEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum FeedbackActionEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,
		/// <summary>
		/// Review Now
		/// </summary>
		[EnumMember(Value = "1")]
		ReviewNow = 1,
		/// <summary>
		/// Maybe Later - for Review
		/// </summary>
		[EnumMember(Value = "2")]
		MaybeLaterForReview = 2,
		/// <summary>
		/// Already Reviewed
		/// </summary>
		[EnumMember(Value = "3")]
		AlreadyReviewed = 3,
		/// <summary>
		/// Feedback Provided
		/// </summary>
		[EnumMember(Value = "4")]
		FeedbackProvided = 4,
		/// <summary>
		/// Maybe Later - for Feedback
		/// </summary>
		[EnumMember(Value = "5")]
		MaybeLaterForFeedback = 5,
		/// <summary>
		/// Already Provided Feedback
		/// </summary>
		[EnumMember(Value = "6")]
		AlreadyProvidedFeedback = 6
	}
}
