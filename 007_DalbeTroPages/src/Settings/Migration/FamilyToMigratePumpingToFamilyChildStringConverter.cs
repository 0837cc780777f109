/*
 * Turns a bound Family into a display label: its name, a localized owned-or-member marker between
 * asterisks, then the active children in parentheses on a new line. Any value that is not a Family
 * is returned unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.Migration;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Migration
{
    public class FamilyToMigratePumpingToFamilyChildStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var family = value as Family;
            if (family == null)
            {
                return value;
            }
            // If MemberOfShares is null or has no entry for this family, shareSettings stays null
            // and every child falls back to its Name.
            var shareSettings = GlobalSettings.AppSettings.ShareSettings.MemberOfShares?.FirstOrDefault(s => s.FamilyId == family.FamilyId);
            
            // Inactive children are skipped, so a family with no active children ends in "()".
            var children = string.Join(", ", family.Children.Where(c => !c.IsInactive).Select(c =>
            {
                return shareSettings?.MemberShareSettings?.ChildSettings?.FirstOrDefault(cSettings => cSettings.ChildId == c.ChildId)?.NickName
                       ?? c.Name;
            }));
            // When OwnerOfFamily is null, the member label is used.
            if (GlobalSettings.AppSettings.OwnerOfFamily?.FamilyId == family.FamilyId)
            {
                return $"{family.Name} *{Locale_MigrateUnassignedPumpingToFamily.Owned_FamilyLabel}*{Environment.NewLine}({children})";
            }
            return $"{family.Name} *{Locale_MigrateUnassignedPumpingToFamily.MemberOf_FamilyLabel}*{Environment.NewLine}({children})";

        }
        /// <summary>
        /// The conversion is one-way only, so a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
