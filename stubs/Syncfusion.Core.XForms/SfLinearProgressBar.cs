// Stand-in for Syncfusion's SfLinearProgressBar (Syncfusion.Core.XForms, not served here): the app
// only derives from it, so it is a plain ProgressBar.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public class SfLinearProgressBar : Xamarin.Forms.ProgressBar
    {
    }
}
