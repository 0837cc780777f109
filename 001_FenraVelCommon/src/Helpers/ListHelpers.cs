/*
 * Joins list items into display strings and computes an average or median for decimal or int
 * sequences. The int overloads convert to decimal so halves are kept. CalcAvgOrMed applies the
 * same rounding rule to both results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.Common.Helpers
{
    public static class ListHelpers
    {
        /// <summary>
        /// A null or empty list gives an empty string. The separator goes only between items, so
        /// [1, 2, 3] becomes "1, 2, 3" with no trailing comma.
        /// </summary>
        public static string ListToCommaSeperatedString(this IList list)
        {
            if (list != null && list.Count > 0)
            {
                var sb = new StringBuilder();
                for (var i = 0; i < list.Count; i++)
                {
                    sb.Append(list[i].ToString());

                    if (i != list.Count - 1)
                        sb.Append(", ");
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Joins the same way using Environment.NewLine. With withBullet, every item is prefixed
        /// with "• ", and no line break follows the last item.
        /// </summary>
        public static string ListToLineBreakSeperatedString(IList list, bool withBullet = false)
        {
            if (list != null && list.Count > 0)
            {
                var sb = new StringBuilder();
                for (var i = 0; i < list.Count; i++)
                {
                    if (withBullet)
                        sb.Append($"• {list[i]}");
                    else
                        sb.Append(list[i]);
                    if (i != list.Count - 1)
                        sb.Append(Environment.NewLine);
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Sorts a copy and takes the middle element, or the mean of the two middle elements when
        /// the count is even. For example, {4,1,3,2} sorts to {1,2,3,4}, middleIndex is 1, and the
        /// result is (2+3)/2 = 2.5; {5,1,3} gives 3. An empty sequence throws.
        /// </summary>
        public static decimal Median(this IEnumerable<decimal> source)
        {
            var data = source.ToList();
            var count = data.Count;
            if (count == 0)
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }
            var middleIndex = (count - 1) / 2;
            var orderedData = data.OrderBy(n => n).ToList();
            var result = orderedData.ElementAt(middleIndex);
            if (count % 2 == 0) 
                result = (result + orderedData.ElementAt(middleIndex + 1)) / 2;

            return result;
        }

        public static decimal Median(this IEnumerable<int> source)
        {
            var data = source.ToList();
            var count = data.Count;
            if (count == 0)
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }
            var middleIndex = (count - 1) / 2;
            var orderedData = data.OrderBy(n => n).ToList();
            // The cast happens before averaging, so {1,2} yields 1.5 instead of an integer 1.
            var result = (decimal) orderedData.ElementAt(middleIndex);
            if (count % 2 == 0)
                result = (result + orderedData.ElementAt(middleIndex + 1)) / 2;

            return result;
        }

        /// <summary>
        /// Empty input returns 0 instead of throwing. Any method other than Average falls through
        /// to the median.
        /// </summary>
        public static decimal CalcAvgOrMed(this IEnumerable<decimal> list, CalculationMethodEnum calculationMethod)
        {
            var enumerable = list.ToList();
            if (!enumerable.Any())
                return 0;

            if (calculationMethod == CalculationMethodEnum.Average)
                return Round(enumerable.Average());

            return Round(enumerable.Median());
        }

        public static decimal CalcAvgOrMed(this IEnumerable<int> list, CalculationMethodEnum calculationMethod)
        {
            return list.Select(i => (decimal)i).CalcAvgOrMed(calculationMethod);
        }

        /// <summary>
        /// Values above 5 round to a whole number and all others to one decimal, using Math.Round's
        /// default banker's rounding: 7.5 becomes 8, 6.5 becomes 6, and 2.25 becomes 2.2.
        /// </summary>
        private static decimal Round(decimal value)
        {
            if (value > 5)
                return Math.Round(value, 0);

            return Math.Round(value, 1);
        }
    }
}
