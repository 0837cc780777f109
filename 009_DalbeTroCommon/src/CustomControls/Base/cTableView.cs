/*
 * TableView subclass with an empty constructor that adds nothing to the base control.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cTableView : Xamarin.Forms.TableView
    {
        public cTableView()
        {
        }
    }
}
