/*
 * Base component for one store. Initialize runs preInitialize, populateCatalog and the ownership
 * command in order, each to its end, then sets Initialized; owned products are marked Purchased
 * and added to OwnedProducts. Purchase and Uninitialize hand off to subclass hooks. Catalog,
 * OwnedProducts and UnfulfilledProducts are the shared state that the commands fill, and every log
 * line is prefixed with the store name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Canis.utils.ids;
using iap.claims;
using solnerex.core.data.providers;
using UnityEngine;

namespace solnerex.iap.store
{
    public abstract class IAPStoreModel : MonoBehaviour
    {
        protected string storeName;
        protected readonly Dictionary<string, IAPProduct> catalog = new Dictionary<string, IAPProduct>();

        public bool DebugLogging;
        public IProductProvider ProductProvider;
        public readonly HashSet<IAPProduct> OwnedProducts = new HashSet<IAPProduct>();
        /// <summary>
        /// Maps a product to its claim id; a later claim replaces the earlier one, and a forced
        /// fulfilment stores null.
        /// </summary>
        public readonly Dictionary<IAPProduct, string> UnfulfilledProducts = new Dictionary<IAPProduct, string>();

        public bool Initialized { get; private set; }

        public string StoreName
        {
            get { return storeName; }
        }

        public Dictionary<string, IAPProduct> Catalog
        {
            get { return catalog; }
        }

        /// <summary>
        /// By default just Initialized; subclasses may require more.
        /// </summary>
        public virtual bool IsStoreAvailable
        {
            get { return Initialized; }
        }

        protected abstract IEnumerator preInitialize();
        protected abstract IEnumerator populateCatalog();
        protected abstract GetProductOwnershipCommand getOwnedProductsCommand(Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed);
        protected abstract IEnumerator purchase(IAPProduct product);
        protected abstract void uninitialize();

        public void Initialize()
        {
            // Returns at once; callers poll Initialized.
            StartCoroutine(initialize());
        }

        private IEnumerator initialize()
        {
            yield return preInitialize();
            yield return populateCatalog();
            // A failed ownership request is only logged, so Initialized is still set once all
            // three steps have ended.
            yield return getOwnedProductsCommand(onOwnedProducts, error => LogError("Failed to get owned products: " + error));
            Initialized = true;
        }

        private void onOwnedProducts(HashSet<IAPProduct> products)
        {
            foreach (IAPProduct product in products)
            {
                product.Status = IAPProductStatus.Purchased;
                AddToOwnedProducts(product);
            }
        }

        public void Purchase(IAPProduct product)
        {
            StartCoroutine(purchase(product));
        }

        public void Uninitialize()
        {
            // Catalog and owned products are kept; only the hook runs and the flag clears.
            uninitialize();
            Initialized = false;
        }

        public void AddToOwnedProducts(IAPProduct product)
        {
            // A HashSet, so adding an already owned product changes nothing.
            OwnedProducts.Add(product);
        }

        public void AddToUnfulfilledProducts(string claimId, IAPProduct product)
        {
            UnfulfilledProducts[product] = claimId;
        }

        /// <summary>
        /// Grants a product locally without a claim: it is marked Purchased, owned, and listed as
        /// unfulfilled with a null claim id.
        /// </summary>
        public void ForceFulfillLocalProduct(IAPProduct product)
        {
            product.Status = IAPProductStatus.Purchased;
            AddToOwnedProducts(product);
            AddToUnfulfilledProducts(null, product);
        }

        public SubmitClaimCommand GetSubmitClaimCommand(Action<ClaimResponse> onSuccess, Action<string> onFailure, string[] claimData)
        {
            return new SubmitClaimCommand(storeName, onSuccess, onFailure, claimData);
        }

        /// <summary>
        /// Captures archId so the callback receives it with the response, matching
        /// GetProductOwnershipCommand.onClaimSuccessWithArchId.
        /// </summary>
        public SubmitClaimCommand GetSubmitClaimCommand(Action<ClaimResponse, ArchetypeID> onSuccess, Action<string> onFailure, ArchetypeID archId, string[] claimData)
        {
            return GetSubmitClaimCommand(response => onSuccess(response, archId), onFailure, claimData);
        }

        public void Log(string message)
        {
            Debug.Log(storeName + ": " + message);
        }

        public void LogWarning(string message)
        {
            Debug.LogWarning(storeName + ": " + message);
        }

        public void LogError(string message)
        {
            Debug.LogError(storeName + ": " + message);
        }
    }
}
