/*
 * Resolves localization keys to text from one static, writable table; an unknown key comes back as
 * its own text, and a null key throws.
 */
using System.Collections.Generic;

namespace Canis.utils.localization
{
    public static class L
    {
        public static readonly Dictionary<string, string> Table = new Dictionary<string, string>
        {
            { "commerce.error.purchase.nogogoverlay", "The GOG Galaxy overlay is not available. Please start the game from GOG Galaxy to make purchases." }
        };

        public static string LT(string key)
        {
            string text;
            return Table.TryGetValue(key, out text) ? text : key;
        }
    }
}
