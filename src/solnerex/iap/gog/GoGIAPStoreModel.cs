/*
 * Runs the GOG in-app purchase store. Pre-initialization names the store and installs an English
 * language callback. When a GOG ID is set, it also starts a once-per-second coroutine that tracks
 * the Galaxy overlay's visibility, so an active purchase learns when the overlay closes. Catalog
 * population fetches the catalog, looks up GOG prices, and then marks every product purchasable.
 * Each purchase command is held in a field, which the overlay monitor and uninitialize both read,
 * until that purchase completes.
 */
using Galaxy.Api;
using solnerex.core.commands;
using solnerex.core.networking;
using solnerex.core.networking.commands;
using solnerex.iap.claims.commands;
using solnerex.iap.models;
using solnerex.iap.store;
using iap.claims;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Canis.anonymous;
using Canis.json;
using Canis.utils.ids;
using solnerex.core;
using solnerex.core.config;
using solnerex.core.data.providers;
using solnerex.core.networking.downloadHandlers;
using Canis.platform;
using Canis.runtimedb;
using solnerex.iap.gog.messages;
using Utils;
using Canis.utils.localization;

namespace solnerex.iap.gog
{
    public class GoGIAPStoreModel : IAPStoreModel
    {
        /// <summary>
        /// This field is excluded from serialization. A value of 0 means unset, which makes the
        /// store unavailable and keeps the overlay monitor from starting.
        /// </summary>
        [NonSerialized]
        public ulong GOGID;

        public Func<string> GetLanguageCallback;

        protected override IEnumerator preInitialize()
        {
            this.storeName = "gog";
            GetLanguageCallback = () => { return "EN"; };

            if (GOGID == 0)
            {
                LogError("Failed to initialize GoG Store: GoGID not set!");
            }
            else if (GetLanguageCallback == null)
            {
                LogWarning("GoGIAPStoreModel: No language callback set, falling back to EN");
            }
            else
            {
                StartCoroutine(monitorOverlayState());
            }
            yield break;
        }

        private readonly HashSet<ulong> finalizedOrders = new HashSet<ulong>();

        /// <summary>
        /// Holds the last overlay visibility seen; each poll compares against it, so action is
        /// taken only when visibility changes.
        /// </summary>
        private bool overlayActivated = false;

        protected IEnumerator monitorOverlayState()
        {
            for (; ; )
            {

                // Visibility is tracked only once the overlay reports it is initialized. A change
                // from visible to hidden during a purchase tells the command to start its
                // two-second auto-cancel timer.
                if (GalaxyInstance.Utils().GetOverlayState() == OverlayState.OVERLAY_STATE_INITIALIZED && GalaxyInstance.Utils().IsOverlayVisible() != overlayActivated)
                {
                    overlayActivated = GalaxyInstance.Utils().IsOverlayVisible();
                    if (!overlayActivated && purchaseCommand != null)
                    {
                        purchaseCommand.OverlayClosed();
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }

        protected override IEnumerator populateCatalog()
        {
            Debug.Log("[GoGIAPStoreModel] populateCatalog");
            // Runs the generic catalog fetch and then the GOG price lookup; stepping the
            // enumerator here passes each yielded value on to this coroutine's runner.
            IEnumerator command = new GetIAPCatalogCommand(this)
                .Then(new GetGoGIAPStoreCatalogDetailsCommand(this));
            while (command.MoveNext())
            {
                yield return command.Current;
            }

            foreach (var product in this.catalog.Values)
            {
                product.Purchaseable = true;
            }
            if (DebugLogging)
            {
                string msg = "Catalog populated:";
                foreach (var entry in this.Catalog)
                {
                    msg += Environment.NewLine + entry.Value.ToString();
                }
                Log(msg);
            }
        }

        protected override GetProductOwnershipCommand getOwnedProductsCommand(Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
        {
            return new GetGoGProductOwnershipCommand(this, onOwnedProducts, onFailed);
        }

        private PurchaseGoGProductCommand purchaseCommand;
        protected override IEnumerator purchase(IAPProduct product)
        {
            // Uses EN if the callback has been cleared after initialization.
            string lang = GetLanguageCallback == null ? "EN" : GetLanguageCallback();
            purchaseCommand = new PurchaseGoGProductCommand(this, product, lang);
            CommandUtil.Execute(purchaseCommand);
            // Polls each frame until the command reports completion, then clears the field so the
            // overlay monitor stops forwarding close events to it.
            while (!purchaseCommand.Completed)
            {
                yield return null;
            }
            purchaseCommand = null;
            yield break;
        }

        public override bool IsStoreAvailable
        {
            get { return Initialized && GOGID != 0; }
        }

        protected override void uninitialize()
        {
            if (this.purchaseCommand != null)
            {
                // Interrupting lets the purchase command's install-wait loop exit.
                this.purchaseCommand.Interrupt();
            }
            if (this != null)
            {
                // Stops the overlay monitor, whose loop never ends on its own.
                this.StopAllCoroutines();
            }
        }
    }
}
