/*
 * Carries the request code, the result code and the Intent of an activity result together as one
 * object; the constructor fills all three.
 */
using Android.App;
using Android.Content;

namespace DalbeTro.Android
{
    public class OnActivityResultCompleteMessage
    {
        public int RequestCode { get; set; }
        public Result ResultCode { get; set; }
        public Intent Data { get; set; }

        public OnActivityResultCompleteMessage(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }
    }
}
