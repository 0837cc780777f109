/*
 * Signs a user in by starting a login activity for a result and then waiting for the matching
 * activity result message. Authenticate creates a task completion source, registers for result
 * messages, launches the intent off the calling thread and returns the pending task.
 * ProcessAuthResult later completes that task with a profile, or cancels it when the result is not
 * OK or has no token. The two methods share the completion source, and registration comes before
 * the launch so the handler is in place before any result can arrive.
 */
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Authentication;
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace DalbeTro.Android.Services.Authentication
{
    /// <summary>
    /// Facebook sign-in through the Facebook login screen, started for a result on the main
    /// activity; the screen answers with the access token and the profile in the result's extras.
    /// </summary>
    public class FacebookAuthProvider : IAuthProvider
    {
        /// <summary>
        /// Request code sent with the login intent; only result messages that carry this same code
        /// are handled.
        /// </summary>
        private const int RC_SIGN_IN = 64206;
        private const string LoginAction = "com.facebook.login.LOGIN";
        public const string AccessTokenExtra = "access_token";
        public const string FirstNameExtra = "first_name";
        public const string LastNameExtra = "last_name";
        public const string EmailExtra = "email";

        private readonly Func<MainActivity> _mainActivityFunc;
        private TaskCompletionSource<AuthResult> _tcs;

        public AuthProviderTypeEnum ProviderType => AuthProviderTypeEnum.Facebook;

        public FacebookAuthProvider(Func<MainActivity> mainActivityFunc)
        {
            _mainActivityFunc = mainActivityFunc;
        }

        public Task<AuthResult> Authenticate()
        {
            _tcs = new TaskCompletionSource<AuthResult>();

            Messenger.Default.Register<OnActivityResultCompleteMessage>(this, ProcessAuthResult);

            Task.Run(() =>
            {
                try
                {
                    var intent = new Intent(LoginAction);
                    intent.PutExtra("scope", "public_profile,email");
                    _mainActivityFunc.Invoke().StartActivityForResult(intent, RC_SIGN_IN);
                }
                catch (Exception e)
                {
                    // The launch runs on a pool thread, so a failure there faults the returned
                    // task instead of throwing to the caller of Authenticate.
                    _tcs?.TrySetException(e);
                }
            });

            return _tcs.Task;
        }

        public Task<bool> SignOut()
        {
            // The token lives only in the result of the last sign-in; nothing is kept to clear.
            return Task.FromResult(true);
        }

        private void ProcessAuthResult(OnActivityResultCompleteMessage message)
        {
            if (message.RequestCode != RC_SIGN_IN)
                return; // not our message, client will handle

            // Unregisters on the first matching result, so later results with this code are
            // ignored until Authenticate runs again.
            Messenger.Default.Unregister<OnActivityResultCompleteMessage>(this);

            var token = message.Data?.GetStringExtra(AccessTokenExtra);
            // A non-OK result, or a token that is missing or empty, cancels the task rather than
            // faulting it, so callers see a cancelled sign-in.
            if (message.ResultCode != Result.Ok || string.IsNullOrEmpty(token))
            {
                _tcs?.TrySetCanceled();
                _tcs = null;
                return;
            }

            var authResult = new AuthResult(AuthProviderTypeEnum.Facebook)
            {
                IsSuccess = true,
                Token = token,
                AuthProfile = new AuthProfile
                {
                    FirstName = message.Data.GetStringExtra(FirstNameExtra),
                    Lastname = message.Data.GetStringExtra(LastNameExtra),
                    Email = message.Data.GetStringExtra(EmailExtra)
                }
            };
            _tcs?.TrySetResult(authResult);
            _tcs = null;
        }
    }
}
