using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SyvoVex.Services; 

namespace SyvoVex.Services.Classes.Extensions
{
    public static class GenericCollectionExtensions
    {
        public static IEnumerable<T> OrderByAlphaNumeric<T>(this IEnumerable<T> source, Func<T, string> selector)
        {
            if (source == null || selector == null)
            {
                return null;
            }

            // Materialize the source to prevent double-enumeration on potentially expensive sources
            var list = source.ToList();

            // Identify the maximum length of numeric substrings to safely pad them.
            int maxNumberLength = list.SelectMany(i => Regex.Matches(selector(i) ?? string.Empty, "\\d+")
                                .Cast<Match>()
                                .Select(m => (int?)m.Value.Length)).Max().GetValueOrDefault();

            return list.OrderBy(i => Regex.Replace(selector(i) ?? string.Empty, "\\d+", m => m.Value.PadLeft(maxNumberLength, '0'), RegexOptions.IgnoreCase))
                       .ToList();
        }
    }
}
