/*
 * Extends the Xamarin.Forms text cell with a theme-driven text color and a bindable ShowArrow flag
 * that defaults to false.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cTextCell : TextCell
    {
        public cTextCell()
        {
            // A dynamic resource keeps the color in step whenever the TextEditColor entry is
            // replaced at runtime.
            SetDynamicResource(TextColorProperty, "TextEditColor");
        }
        public static readonly BindableProperty ShowArrowProperty = BindableProperty.Create(nameof(ShowArrow), typeof(bool), typeof(cTextCell), default(bool), BindingMode.TwoWay, null );
        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }
    }
}
