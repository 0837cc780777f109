/*
 * Three Xamarin.Forms value converters turn a Transfer into display text: a from-to location
 * route, a short bulk-or-individual type label, and the expiration adjustment in months. Each
 * returns any value that is not a Transfer unchanged, and each ConvertBack throws, so they only
 * work for one-way bindings.
 */
using System;
using System.Globalization;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Models.MilkBank;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Resx.MilkBank;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
    public class TransferToFromLocationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Transfer transfer)
            {
                // Both locations go through the same enum-to-text helper and are joined with " >
                // ", so a transfer reads as "From > To".
                return EnumHelpers.InventoryLocationEnumToString(transfer.TransferFromLocation) + " > " + EnumHelpers.InventoryLocationEnumToString(transfer.TransferToLocation);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TransferToInventoryTypeShortStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Transfer transfer)
            {
                // A transfer is labelled bulk if it has any partial items or if any full item's
                // display type is Bulk. It is labelled individual only when there are no partial
                // items and every full item has another type, which includes empty lists.
                if (transfer.PartialInventoryItems.Count > 0 || transfer.FullInventoryItems.Any(i => i.InventoryItemForDisplay.Type == InventoryTypeEnum.Bulk))
                {
                    return Locale_MilkBank_TransferHistory.TransferType_Bulk_ShortLabel;
                }

                return Locale_MilkBank_TransferHistory.TransferType_Individual_ShortLabel;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TransferToFormattedAdjustmentMonthsStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Transfer transfer)
            {
                // A zero adjustment shows a dash rather than a zero month count.
                if (transfer.ExpirationAdjustmentMonths == 0)
                {
                    return "-";
                }
                else
                {
                    // The "0.##" format shows at most two decimals and drops trailing zeros, so an
                    // adjustment of 3 reads as "3" followed by the localized months label.
                    return $"{transfer.ExpirationAdjustmentMonths:0.##} {Locale_MilkBank_Shared.Months_Label}";
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
