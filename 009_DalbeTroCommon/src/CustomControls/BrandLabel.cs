/*
 * A cLabel that sets a fixed brand font family on every platform except Android, where the
 * inherited font stays.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class BrandLabel : cLabel
    {
        public BrandLabel() : base()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                FontFamily = "Segoe Print";
            }
        }
    }
}
