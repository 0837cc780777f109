// Stand-in for Google Sign-In (Android.Gms.Auth.Api.SignIn) with Play services tasks (Android.Gms.Tasks,
// Android.Gms.Common.Apis): the sign-in screen signs in the account named by the DALBETRO_ACCOUNT
// environment variable, and is canceled when it is unset.
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : Android.Runtime.IJavaObject
    {
        void OnComplete(Task task);
    }

    /// <summary>A Play services task: succeeded with a result, failed with an exception, or canceled.</summary>
    public class Task : Java.Lang.Object
    {
        Task(Java.Lang.Object result, Exception exception, bool canceled) { Result = result; Exception = exception; IsCanceled = canceled; }

        public Java.Lang.Object Result { get; }
        public Exception Exception { get; }
        public bool IsCanceled { get; }
        /// <summary>
        /// Always true in this stub, because every task here is built already finished; a Play
        /// services task reports false until its work ends.
        /// </summary>
        public bool IsComplete => true;
        public bool IsSuccessful => Exception == null && !IsCanceled;

        /// <summary>Tells the listener on the main thread that the task is complete.</summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this));
            return this;
        }

        internal static Task FromResult(Java.Lang.Object result) => new Task(result, null, false);
        internal static Task FromException(Exception exception) => new Task(null, exception, false);
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException : Exception
    {
        public ApiException(int statusCode, string message) : base(statusCode + ": " + message) { StatusCode = statusCode; }
        public int StatusCode { get; }
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    using Android.Gms.Common.Apis;
    using Android.Gms.Tasks;

    public static class GoogleSignInStatusCodes
    {
        public const int SignInFailed = 12500;
        public const int SignInCancelled = 12501;
    }

    public class GoogleSignInOptions : Java.Lang.Object
    {
        GoogleSignInOptions(bool requestEmail, string serverClientId) { RequestsEmail = requestEmail; ServerClientId = serverClientId; }

        public static GoogleSignInOptions DefaultSignIn => new GoogleSignInOptions(false, null);
        internal bool RequestsEmail { get; }
        internal string ServerClientId { get; }

        public class Builder : Java.Lang.Object
        {
            bool _email;
            string _serverClientId;
            public Builder(GoogleSignInOptions options) { _email = options.RequestsEmail; _serverClientId = options.ServerClientId; }
            public Builder RequestEmail() { _email = true; return this; }
            public Builder RequestIdToken(string serverClientId) { _serverClientId = serverClientId; return this; }
            public GoogleSignInOptions Build() => new GoogleSignInOptions(_email, _serverClientId);
        }
    }

    /// <summary>A signed-in account, named by its e-mail address (given.family@host gives the names).</summary>
    public class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string email, string idToken)
        {
            Email = email;
            IdToken = idToken;
            // In this stub the names come from splitting the address, while the real account takes
            // them from the Google profile.
            var parts = email.Split('@')[0].Split(new[] { '.', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            GivenName = parts.Length > 0 ? Capitalize(parts[0]) : email;
            FamilyName = parts.Length > 1 ? Capitalize(parts[parts.Length - 1]) : string.Empty;
        }

        public string Email { get; }
        public string GivenName { get; }
        public string FamilyName { get; }
        public string IdToken { get; }

        static string Capitalize(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    public class GoogleSignInClient : Java.Lang.Object
    {
        internal const string AccountExtra = "googleSignInAccount";
        internal const string IdTokenExtra = "googleSignInIdToken";
        readonly GoogleSignInOptions _options;

        internal GoogleSignInClient(GoogleSignInOptions options) { _options = options; }

        /// <summary>
        /// The sign-in screen: started for a result, it returns Ok with the account of DALBETRO_ACCOUNT, or
        /// Canceled when that variable is unset.
        /// </summary>
        public Intent SignInIntent => new Intent("com.google.android.gms.auth.GOOGLE_SIGN_IN") { Screen = SignIn };

        /// <summary>
        /// In this stub the account is read from an environment variable, whereas the real sign-in
        /// screen shows the Google account chooser.
        /// </summary>
        Tuple<Result, Intent> SignIn()
        {
            var account = Environment.GetEnvironmentVariable("DALBETRO_ACCOUNT");
            if (string.IsNullOrWhiteSpace(account))
                return Tuple.Create(Result.Canceled, new Intent());
            var data = new Intent();
            data.PutExtra(AccountExtra, account.Trim());
            data.PutExtra(IdTokenExtra, IdToken(account.Trim(), _options.ServerClientId));
            return Tuple.Create(Result.Ok, data);
        }

        /// <summary>An unsigned token naming the account and the server it is meant for.</summary>
        static string IdToken(string email, string audience)
        {
            string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var escaped = email.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // The token is unsigned (alg none) in this stub, unlike Google, which issues signed ID
            // tokens.
            return Encode("{\"alg\":\"none\"}") + "." + Encode($"{{\"iss\":\"stand-in\",\"aud\":\"{audience}\",\"email\":\"{escaped}\"}}") + ".";
        }

        /// <summary>
        /// Completes at once without signing anything out, whereas the real client clears the
        /// signed-in account.
        /// </summary>
        public System.Threading.Tasks.Task SignOutAsync() => System.Threading.Tasks.Task.CompletedTask;
    }

    public static class GoogleSignIn
    {
        public static GoogleSignInClient GetClient(Context context, GoogleSignInOptions options) => new GoogleSignInClient(options);

        /// <summary>The account the sign-in screen returned, or a failure with SignInCancelled.</summary>
        public static Task GetSignedInAccountFromIntent(Intent data)
        {
            var email = data?.GetStringExtra(GoogleSignInClient.AccountExtra);
            if (string.IsNullOrEmpty(email))
                return Task.FromException(new ApiException(GoogleSignInStatusCodes.SignInCancelled, "Sign in was canceled."));
            return Task.FromResult(new GoogleSignInAccount(email, data.GetStringExtra(GoogleSignInClient.IdTokenExtra)));
        }
    }
}
