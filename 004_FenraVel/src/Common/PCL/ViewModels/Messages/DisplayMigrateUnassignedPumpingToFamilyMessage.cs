/*
 * A data-less message; subscribers react only to its arrival.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayMigrateUnassignedPumpingToFamilyMessage
    {
        public DisplayMigrateUnassignedPumpingToFamilyMessage()
        {
        }
    }
}
