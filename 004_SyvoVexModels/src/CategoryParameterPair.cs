/*
 * Pairs a chosen category with a chosen parameter name, and adds a check for whether a list of
 * such pairs has any entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models
{
    public class CategoryParameterPair
    {
        public CategoryViewModel SelectedCategory { get; set; }
        public string SelectedParameter { get; set; }
    }

    public static class CategoryParameterPairExtensions
    {
        /// <summary>
        /// Can be called on a null list because it is an extension method, and returns false for
        /// null or empty.
        /// </summary>
        public static bool CategoryParameterPairsHasValue(this IList<CategoryParameterPair> pairs)
        {
            if (pairs != null && pairs.Any())
                return true;
            return false;
        }
    }
}
