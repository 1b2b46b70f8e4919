/*
 * Holds a key, resolved through L.LT on each read of DisplayText.
 */
namespace Canis.utils.localization
{
    public class LocalizedString
    {
        private readonly string key;

        public LocalizedString(string key)
        {
            this.key = key;
        }

        public string DisplayText
        {
            get { return L.LT(key); }
        }
    }
}
