/*
 * Reports the current version and whether this launch was an update, and runs database update and
 * family migration steps.
 */
using System;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.UpdateManager
{
    public interface IUpdateManager
    {
        decimal CurrentVersion { get; }
        bool WasUpdatedThisLaunch { get; }
        Task UpdateDB();

        Task MigrateUnassignedPumpingToFamily(Guid familyId);
    }
}
