/*
 * Adds string and sequence helpers: ForEach runs an action on every item in order, and
 * RemoveDiacritics strips accents by decomposing the text, dropping its non-spacing marks and
 * recomposing what is left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WindowsFormsApplication13
{
    internal static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Returns the text without its accents, so "É" becomes "E".
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            // FormD splits "é" into "e" plus a combining accent, which is the mark the filter
            // below drops.
            string decomposed = text.Normalize(NormalizationForm.FormD);
            return new string(decomposed.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                .Normalize(NormalizationForm.FormC);
        }
    }
}
