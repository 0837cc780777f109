/*
 * Subclasses Syncfusion's SfLinearProgressBar without adding any behaviour of its own.
 */
using Syncfusion.XForms.ProgressBar;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cProgressBar : SfLinearProgressBar
    {
        public cProgressBar()
        {

        }
    }
}
