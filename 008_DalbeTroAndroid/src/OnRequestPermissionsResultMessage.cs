/*
 * Packs a permission request code, the permission names and their grant results into one object
 * that can be passed as a single message; the constructor only copies its three arguments into
 * settable properties.
 */
using Android.Content.PM;

namespace DalbeTro.Android
{
    /// <summary>
    /// Carries the arguments of a runtime permission result.
    /// </summary>
    public class OnRequestPermissionsResultMessage
    {
        public int RequestCode { get; set; }
        public string[] Permissions { get; set; }
        public Permission[] GrantResults { get; set; }

        public OnRequestPermissionsResultMessage(int requestCode, string[] permissions, Permission[] grantResults)
        {
            RequestCode = requestCode;
            Permissions = permissions;
            GrantResults = grantResults;
        }
    }
}
