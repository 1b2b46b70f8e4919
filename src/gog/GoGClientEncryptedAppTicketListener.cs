/*
 * Passes the Galaxy SDK's encrypted-app-ticket success callback back to the command that created
 * the listener, so that command's polling loop can go on and read the ticket.
 */
using UnityEngine;
using Galaxy.Api;
using JsonFx.Json;
using solnerex.core.commands;
using solnerex.iap.store;
using Utils;
using solnerex.iap.gog;
using solnerex.iap.gog.messages;
using Canis.json;
using iap.claims;


namespace gog
{
    public class GoGClientEncryptedAppTicketListener : IEncryptedAppTicketListener
    {
        /// <summary>
        /// Each constructor sets just one of these two fields, and the other stays null, so the
        /// success callback notifies only the command that created this listener.
        /// </summary>
        private readonly PurchaseGoGProductCommand PurchaseCommand;
        private readonly GetGoGProductOwnershipCommand OwnershipCommand;

        public GoGClientEncryptedAppTicketListener(PurchaseGoGProductCommand command)
        {
            this.PurchaseCommand = command;
        }

        public GoGClientEncryptedAppTicketListener(GetGoGProductOwnershipCommand command)
        {
            this.OwnershipCommand = command;
        }

        public override void OnEncryptedAppTicketRetrieveSuccess()
        {
            if (PurchaseCommand != null)
                PurchaseCommand.TicketReceived();
            if (OwnershipCommand != null)
                OwnershipCommand.TicketReceived();
        }
    }
}
