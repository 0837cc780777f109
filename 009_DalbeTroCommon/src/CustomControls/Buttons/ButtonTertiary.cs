/*
 * Preset tertiary button whose text and fill colours follow the tertiary theme resource keys,
 * recolouring on a theme swap, and whose caption keeps its case.
 */
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.Buttons
{
    public class ButtonTertiary : cButton
    {
        public ButtonTertiary()
        {
            this.SetDynamicResource(TextColorProperty, "ColorTertiaryLabel");
            this.SetDynamicResource(BackgroundColorProperty, "ColorTertiaryFill");
            TextTransform = TextTransform.None;
        }
    }
}
