/*
 * Builds a display label for a NailClipping from its method flags. It lists Filed before Clipped
 * and puts ", " between them only when both are set. No flags give an empty string, and values
 * that are not a NailClipping are returned unchanged.
 */
using System;
using FenraVel.Models.BabyCare;
using System.Text;
using Xamarin.Forms;
using FenraVel.Resx.BabyCare.NailClipping;

namespace DalbeTro.Common.Resources.Converters
{
    public class NailClippingMethodToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var nailClipping = (value as NailClipping);
            if (nailClipping == null)
            {
                return value;
            }
            var build = new StringBuilder();
            if (nailClipping.IsClippingMethodFiled)
            {
                build.Append(Locale_NailClipping.Method_Filed_Label);
                // The separator is added only when a second label will follow, so no trimming is
                // needed at the end.
                if (nailClipping.IsClippingMethodClipped)
                {
                    build.Append(", ");
                }
            }
            if (nailClipping.IsClippingMethodClipped)
            {
                build.Append(Locale_NailClipping.Method_Clipped_Label);
            }
            
            return build.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
