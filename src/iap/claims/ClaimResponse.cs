/*
 * A claim reply; JSON "id" maps to Id through the JsonName resolver.
 */
using JsonFx.Json;

namespace iap.claims
{
    public class ClaimResponse
    {
        [JsonName("id")]
        public string Id;
    }
}
