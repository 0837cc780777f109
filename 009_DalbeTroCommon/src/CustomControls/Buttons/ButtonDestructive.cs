/*
 * Preset button whose text and fill colours follow the destructive theme resource keys, so a theme
 * swap recolours it, and whose caption keeps its case.
 */
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.Buttons
{
    public class ButtonDestructive : cButton
    {
        public ButtonDestructive()
        {
            this.SetDynamicResource(TextColorProperty, "ColorTextOnDestructive");
            this.SetDynamicResource(BackgroundColorProperty, "ColorDestructiveFill");
            TextTransform = TextTransform.None;
        }
    }
}
