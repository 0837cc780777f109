/*
 * Formats dates and times in the device's short-date and time styles, and with a short or long day
 * of week; RefreshProviders takes no arguments.
 */
using System;

namespace FenraVel.Common.PCL.Contracts.Services.LocaleDateTime
{
    public interface ILocaleDateTimeService
    {
        string ConvertToDeviceShortDateFormat(DateTime inputDateTime);

        string ConvertToDeviceTimeFormat(DateTime inputDateTime);

        string DateToStringShortWithDayOfWeek(DateTime inputDateTime, bool useShortDayOfWeek);

        void RefreshProviders();
    }
}
