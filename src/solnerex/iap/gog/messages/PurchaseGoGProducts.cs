/*
 * JSON message for a GOG purchase request, carrying the store's GOG ID, country, currency,
 * language and product ID, each under its camel-case JSON name.
 */
using Canis.json;
using JsonFx.Json;

namespace solnerex.iap.gog.messages
{
    [SolnerexJsonMessage(false)]
    public class PurchaseGoGProducts
    {
        [JsonName("gogID")]
        public ulong GOGID;

        [JsonName("countryCode")]
        public string CountryCode;

        [JsonName("currencyCode")]
        public string CurrencyCode;

        [JsonName("language")]
        public string Language;

        [JsonName("productID")]
        public string ProductID;
    }
}
