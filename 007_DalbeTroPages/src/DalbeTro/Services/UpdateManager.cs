using System;
using System.Threading.Tasks;

using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Settings.StartUp;

namespace DalbeTro.Services
{
    /// <summary>
    /// Brings the stored data of an older install up to CurrentVersion once per upgrade: the
    /// platform's steps run with the version the install is upgrading from, then the stored version
    /// is set to CurrentVersion.
    /// </summary>
    public class UpdateManager : IUpdateManager
    {
        private readonly IPlatformUpdateManager _platformUpdateManager;

        public UpdateManager(IPlatformUpdateManager platformUpdateManager)
        {
            _platformUpdateManager = platformUpdateManager;
        }

        /// <summary>
        /// The highest version any upgrade step names.
        /// </summary>
        public decimal CurrentVersion => 9.9m;

        public bool WasUpdatedThisLaunch { get; private set; }

        public async Task UpdateDB()
        {
            var appSettings = GlobalSettings.AppSettings;
            var dbVersion = appSettings.DBVersion;

            if (dbVersion >= CurrentVersion)
            {
                return;
            }

            await _platformUpdateManager.Update(dbVersion).ConfigureAwait(false);

            appSettings.DBVersion = CurrentVersion;
            WasUpdatedThisLaunch = true;
        }

        /// <summary>
        /// The family is remembered first, so an interrupted move is finished by the next full sync.
        /// </summary>
        public async Task MigrateUnassignedPumpingToFamily(Guid familyId)
        {
            var appSettings = GlobalSettings.AppSettings;

            appSettings.MigratePumpingToFamilyId = familyId;

            await GlobalServices.SyncEngine.MigrateUnassignedPumpingToFamily(familyId).ConfigureAwait(false);

            appSettings.IsPumpingMigrationRequired = false;
        }
    }
}
