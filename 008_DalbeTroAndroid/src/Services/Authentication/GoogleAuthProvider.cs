/*
 * Signs a user in with Google on Android and hands the outcome back as a task. Authenticate
 * creates a TaskCompletionSource, subscribes to activity-result messages on the default MVVM Light
 * messenger, and starts the Google sign-in intent from the main activity on a background thread.
 * When a message with the matching request code arrives, ProcessAuthResult unsubscribes and reads
 * the account from the intent data. HandleSignInResult then completes the task as a success, a
 * cancellation or a failed AuthResult. Disconnect clears the stored completion source, so any
 * later completion attempt is skipped by the null-conditional calls.
 */
using Android.Gms.Auth.Api.SignIn;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Authentication;
using System;
using System.Threading.Tasks;

namespace DalbeTro.Android.Services.Authentication
{
    public class GoogleAuthProvider : IAuthProvider
    {
        /// <summary>
        /// Passed to StartActivityForResult and compared in ProcessAuthResult to pick this
        /// provider's result out of every activity result broadcast through the messenger.
        /// </summary>
        private const int RC_SIGN_IN = 9001;

        private readonly global::Android.Content.Context _context;
        private readonly Func<MainActivity> _mainActivityFunc;

        public AuthProviderTypeEnum ProviderType => AuthProviderTypeEnum.Google;

        public GoogleAuthProvider(global::Android.Content.Context context, Func<MainActivity> mainActivityFunc)
        {
            _context = context;
            _mainActivityFunc = mainActivityFunc;
        }

        /// <summary>
        /// Shared by Authenticate and the result handlers; each Authenticate call replaces it, so
        /// only the newest call's task can receive the result.
        /// </summary>
        private TaskCompletionSource<AuthResult> _tcs;
        public Task<AuthResult> Authenticate()
        {
            _tcs = new TaskCompletionSource<AuthResult>();

            // subscribe to incoming messages
            Messenger.Default.Register<OnActivityResultCompleteMessage>(this, ProcessAuthResult);

            // Errors while building the client or starting the activity fault the returned task
            // instead of being thrown to the caller of Authenticate.
            Task.Run(() =>
            {
                try
                {
                    var intent = GetGoogleSignInClient().SignInIntent;
                    _mainActivityFunc.Invoke().StartActivityForResult(intent, RC_SIGN_IN);
                }
                catch
                (Exception e)
                {
                    _tcs?.TrySetException(e);
                }
            });

            return _tcs.Task;
        }

        public async Task<bool> SignOut()
        {
            await GetGoogleSignInClient().SignOutAsync();
            return true;
        }

        private GoogleSignInClient GetGoogleSignInClient()
        {
            // This id is passed to RequestIdToken, so the IdToken later stored in AuthResult.Token
            // is requested for this web client id.
            var serverClientId = _context.Resources.GetString(Resource.String.ra_default_web_client_id);

            var googleSignInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
            .RequestEmail()
            .RequestIdToken(serverClientId)
            .Build();

            return GoogleSignIn.GetClient(_context.ApplicationContext, googleSignInOptions);
        }

        #region Authentication Supporting Methods

        private void ProcessAuthResult(OnActivityResultCompleteMessage message)
        {
            // Non-matching request codes leave the subscription in place, so a later matching
            // message is still handled.
            if (message.RequestCode != RC_SIGN_IN)
                return; // not our message, client will handle

            // we have processed this message, lets unsubscribe from messaging
            Messenger.Default.Unregister<OnActivityResultCompleteMessage>(this);

            try
            {
                var task = GoogleSignIn.GetSignedInAccountFromIntent(message.Data);
                HandleSignInResult(task);
            }
            catch (Exception e)
            {
                _tcs?.TrySetException(e);
            }

            // Runs even after HandleSignInResult has already cleared the source; it also clears it
            // after the exception path has faulted the task.
            Disconnect();
        }

        private void HandleSignInResult(global::Android.Gms.Tasks.Task task)
        {
            int statusCode = 0;
            string errorMessage = string.Empty;

            var authResult = new AuthResult(AuthProviderTypeEnum.Google);

            try
            {
                if (task.IsSuccessful)
                {
                    // A successful task whose result is not a GoogleSignInAccount falls through to
                    // the cancellation check and then to the failure path.
                    if (task.Result is GoogleSignInAccount result)
                    {
                        authResult.IsSuccess = true;
                        authResult.Token = result.IdToken;
                        authResult.AuthProfile = new AuthProfile
                        {
                            FirstName = result.GivenName,
                            Lastname = result.FamilyName,
                            Email = result.Email
                        };

                        _tcs?.TrySetResult(authResult);
                        Disconnect();
                        return;
                    }
                }

                // A cancelled task and an ApiException with SignInCancelled both complete the task
                // as cancelled rather than as a failed result.
                if (task.IsCanceled || (
                    task.Exception is global::Android.Gms.Common.Apis.ApiException apEx
                    && apEx.StatusCode == GoogleSignInStatusCodes.SignInCancelled))
                {
                    _tcs?.TrySetCanceled();
                    Disconnect();
                    return;
                }
            }
            catch (global::Android.Gms.Common.Apis.ApiException apiEx)
            {
                statusCode = apiEx.StatusCode;
                errorMessage = apiEx.InnerException?.Message ?? apiEx.Message;
            }
            catch (Exception ex)
            {
                statusCode = -9999;
                errorMessage = ex.InnerException?.Message ?? ex.Message;
            }

            // Also reached when nothing was thrown. Then statusCode stays 0 and the details hold
            // only the task's exception text: a failed task whose exception message is "X" yields
            // Status Code: 0 and Details:X.
            authResult.IsSuccess = false;
            errorMessage += task?.Exception?.Message ?? task?.Exception?.ToString();
            authResult.Exception = new ApplicationException("Sign in was unsuccessful."
            + Environment.NewLine
            + Environment.NewLine + " Status Code: " + statusCode
            + Environment.NewLine + " Details:" + errorMessage);

            // Failures complete with a result instead of a faulted task, so callers must check
            // IsSuccess and Exception.
            _tcs?.TrySetResult(authResult);
            Disconnect();
        }

        #endregion


        private void Disconnect()
        {
            _tcs = null;
        }
    }
}
