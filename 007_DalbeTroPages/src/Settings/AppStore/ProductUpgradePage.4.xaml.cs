using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradePage : cBasePage
    {
        /// <summary>
        /// Called by the copy items and review panels once an expander or review has opened or
        /// closed: the page lays its views out again so the grown or shrunk panel gets its height.
        /// </summary>
        public void ResizeViewsForBugFix()
        {
            (Content as Layout)?.ForceLayout();
            ForceLayout();
        }
    }
}
