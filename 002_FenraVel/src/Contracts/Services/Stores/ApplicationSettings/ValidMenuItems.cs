/*
 * Defines the menu entries as an enum that the data contract serializer can read and write. Each
 * member's EnumMember value is its own number written as text, so the serialized form is that
 * number, not the member name. The numbers fall in bands with gaps between them, such as 1 to 8,
 * 40 to 43, 80 to 86, 100 to 105 and 800 to 803. Renaming a member therefore keeps stored data
 * readable, but changing a number or its EnumMember value does not.
 */
using System.Runtime.Serialization;

namespace FenraVel.Contracts.Services.Stores.ApplicationSettings
{
    /// <summary>
    /// The serializer writes this contract Name and Namespace and matches them when reading, so
    /// changing either stops earlier serialized data from mapping onto this type.
    /// </summary>
    [DataContract(Name = "ValidMenuItems", Namespace = "http://FenraVel.Me/FenraVel")]
    public enum ValidMenuItems
    {
        /// <summary>
        /// Unknown is 0, the default value of any enum, so a field of this type that was never set
        /// reads as Unknown.
        /// </summary>
        [EnumMember(Value="0")]
        Unknown = 0,

        [EnumMember(Value = "1")]
        BottleFeeding = 1,
        
        [EnumMember(Value = "2")]
        BreastFeeding = 2,
        
        [EnumMember(Value = "3")]
        Diaper = 3,
        
        [EnumMember(Value = "4")]
        SolidFoodFeeding = 4,
        
        [EnumMember(Value = "5")]
        Sleeping = 5,
        
        [EnumMember(Value = "6")]
        Pumping = 6,
        
        [EnumMember(Value = "7")]
        TummyTime = 7,

        [EnumMember(Value = "8")]
        Crying = 8,
        
        [EnumMember(Value = "40")]
        Allergy = 40,
        
        [EnumMember(Value = "41")]
        DoctorVisit = 41,
        
        [EnumMember(Value = "42")]
        Illness = 42,
        
        [EnumMember(Value = "43")]
        MedicineCabinet = 43,
        
        [EnumMember(Value = "55")]
        ManualVaccine = 55,
        
        [EnumMember(Value = "56")]
        ManualVitalStat = 56,
        
        [EnumMember(Value = "57")]
        Milestone = 57,
        
        [EnumMember(Value = "58")]
        Supplement = 58,
        
        [EnumMember(Value = "60")]
        ManageEvents = 60,
        
        [EnumMember(Value = "80")]
        DailyActivitySummary = 80,
        
        [EnumMember(Value = "81")]
        DailyActivityDetail = 81,

        [EnumMember(Value = "82")]
        Growth = 82,
        
        [EnumMember(Value = "83")]
        Vaccines = 83,
        
        [EnumMember(Value = "84")]
        PediatricianReport = 84,
        
        [EnumMember(Value = "85")]
        ActivityStats = 85,
        
        [EnumMember(Value = "86")]
        MilestoneReport = 86,

        [EnumMember(Value = "100")]
        SelectBackPicture = 100,
        
        [EnumMember(Value = "101")]
        ManageSharing = 101,
        [EnumMember(Value = "102")]
        MilkBank = 102,
        [EnumMember(Value = "103")]
        Blog = 103,
        [EnumMember(Value = "104")]
        Training = 104,
        [EnumMember(Value = "105")]
        LiveEvents = 105,
        
        [EnumMember(Value = "120")]
        BathTime = 120,
        
        [EnumMember(Value = "121")]
        Massage = 121,
        
        [EnumMember(Value = "122")]
        NailClipping = 122,
        
        [EnumMember(Value = "133")]
        Playtime = 133,
        
        [EnumMember(Value = "134")]
        OralCare = 134,
        
        [EnumMember(Value = "135")]
        Outdoor = 135,
        
        [EnumMember(Value = "136")]
        Reading = 136,
        
        /// <summary>
        /// Values 800 to 803 form their own band, above every value that comes before them in the
        /// enum.
        /// </summary>
        [EnumMember(Value = "800")]
        AllFeedings = 800,
        
        [EnumMember(Value = "801")]
        AllBabyCare = 801,
        
        [EnumMember(Value = "802")]
        AllHealth = 802,
        
        [EnumMember(Value = "803")]
        AllReporting = 803,

        [EnumMember(Value = "900")]
        CustomActivity = 900,

        [EnumMember(Value = "999")]
        Favorites = 999,
        
        /// <summary>
        /// All is 10000, the largest value in the enum, so every other member compares below it
        /// numerically.
        /// </summary>
        [EnumMember(Value = "10000")]
        All = 10000
    }
}
