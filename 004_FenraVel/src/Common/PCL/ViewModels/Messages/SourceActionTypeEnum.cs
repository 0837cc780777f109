/*
 * Names the source action behind a message: unknown, or joining a family.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public enum SourceActionTypeEnum
    {
        Unknown,
        SuccessfullyJoinedFamily
    }
}
