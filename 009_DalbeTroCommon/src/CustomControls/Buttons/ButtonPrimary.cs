/*
 * Preset primary button: its text colour, gradient background brush and shadow colour follow theme
 * resource keys at runtime, and its shadow is switched on.
 */
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.Buttons
{
    public class ButtonPrimary : cButton
    {

        public ButtonPrimary()
        {
            this.SetDynamicResource(TextColorProperty, "ColorTextOnPrimary");
            this.SetDynamicResource(BackgroundProperty, "GradientBrushPrimary");
            this.SetDynamicResource(ShadowColorProperty, "ColorPrimaryShadow");
            this.HasShadow = true;
        }
    }
}
