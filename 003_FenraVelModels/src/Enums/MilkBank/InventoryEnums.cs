using System.Runtime.Serialization;

namespace FenraVel.Models.Enums.MilkBank
{
    /// <summary>
    /// Represents the different expiration adjustment types
    /// </summary>
    public enum InventoryExpirationAdjustmentTypeEnum
    {
        /// <summary>
        /// Extend By
        /// </summary>
        ExtendBy = 0,
        /// <summary>
        /// Reduce By
        /// </summary>
        ReduceBy = 1
    }

	/// <summary>
	/// Represents different storage locations available for storing milk inventory
	/// </summary>
	[DataContract(Name = "InventoryLocationEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum InventoryLocationEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Freezer
		/// </summary>
		[EnumMember(Value = "1")]
    	Freezer = 1,

		/// <summary>
		/// Deep Freezer
		/// </summary>
		[EnumMember(Value = "2")]
		DeepFreezer = 2,

		/// <summary>
		/// All - reporting purposes only
		/// </summary>
		[EnumMember(Value = "999")]
		All = 999
	}

    /// <summary>
    /// Represents different sorting options for milk inventory
    /// </summary>
    public enum InventorySortOptionEnum
    {
        /// <summary>
        /// DepositDateOldestToNewest
        /// </summary>
        DepositDateOldestToNewest = 0,
        /// <summary>
        /// DepositDateNewestToOldest
        /// </summary>
        DepositDateNewestToOldest = 1,
        /// <summary>
        /// ExpirationDateOldestToNewest
        /// </summary>
        ExpirationDateOldestToNewest = 2,
        /// <summary>
        /// ExpirationDateNewestToOldest
        /// </summary>
        ExpirationDateNewestToOldest = 3,
        /// <summary>
        /// TransferDateNewestToOldest
        /// </summary>
        TransferDateNewestToOldest = 4,
        /// <summary>
        /// TransferDateOldestToNewest
        /// </summary>
        TransferDateOldestToNewest = 5,
        /// <summary>
        /// WithdrawalDateOldestToNewest
        /// </summary>
        WithdrawalDateOldestToNewest = 6,
        /// <summary>
        /// WithdrawalDateNewestToOldest
        /// </summary>
        WithdrawalDateNewestToOldest = 7
    }

	/// <summary>
	/// Represents the different transfer types available for storage
	/// </summary>
	[DataContract(Name = "InventoryTransferTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum InventoryTransferTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Full
		/// </summary>
		[EnumMember(Value = "1")]
    	Full = 1,

		/// <summary>
		/// Partial
		/// </summary>
		[EnumMember(Value = "2")]
		Partial = 2,

		/// <summary>
		/// All - Reporting Purpose Only
		/// </summary>
		[EnumMember(Value = "999")]
		All = 999
	}

	/// <summary>
	/// Represents the different inventory type options
	/// </summary>
	[DataContract(Name = "InventoryTypeEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum InventoryTypeEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Individual
		/// </summary>
		[EnumMember(Value = "1")]
    	Individual = 1,

		/// <summary>
		/// Bulk
		/// </summary>
		[EnumMember(Value = "2")]
		Bulk = 2,

		/// <summary>
		/// All - Reporting Purpose Only
		/// </summary>
		[EnumMember(Value = "999")]
		All = 999
	}

	/// <summary>
	/// Represents different reasons for milk withdrawal
	/// </summary>
	[DataContract(Name = "WithdrawalReasonEnum", Namespace = "http://FenraVel.example/FenraVel")]
	public enum WithdrawalReasonEnum
	{
		/// <summary>
		/// Unknown
		/// </summary>
		[EnumMember(Value = "0")]
		Unknown = 0,

		/// <summary>
		/// Infant Feeding
		/// </summary>
		[EnumMember(Value = "1")]
    	Feeding = 1,

		/// <summary>
		/// Donated
		/// </summary>
		[EnumMember(Value = "2")]
		Donated = 2,

		/// <summary>
		/// Discarded
		/// </summary>
		[EnumMember(Value = "3")]
		Discarded = 3,

		/// <summary>
		/// Mistake Correction
		/// </summary>
		[EnumMember(Value = "4")]
		MistakeCorrection = 4,

		/// <summary>
		/// Other
		/// </summary>
		[EnumMember(Value = "5")]
		Other = 5,

		/// <summary>
		/// All - Reporting purpose only
		/// </summary>
		[EnumMember(Value = "999")]
		All = 999
	}
}
