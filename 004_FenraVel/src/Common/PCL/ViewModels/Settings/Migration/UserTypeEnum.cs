/*
 * Classes a user by family ownership, sharing, and membership in one or several families.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Migration
{
    public enum UserTypeEnum
    {
        OwnerOfFamilyWithNoShares,
        OwnerOfFamilyWithShares,
        OwnerOfFamilyWithSharesAndMultipleFamilies,
        MemberOfFamilyOnly,
        MemberOfFamiliesOnly
    }
}
