/*
 * Joins the values' string forms with a separator; null values become empty text.
 */
using System.Collections.Generic;

namespace Utils
{
    public static class StringUtil
    {
        public static string JoinString<T>(IEnumerable<T> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
