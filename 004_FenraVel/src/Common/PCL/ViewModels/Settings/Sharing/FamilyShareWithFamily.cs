using System.Linq;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.Services;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    /// <summary>
    /// Pairs a share with the family it belongs to, looked up from the
    /// families the user is a member of.
    /// </summary>
    public class FamilyShareWithFamily
    {
        /// <summary>
        /// Family is null when the share's family is not among the families the user is a member
        /// of.
        /// </summary>
        public FamilyShareWithFamily(FamilyShare share)
        {
            Share = share;
            // Looked up once at construction; later changes to the member families are not
            // reflected.
            Family = GlobalSettings.AppSettings.MemberOfFamilies.FirstOrDefault(f => f.FamilyId == share.FamilyId);
        }

        public FamilyShare Share
        {
            get; set;
        }

        public Family Family
        {
            get; set;
        }
    }
}
