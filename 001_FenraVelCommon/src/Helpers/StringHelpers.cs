/*
 * Provides small string utilities for splitting resource text on "++" and for culture-aware
 * matching and counting that ignores case by default.
 */
using System.Collections.Generic;

namespace FenraVel.Common.Helpers
{
    public static class StringHelpers
    {
        /// <summary>
        /// Empty pieces are dropped, so "a++b++++c" yields a, b and c.
        /// </summary>
        public static IList<string> ExtractListFromDelimetedResx(this string resxString) =>
            resxString.Split(new[] {"++"}, System.StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// A null text returns false. Callers may pass a different comparison to replace the
        /// default, which is culture-aware and case-insensitive.
        /// </summary>
        public static bool CaseInsensitiveContains(this string text, string value,
            System.StringComparison stringComparison = System.StringComparison.CurrentCultureIgnoreCase) =>
            text != null && text.IndexOf(value, stringComparison) >= 0;

        public static int CountOccurrenceInString(string stringToSearchIn, string stringToSearchFor)
        {
            int retval = 0;
            int index = 0;

            if (
                string.IsNullOrWhiteSpace(stringToSearchIn) ||
                string.IsNullOrWhiteSpace(stringToSearchFor)
                )
            {
                return retval;
            }

            // Jumping past each match counts non-overlapping hits, so searching "aaaa" for "aa"
            // gives 2. Null or whitespace-only inputs give 0.
            while ((index = stringToSearchIn.IndexOf(stringToSearchFor, index, System.StringComparison.CurrentCultureIgnoreCase)) != -1)
            {
                index += stringToSearchFor.Length;
                retval++;
            }

            return retval;
        }
    }
}
