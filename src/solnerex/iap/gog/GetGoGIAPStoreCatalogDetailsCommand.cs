/*
 * Fills in price data for each product in the GOG store catalog by requesting a per-product prices
 * document from the configured GOG API for the current Galaxy user. Requests run one at a time,
 * and each is awaited before the next starts. A failed request just skips that product. When the
 * response has no price data, the product falls back to its archetype's USD pricing in cents. Both
 * paths overwrite the static country and currency codes on IAPProduct, so the last product that
 * gets priced decides them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Canis.anonymous;
using Canis.json;
using Canis.utils.ids;
using solnerex.core.archetypes;
using solnerex.core.commands;
using solnerex.core.config;
using solnerex.core.networking.commands;
using solnerex.core.networking.downloadHandlers;
using solnerex.iap.store;
using UnityEngine;
using UnityEngine.Networking;
using Utils;
using solnerex.core.data.composition;
using Canis.attributes;


namespace solnerex.iap.gog
{
    public class GetGoGIAPStoreCatalogDetailsCommand : Command
    {
        private GoGIAPStoreModel model;
        public GetGoGIAPStoreCatalogDetailsCommand(GoGIAPStoreModel model)
        {
            this.model = model;
        }

        protected override IEnumerator execute()
        {
            Debug.Log("[GetGoGIAPStoreCatalogDetailsCommand] " + StringUtil.JoinString(this.model.Catalog.Values, ", "));
            foreach (var product in this.model.Catalog.Values)
            {
                string url = string.Format("{0}/widget/{1}/{2}/prices", ServerConfig.GoGApiURL, Galaxy.Api.GalaxyInstance.User().GetGalaxyID(), product.ProductID);

                Debug.Log("Get GogProduct Details: " + url);
                SolnerexWebRequestCommand productDetails = new SolnerexWebRequestCommand(url, UnityWebRequest.kHttpVerbGET,null,new SolnerexDownloadHandlerMemory(),null,30,null);
                yield return productDetails;
                SolnerexWebRequestCommand.WebResponseData response = productDetails.Response;
                if (response.HasHttpError || response.HasNetworkError)
                {
                    Debug.Log(string.Format("Did not get a successful error code back from gog product details: {0}",productDetails.Status()));
                    // A transport or HTTP error leaves this product's price fields untouched and
                    // moves on to the next product.
                    continue;
                }
                else
                {
                    Debug.Log("Got gog product details: " + productDetails.Response.Text);

                    Dictionary<string, object> productResponse = JSON.Deserialize<Dictionary<string, object>>(productDetails.Response.Text);
                    // Price data sits under the "_embedded" key; the as-cast gives null when that
                    // value is not a dictionary, and the check below handles that case.
                    Dictionary<string, object> productData = productResponse["_embedded"] as Dictionary<string, object>;

                    if (productData == null || !productData.ContainsKey("prices"))
                    {
                        Debug.LogWarning(string.Format("Couldn't get gog product data for {0}.",product));
                        ArchetypeComponent arch;
                        int priceInCents;
                        if (((DirusProductProvider)this.model.ProductProvider).Lookup.TryGetValue(product.ArchetypeID, out arch) && arch.GetAttribute(CoreAttributes.ProductPricing).Value.TryGetValue("USD", out priceInCents))
                        {
                            // The fallback pricing is stored in cents, so a USD value of 499 gives
                            // a Price of 4.99 and a FormattedPrice of "$4.99".
                            product.Price = priceInCents / 100f;
                            product.CurrencySymbol = "$";
                            product.FormattedPrice = product.CurrencySymbol + product.Price;
                            IAPProduct.CountryCode = "US";
                            IAPProduct.CurrencyCode = "USD";
                        }
                    }
                    else
                    {
                        Debug.Log("got product data: " + StringUtil.JoinString(productData, ", "));
                        // Only the first entry of the prices array is used.
                        Dictionary<string, object> priceInfo = (productData["prices"] as Dictionary<string, object>[])[0];

                        string currencyCode = ((priceInfo["currency"] as Dictionary<string, object>)["code"] as string);
                        // finalPrice comes with the currency code appended after a space.
                        // Stripping it leaves the number, so "1999 USD" becomes "1999", which the
                        // division below turns into 19.99.
                        string fixedPrice = (priceInfo["finalPrice"] as string).Replace(" " + currencyCode, "");
                        // Only USD maps to a symbol; any other currency shows its code as the
                        // prefix.
                        string currencySymbol = (currencyCode == "USD" ? "$" : currencyCode);

                        // Invariant culture keeps the decimal point and the thousands separators
                        // independent of the player's locale.
                        product.Price =  float.Parse(fixedPrice, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture) / 100f;
                        product.FormattedPrice = currencySymbol + product.Price;
                        IAPProduct.CountryCode = "US";
                        IAPProduct.CurrencyCode = currencyCode;
                        product.CurrencySymbol = currencySymbol;
                    }
                }
            }
        }
    }
}
