/*
 * An HTML label that resets its height request whenever its width changes. It measures at that
 * width with unlimited height, so the whole content fits.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class cHtmlLabel : LabelHtml.Forms.Plugin.Abstractions.HtmlLabel
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Width))
                HeightRequest = Measure(Width, double.PositiveInfinity).Request.Height;
        }
    }
}
