/*
 * Switch whose on-color on iOS follows the "ColorPrimary" dynamic resource, so theme changes
 * update it.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cSwitch : Xamarin.Forms.Switch
    {
        public cSwitch()
        {
            if (Device.RuntimePlatform == Device.iOS)
                this.SetDynamicResource(Switch.OnColorProperty, "ColorPrimary");
        }
    }
}
