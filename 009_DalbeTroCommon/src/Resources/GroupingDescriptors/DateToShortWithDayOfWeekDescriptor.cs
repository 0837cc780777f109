/*
 * Supplies a grouping key made of the short date with day of week, taken from OccurredDate. Items
 * dated the same day share a key and so fall into one group.
 */
using System;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Helpers;
using FenraVel.ViewModels.Base;
using FenraVel.Models.Base;

namespace DalbeTro.Common.Resources.GroupingDescriptors
{
    public class DateToShortWithDayOfWeekDescriptor : IGroupingDescriptor
    {
        public Func<object, object> KeyExtractor { get { return _keyExtractor; } }
        private static readonly Func<object, object> _keyExtractor = (a) =>
        {
            // History items carry their date on the wrapped Activity rather than on themselves.
            var activityHistoryItem = a as ActivityHistoryItem;
            if (activityHistoryItem != null)
            {
                return DateHelpers.DateToStringShortWithDayOfWeek(activityHistoryItem.Activity.OccurredDate, true);
            }

            // Anything that is not a history item must be a BaseDataActivity; the direct cast
            // throws for any other type.
            var baseDataObject = (BaseDataActivity)a;
            return DateHelpers.DateToStringShortWithDayOfWeek(baseDataObject.OccurredDate, true);
        };
    }
}
