/*
 * Checks GOG product ownership for the store model. initMetadata collects the catalog keys and, if
 * the user is logged on to Galaxy, fetches an encrypted app ticket as hex; getBodyData sends both
 * as the request body. The refund hook re-claims owned products whose DLC is not installed. The
 * discrepancy hook re-claims catalog products installed locally but missing from the owned set,
 * and still fulfills them locally if the claim fails. Every claim carries the product ID and the
 * session ticket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Canis.json;
using iap.claims;
using solnerex.core.commands;
using solnerex.core.archetypes;
using solnerex.core.networking.commands;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;
using Utils;
using gog;
using Canis.utils.ids;

namespace solnerex.iap.store
{
    public class GetGoGProductOwnershipCommand : GetProductOwnershipCommand
    {
        /// <summary>
        /// The catalog keys captured in initMetadata, which are sent to the server as the app IDs.
        /// </summary>
        private List<string> appIds;
        /// <summary>
        /// Stays null until initMetadata runs, and the request body and every claim carry this
        /// value.
        /// </summary>
        private string authSessionTicket = null;


        /// <summary>
        /// Defines the request body's shape, serialized under the snake_case names given by
        /// JsonName.
        /// </summary>
        [Serializable]
        private class SessionAppData
        {
            [JsonName("session_ticket")]
            public string SessionTicket;

            [JsonName("app_ids")]
            public List<string> AppIds;
        }

        protected override string contentType
        {
            get { return "application/vnd.solnerex.dirus.lib.gogdlc+json"; }
        }

        public GetGoGProductOwnershipCommand(IAPStoreModel storeModel, Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
            : base(storeModel, onOwnedProducts, onFailed)
        {
        }

        protected override void reconcileAnyRefunds(HashSet<IAPProduct> products)
        {
            foreach (IAPProduct product in products)
            {
                if (!string.IsNullOrEmpty(product.ProductID))
                {
                    // UInt32.Parse throws on a non-numeric or out-of-range ID, which stops the
                    // remaining products from being checked.
                    UInt32 prodID = UInt32.Parse(product.ProductID);
                    // An owned product whose DLC is not installed is claimed again with its
                    // archetype ID, and any failure goes to onClaimFailure.
                    if (Galaxy.Api.GalaxyInstance.Apps().IsDlcInstalled(prodID) == false)
                    {
                        this.storeModel.Log("we don't have" + product.Label + " installed!");
                        CommandUtil.Execute(this.storeModel.GetSubmitClaimCommand(onClaimSuccessWithArchId, onClaimFailure, product.ArchetypeID, new string[] { product.ProductID, authSessionTicket }));
                    }
                }
                else
                {
                    this.storeModel.Log(string.Format("product id is null or empty, can't reconcile.. {0}", product));
                }
            }
        }


        protected override void checkLocalOwnershipDiscrepancies(HashSet<IAPProduct> products)
        {
            storeModel.Log("check local ownership discrepancies");
            // Goes through the whole catalog, not just the owned set passed in, to find DLC that
            // is installed locally but unknown to the server.
            foreach (var product in storeModel.Catalog.Values)
            {
                if (!string.IsNullOrEmpty(product.ProductID))
                {
                    UInt32 prodID = UInt32.Parse(product.ProductID);
                    bool localOwnership = Galaxy.Api.GalaxyInstance.Apps().IsDlcInstalled(prodID);
                    storeModel.Log("checking local ownership of " + product.ProductID + ", " + Galaxy.Api.GalaxyInstance.Apps().IsDlcInstalled(prodID));
                    if (localOwnership)
                    {
                        // A null owned set counts as owning nothing, so every installed DLC is
                        // resubmitted.
                        if(products == null || !products.Contains(product))
                        {
                            storeModel.Log("this is not in our owned products... we need to resubmit claim");
                            // The lambda captures this pass's product, so a failed claim fulfills
                            // the right product; in C# each foreach pass gets its own variable.
                            Action<string> onClaimFailureFulfill = (string response) => { onClaimFailureFulfillAnyway(product, response); };
                            CommandUtil.Execute(storeModel.GetSubmitClaimCommand(onClaimSuccessWithArchId, onClaimFailureFulfill, product.ArchetypeID, new string[] { product.ProductID, authSessionTicket }));
                        }
                    }             
                }
            }

        }

        /// <summary>
        /// Cleared by TicketReceived, and initMetadata polls it each frame.
        /// </summary>
        bool waitingForEncryptedAppTicket = true;
        public void TicketReceived()
        {
            waitingForEncryptedAppTicket = false;
        }

        protected override IEnumerator initMetadata()
        {
            appIds = storeModel.Catalog.Keys.ToList();
            // When the user is logged off, a placeholder string takes the place of the ticket.
            if (Galaxy.Api.GalaxyInstance.User().IsLoggedOn())
            {
                // Uses the same ticket handshake as the purchase command: on success the listener
                // clears the flag polled below.
                Galaxy.Api.GalaxyInstance.User().RequestEncryptedAppTicket(new byte[0], 0, new GoGClientEncryptedAppTicketListener(this));
                Debug.Log("Waiting for EncryptedAppTicket");
                while (waitingForEncryptedAppTicket)
                {
                    yield return null;
                }
                Debug.Log("Request for encrypted app ticket completed");

                byte[] encryptedAppTicketData = new byte[2048];
                uint encryptedAppTicketSize = 0;
                Galaxy.Api.GalaxyInstance.User().GetEncryptedAppTicket(encryptedAppTicketData, 2048, ref encryptedAppTicketSize);
                Debug.Log(String.Format("Got EncryptedAppTicket: size: {0}", encryptedAppTicketSize));
                // Converts only the bytes the SDK reported into hyphen-separated hex pairs, e.g.
                // "0A-FF".
                authSessionTicket = BitConverter.ToString(encryptedAppTicketData, 0, Convert.ToInt32(encryptedAppTicketSize));
            }
            else
            {
                Debug.Log("[GetGoGProductOwnershipCommand] user is not logged on to GoG.");
                authSessionTicket = "No auth session ticket";
            }
        }

        protected override object getBodyData()
        {
            SessionAppData data = new SessionAppData();
            data.SessionTicket = authSessionTicket;
            data.AppIds = appIds;
            return data;
        }

        protected override void resubmitClaim()
        {
            // Does nothing if it is called before initMetadata has captured the IDs.
            if (this.storeModel != null && this.storeModel.Catalog != null && this.appIds != null)
            {
                foreach (string appId in this.appIds)
                {
                    // IDs that are not in the catalog are skipped.
                    if (this.storeModel.Catalog.ContainsKey(appId))
                    {
                        ArchetypeID archId = this.storeModel.Catalog[appId].ArchetypeID;
                        CommandUtil.Execute(this.storeModel.GetSubmitClaimCommand(onClaimSuccessWithArchId, onClaimFailure, archId, new string[] { appId, authSessionTicket }));
                    }
                }
            }
        }

        /// <summary>
        /// Used when a claim for a locally installed DLC fails: the product is still fulfilled
        /// locally.
        /// </summary>
        protected void onClaimFailureFulfillAnyway(IAPProduct product, string error)
        {   
            this.storeModel.LogWarning("Received claim failure: " + error + ", fullfilling anyway.");
            this.storeModel.ForceFulfillLocalProduct(product);
        }


    }
}
