/*
 * A product's purchase state; Available is the default for new products.
 */
namespace solnerex.iap.store
{
    public enum IAPProductStatus
    {
        Available,
        Purchasing,
        Purchased,
        Failed
    }
}
