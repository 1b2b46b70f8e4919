/*
 * JSON message body that pairs a GOG order ID with a one-byte authorization state.
 */
using Canis.json;
using JsonFx.Json;

namespace solnerex.iap.gog.messages
{
    [SolnerexJsonMessage(false)]
    public class FinalizeGoGPurchase
    {
        [JsonName("orderID")]
        public ulong OrderID;

        [JsonName("authorizationState")]
        public byte AuthorizationState;
    }
}
