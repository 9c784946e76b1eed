/*
 * Wraps a string so that equality and hashing ignore case under the invariant culture, so
 * instances can act as case-insensitive keys in hash-based collections.
 */
using System;

namespace SyvoVex.Services
{
    public class StringWithIgnoreCaseComparer
    {
        public StringWithIgnoreCaseComparer(string item)
        {
            Item = item;
        }

        public string Item { get; set; }

        public override bool Equals(object obj)
        {
            // obj must be a StringWithIgnoreCaseComparer, because any other type makes this cast
            // throw.
            var b = (StringWithIgnoreCaseComparer)obj;
            return StringComparer.InvariantCultureIgnoreCase.Equals(Item, b.Item);
        }

        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Item);
        }
    }
}
