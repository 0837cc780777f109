/*
 * A page that shows the given URL in a WebView filling the whole page, with padding set to zero.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class BrowserPage : cBasePage
    {
        public BrowserPage(string url)
        {
            Padding = 0;

            Content = new WebView()
            {
                Source = url
            };
        }
    }
}
