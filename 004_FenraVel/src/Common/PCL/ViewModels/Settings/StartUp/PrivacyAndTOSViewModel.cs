/*
 * Tracks whether the user has accepted the current policy version and records new acceptances. The
 * constructor reads the accepted version cached in app settings. PostInit must be awaited before
 * IsCurrentTermsAccepted means anything, and it reads the acceptance store only when the cached
 * version is older. AcceptPolicies saves an acceptance record with device details, updates both
 * copies of the version, and broadcasts a string message.
 */
using System;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
namespace FenraVel.Common.PCL.ViewModels.Settings.StartUp
{
    public class PrivacyAndTOSViewModel : BrimebexViewModelBase
    {
        private readonly IEntityStore<PolicyAcceptance> _acceptanceStore;
        private readonly ApplicationSettings _appSettings;
        /// <summary>
        /// Any stored version below this counts as not accepted; for example, a cached 1 is below
        /// 2, so PostInit checks the store.
        /// </summary>
        private const short CurrentPolicyVersion = 2;
        private short _lastPolicyVersionAccepted;

        public PrivacyAndTOSViewModel(INavigationService navigationService, IEntityStore<PolicyAcceptance> acceptanceStore) : base(navigationService)
        {
            _acceptanceStore = acceptanceStore;
            _appSettings = GlobalSettings.AppSettings;
            // An empty Guid user id is what marks a new user; this is fixed at construction.
            IsNewUser = _appSettings.UserAccount.UserId == Guid.Empty;
            _lastPolicyVersionAccepted = _appSettings.LastPolicyVersionAccepted;
        }

        public async Task PostInit()
        {
            if (_lastPolicyVersionAccepted < CurrentPolicyVersion) {
				// ConfigureAwait(false) means the settings write and the IsCurrentTermsAccepted
				// assignment below may run off the calling context. ToEnumerable turns the loaded
				// observable into a list.
				var acceptances = (await _acceptanceStore.LoadAllAsync().ConfigureAwait(false))
	                                        .ToEnumerable()
	                                        .ToList();
                // Takes the record with the highest AppVersion, not the latest AcceptedOn.
                var lastAcceptance = acceptances.OrderByDescending(a => a.AppVersion).FirstOrDefault();
                // With no stored records, the cached version stays as it is and the terms remain
                // unaccepted.
                if (lastAcceptance != null) {
                    _lastPolicyVersionAccepted = lastAcceptance.VersionAccepted;
                    _appSettings.LastPolicyVersionAccepted = _lastPolicyVersionAccepted;
                }
                IsCurrentTermsAccepted = _lastPolicyVersionAccepted >= CurrentPolicyVersion;
			} else {
				IsCurrentTermsAccepted = true;
			}
        }

        public RelayCommand AcceptPoliciesCommand
        {
            get {
                // A new command is built on every get, and AcceptPolicies' task is not awaited by
                // it.
                return new RelayCommand(() => AcceptPolicies());
            }
        }

        public async Task AcceptPolicies()
        {
            var appInfo = GlobalServices.DeviceInfoService;
            var acceptance = new PolicyAcceptance
            {
                UserId = _appSettings.UserAccount.UserId,
                VersionAccepted = CurrentPolicyVersion,
                AppVersion = appInfo.AppVersion,
                AcceptedOn = DateTime.Now,
                Device = appInfo.Model,
                OS = appInfo.OS,
                OSVersion = appInfo.OSVersion,
                Manufacturer = appInfo.Manufacturer
            };
            await _acceptanceStore.SaveAsync(acceptance);
            // The version accepted is kept, so what reads LastPolicyVersionAccepted sees it.
            _appSettings.LastPolicyVersionAccepted = _lastPolicyVersionAccepted = CurrentPolicyVersion;
            // Listeners of this string key hear of the acceptance too, so it must match on both sides.
            Messenger.Default.Send("PoliciesAcceptedMessageKey");
        }

        public bool IsNewUser { get; }
        public bool IsCurrentTermsAccepted { get; private set; }
    }
}
