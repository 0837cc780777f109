/*
 * Adds a bindable ShowArrow flag, false by default and bound two-way, to the Xamarin.Forms view
 * cell.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cViewCell : ViewCell
    {
        public static readonly BindableProperty ShowArrowProperty = BindableProperty.Create(nameof(ShowArrow), typeof(bool), typeof(cTextCell), default(bool), BindingMode.TwoWay, null);
        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }
    }
}
