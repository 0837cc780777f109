/*
 * Plain data holder pairing a date and a double value with three settable strings; it contains no
 * logic.
 */
using System;

namespace DalbeTro.Pages.Reporting.Health
{
    public class ChartDataObject
    {
        public DateTime Date { get; set; }
        public Double Value { get; set; }
        public String AgeFormatted { get; set; }
        public String ScaleSuffix { get; set; }
        public String FormattedValue { get; set; }
    }
}
