using FenraVel.Common.Services;

namespace FenraVel.DataServiceClient
{
	public partial class SyncEngineV2
	{
        /// <summary>
        /// Runs one activity sync cycle (download first, then upload) for this instance and
        /// session through the sync engine, blocking until it ends.
        /// </summary>
        private void GetAndProcessCloudData()
        {
            var syncEngine = new SyncEngine(GlobalSettings.AppSettings, _containerLocator, _instanceId, _userSessionId);
            syncEngine.SyncActivities().GetAwaiter().GetResult();
        }
	}
}
