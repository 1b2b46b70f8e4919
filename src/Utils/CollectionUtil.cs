/*
 * Treats a null collection the same as one with no elements.
 */
using System.Collections;

namespace Utils
{
    public static class CollectionUtil
    {
        public static bool IsEmpty(ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
