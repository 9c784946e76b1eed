using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyvoVex.Views.Extensions
{
    /// <summary>
    /// The generic collection extension container.
    /// </summary>
    public static class GenericCollectionExtensions
    {
        /// <summary>
        /// The sort values by alpha numeric in ascending order.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="selector">
        /// The selector.
        /// </param>
        /// <typeparam name="T">
        /// Any list object.
        /// </typeparam>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public static IEnumerable<T> OrderByAlphaNumeric<T>(this IEnumerable<T> source, System.Func<T, string> selector)
        {
            if (source == null || selector == null)
            {
                return null;
            }

            source = source.ToList();
            var max = source.SelectMany(i => selector(i) == null ? Regex.Matches(string.Empty, @"\d+").Cast<Match>().Select(m => (int?)m.Value.Length) : Regex.Matches(selector(i), @"\d+").Cast<Match>().Select(m => (int?)m.Value.Length)).Max();

            return source.OrderBy(i => Regex.Replace(selector(i) == null ? string.Empty : selector(i), @"\d+", m => m.Value.PadLeft(max ?? 0, '0'), RegexOptions.IgnoreCase)).ToList();
        }
    }
}
