/*
 * Formats a Color as "#AARRGGBB", the order Color.FromHex reads. Each channel is scaled to 0-255
 * and truncated, so 0.5 becomes 127, written "7F".
 */
using Xamarin.Forms;

namespace DalbeTro.Common.Resources.Extensions
{
    public static class XFormsExtensionMethods
    {
        public static string ToHex(this Color color)
        {
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            return $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
        }
    }
}
