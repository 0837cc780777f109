/*
 * Base for stat summaries, tagging each with its menu item, plus a chart point type pairing a date
 * with an amount.
 */
using System;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base
{
    public class DailyStatChartItem
    {
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
    }

    public class StatSummaryItem : CustomModelBase
    {
        public ValidMenuItems ActivityMenuItem { get; protected set; }

        protected decimal Round(decimal value)
        {
            // Values above 5 round to whole numbers, others keep one decimal: 7.46 becomes 7, 4.46
            // becomes 4.5, and exactly 5 takes the one-decimal branch.
            return value > 5 ? Math.Round(value, 0) : Math.Round(value, 1);
        }
    }
}
