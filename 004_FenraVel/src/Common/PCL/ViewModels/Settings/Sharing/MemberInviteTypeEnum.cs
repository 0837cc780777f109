/*
 * Ways a member invite is sent, with Unknown as the default.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public enum MemberInviteTypeEnum
    {
        Unknown,
        SMS,
        Email,
        CopyLink
    }
}
