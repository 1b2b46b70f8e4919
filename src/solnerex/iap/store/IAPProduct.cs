/*
 * Product data shared by the store model and the commands. Equality is by reference, so the
 * model's sets and dictionaries track instances. CountryCode and CurrencyCode are static, one
 * value for all products.
 */
using Canis.utils.ids;

namespace solnerex.iap.store
{
    public class IAPProduct
    {
        public static string CountryCode;
        public static string CurrencyCode;

        public string ProductID;
        public ArchetypeID ArchetypeID;
        public string Label;
        public bool Purchaseable;
        public IAPProductStatus Status;
        public string FailReason;
        public float Price;
        public string CurrencySymbol;
        public string FormattedPrice;
        public IAPReceipt Receipt;

        public override string ToString()
        {
            return string.Format("{0} {1} ({2}) {3} {4}", ProductID, Label, ArchetypeID, FormattedPrice, Status);
        }
    }
}
