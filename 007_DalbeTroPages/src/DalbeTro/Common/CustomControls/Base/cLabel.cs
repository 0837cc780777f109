/*
 * A Label whose constructor sets its font family to the shared primary font constant.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cLabel : Label
    {
        public cLabel()
        {
            this.FontFamily = FenraVel.Common.Services.GlobalConstants.FontNames.Primary;
        }
    }
}
