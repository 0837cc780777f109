/*
 * Defines an empty class with no members, so an instance carries no data beyond its type.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public class RestorePreviousPurchasesMessage
    {
    }
}
