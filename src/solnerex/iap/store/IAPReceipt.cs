/*
 * An immutable pair of a receipt id and its data text.
 */
namespace solnerex.iap.store
{
    public class IAPReceipt
    {
        public readonly string Id;
        public readonly string Data;

        public IAPReceipt(string id, string data)
        {
            Id = id;
            Data = data;
        }
    }
}
