/*
 * Runs one GOG purchase. It opens the product's store page in the Galaxy overlay, then polls each
 * frame until the DLC shows as installed, the model interrupts, or the overlay-close deadline
 * passes. If the DLC is installed, it records ownership, requests an encrypted app ticket through
 * the listener, and submits a claim carrying the product ID and the ticket as hex. The claim
 * handlers then clear the waiting flag and set the final status. Otherwise the product goes back
 * to Available.
 */
using System;
using System.Collections;
using UnityEngine;
using solnerex.core;
using solnerex.core.commands;
using solnerex.core.networking;
using solnerex.core.networking.messages;
using solnerex.iap.gog.messages;
using solnerex.iap.store;
using iap.claims;
using System.Collections.Generic;
using Galaxy.Api;
using Canis.json;
using Canis.utils.localization;

namespace solnerex.iap.gog
{
    public class PurchaseGoGProductCommand : Command
    {
        /// <summary>
        /// Localization key for the failure reason shown when the overlay is not ready.
        /// </summary>
        public const string NO_GOG_OVERLAY = "commerce.error.purchase.nogogoverlay";

        private bool waiting;
        private bool interrupted;
        private GoGIAPStoreModel model;
        private IAPProduct product;
        private string language;

        /// <summary>
        /// MaxValue means there is no deadline until OverlayClosed sets one.
        /// </summary>
        private float autoCancelTime = float.MaxValue;

        bool waitingForEncryptedAppTicket = true;

        public PurchaseGoGProductCommand(GoGIAPStoreModel model, IAPProduct product, string language)
        {
            this.model = model;
            this.product = product;
            this.language = language;
        }
        protected override IEnumerator execute()
        {
            product.Status = IAPProductStatus.Purchasing;

            // Without an initialized overlay the store page cannot be shown, so the purchase fails
            // at once with a localized reason.
            if (GalaxyInstance.Utils().GetOverlayState() != OverlayState.OVERLAY_STATE_INITIALIZED)
            {
                product.FailReason = L.LT(NO_GOG_OVERLAY);
                product.Status = IAPProductStatus.Failed;
                yield break;
            }

            if (this.model.DebugLogging)
            {
                string msg = "About to purchase from GoG: ProductID = " + product.ProductID + Environment.NewLine;
                msg += "\tCountryCode = " + IAPProduct.CountryCode + Environment.NewLine;
                msg += "\tCurrencyCode = " + IAPProduct.CurrencyCode + Environment.NewLine;
                msg += "\tLanguage = " + language + Environment.NewLine;
                model.Log(msg);
            }

            waiting = true;

            ulong id = ulong.Parse(product.ProductID);
            GalaxyInstance.Utils().ShowOverlayWithWebPage("https://www.gog.com/game/" + product.Label);

            // Checked each frame: the loop stops once the DLC is installed, the model interrupts,
            // or two seconds have passed since the overlay closed.
            while (GalaxyInstance.Apps().IsDlcInstalled(id) == false && !interrupted && waiting && Time.time < autoCancelTime)
            {
                yield return null;
            }
            if (GalaxyInstance.Apps().IsDlcInstalled(Convert.ToUInt32(product.ProductID)) == true)
            {
                model.AddToOwnedProducts(product);

                Debug.Log(String.Format("gog product purchased! {0}",product));

                waiting = true;
                // On success the listener calls TicketReceived, which ends the wait below.
                GalaxyInstance.User().RequestEncryptedAppTicket(new byte[0], 0, new global::gog.GoGClientEncryptedAppTicketListener(this));
                Debug.Log("Waiting for EncryptedAppTicket");
                while (waitingForEncryptedAppTicket)
                {
                    yield return null;
                }
                Debug.Log("Request for encrypted app ticket completed");

                // The ticket is read into a 2048-byte buffer, and the SDK writes the actual length
                // into encryptedAppTicketSize.
                byte[] encryptedAppTicketData = new byte[2048];
                uint encryptedAppTicketSize = 0;
                GalaxyInstance.User().GetEncryptedAppTicket(encryptedAppTicketData, 2048, ref encryptedAppTicketSize);
                Debug.Log(String.Format("Got EncryptedAppTicket: size: {0}",encryptedAppTicketSize));
                // Produces hyphen-separated hex pairs over only the reported length, e.g. bytes
                // 0x0A, 0xFF become "0A-FF".
                string authSessionTicket = BitConverter.ToString(encryptedAppTicketData, 0, Convert.ToInt32(encryptedAppTicketSize));

                SubmitClaimCommand claimCommand = model.GetSubmitClaimCommand(claimResponseHandler, claimFailureHandler,new string[] { product.ProductID, authSessionTicket });
                yield return claimCommand;
                // waiting was set true again above, so this loop blocks until one of the claim
                // handlers runs.
                while (waiting)
                {
                    yield return null;
                }
            }
            else
            {
                Debug.Log(String.Format("product not purchased: {0}",product));
                product.Status = IAPProductStatus.Available;
            }
        }
        public void TicketReceived()
        {
            waitingForEncryptedAppTicket = false;
        }

        public void OverlayClosed()
        {
            // Each overlay close sets a deadline two seconds out, but a later close never moves an
            // earlier deadline back.
            float newAutoCancel = Time.time + 2f;
            if (newAutoCancel < autoCancelTime)
            {
                autoCancelTime = newAutoCancel;
            }
        }

        private void claimResponseHandler(ClaimResponse response)
        {
            Debug.Log(String.Format("GoG ClaimResponseHandler {0}",response));
            waiting = false;
            product.Status = IAPProductStatus.Purchased;
            // The receipt stores the claim ID and the whole response as JSON, and the product is
            // queued as unfulfilled under that same ID.
            product.Receipt = new IAPReceipt(response.Id, JSON.ToJSON(response, false));
            model.AddToUnfulfilledProducts(response.Id, product);
        }
        public void claimFailureHandler(string failure)
        {
            Debug.LogError("GoG ClaimFailureHandler: " + failure);
            waiting = false;
            product.Status = IAPProductStatus.Available;
        }
        public void Interrupt()
        {
            interrupted = true;
        }
    }
}
