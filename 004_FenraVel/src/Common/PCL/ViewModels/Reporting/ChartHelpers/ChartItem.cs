/*
 * Holds one chart point: its axis label, its numeric value and its day.
 */
using System;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers
{
    public class ChartItem
    {
        public string Category { get; set; }

        public decimal Value { get; set; }

        public DateTime Date { get; set; }
    }
}
