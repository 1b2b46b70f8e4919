/*
 * Base URLs; DirusURL has no default and prefixes every Dirus request path.
 */
namespace solnerex.core.config
{
    public static class ServerConfig
    {
        public static string DirusURL;
        public static string GoGApiURL = "https://api.gog.com";
    }
}
