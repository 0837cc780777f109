using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cWebView : Xamarin.Forms.WebView
    {
        public cWebView()
        {


        }
    }
}
