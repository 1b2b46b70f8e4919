/*
 * Base for a store's ownership check. execute runs initMetadata to its end, then posts
 * getBodyData() as JSON with the subclass's content type to DirusURL/ownership/<StoreName>. On
 * failure it calls resubmitClaim and then onFailed with the status text. On success it keeps the
 * returned product ids that are in the catalog and hands that one set to reconcileAnyRefunds,
 * checkLocalOwnershipDiscrepancies and onOwnedProducts, in that order, so the hooks may change
 * what the callback receives. The two protected handlers serve subclasses as claim callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Canis.json;
using Canis.utils.ids;
using iap.claims;
using solnerex.core.commands;
using solnerex.core.config;
using solnerex.core.networking.commands;
using solnerex.core.networking.downloadHandlers;
using UnityEngine.Networking;

namespace solnerex.iap.store
{
    public abstract class GetProductOwnershipCommand : Command
    {
        protected readonly IAPStoreModel storeModel;
        private readonly Action<HashSet<IAPProduct>> onOwnedProducts;
        private readonly Action<string> onFailed;

        protected GetProductOwnershipCommand(IAPStoreModel storeModel, Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
        {
            this.storeModel = storeModel;
            this.onOwnedProducts = onOwnedProducts;
            this.onFailed = onFailed;
        }

        protected abstract string contentType { get; }
        protected abstract IEnumerator initMetadata();
        protected abstract object getBodyData();
        protected abstract void resubmitClaim();
        protected abstract void reconcileAnyRefunds(HashSet<IAPProduct> products);
        protected abstract void checkLocalOwnershipDiscrepancies(HashSet<IAPProduct> products);

        protected override IEnumerator execute()
        {
            // getBodyData is called only after this, so it can use what initMetadata gathered.
            yield return initMetadata();
            SolnerexWebRequestCommand request = new SolnerexWebRequestCommand(ServerConfig.DirusURL + "/ownership/" + storeModel.StoreName, UnityWebRequest.kHttpVerbPOST, Encoding.UTF8.GetBytes(JSON.ToJSON(getBodyData(), false)), new SolnerexDownloadHandlerMemory(), null, 30, contentType);
            yield return request;
            if (request.Response.HasHttpError || request.Response.HasNetworkError)
            {
                resubmitClaim();
                onFailed(request.Status());
                yield break;
            }
            HashSet<IAPProduct> owned = new HashSet<IAPProduct>();
            // Unknown ids are dropped: a reply ["1001","9999"] against a catalog of 1001 and 1002
            // gives {1001}; "[]" gives an empty set, which is still passed on.
            foreach (string productId in JSON.Deserialize<string[]>(request.Response.Text))
            {
                IAPProduct product;
                if (storeModel.Catalog.TryGetValue(productId, out product))
                    owned.Add(product);
            }
            reconcileAnyRefunds(owned);
            checkLocalOwnershipDiscrepancies(owned);
            onOwnedProducts(owned);
        }

        protected void onClaimSuccessWithArchId(ClaimResponse response, ArchetypeID archId)
        {
            // Every catalog product with this archetype, possibly more than one, becomes
            // Purchased, owned and unfulfilled under the claim id.
            foreach (IAPProduct product in storeModel.Catalog.Values)
            {
                if (product.ArchetypeID == archId)
                {
                    product.Status = IAPProductStatus.Purchased;
                    storeModel.AddToOwnedProducts(product);
                    storeModel.AddToUnfulfilledProducts(response.Id, product);
                }
            }
        }

        protected void onClaimFailure(string error)
        {
            // Only a warning: no product status changes.
            storeModel.LogWarning("Claim failed: " + error);
        }
    }
}
