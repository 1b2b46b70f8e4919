/*
 * Scans every product archetype known to the product provider and logs each one that carries a GOG
 * item ID. For each of those it asks the Galaxy SDK whether that DLC is installed and logs the
 * result. It returns nothing and sets no state, so its only output is the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galaxy.Api;
using Canis.anonymous;
using Canis.json;
using Canis.utils.ids;
using solnerex.core;
using solnerex.core.commands;
using solnerex.core.networking.commands;
using solnerex.core.networking.downloadHandlers;
using solnerex.core.networking.messages;
using solnerex.iap.store;
using solnerex.utils.exceptions;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;
using Canis.attributes;
using Canis.utils.localization;
using iap.claims;
using Canis.runtimedb;
using Utils;
using solnerex.core.data.composition;


namespace solnerex.iap.gog
{
    public class CheckForDLCPurchase : Command
    {
        private readonly string GOGID;

        public CheckForDLCPurchase(string gogID)
        {
            this.GOGID = gogID;
        }

        protected override IEnumerator execute()
        {
            Debug.Log("CheckForDLCPurchase " + this.GOGID);
            DirusProductProvider dirusProvider = Finder.FindOrThrow<DirusProductProvider>();
            // The scan runs only when the provider has finished initializing and its lookup holds
            // at least one archetype; otherwise the command ends at once.
            if (dirusProvider.Initialized && !CollectionUtil.IsEmpty(dirusProvider.Lookup))
            {
                foreach (var arch in dirusProvider.Lookup.Values)
                {
                    ulong dlcGogID;
                    // Archetypes whose GOG item ID attribute has no value are skipped, since there
                    // is no DLC ID to query.
                    if (arch.GetAttribute(CoreAttributes.GOGItemID).Value.HasValue)
                    {
                        dlcGogID = arch.GetAttribute(CoreAttributes.GOGItemID).Value.Value;
                        Debug.Log(string.Format("Got dlc: {0} {1}", arch, dlcGogID));
                        if (GalaxyInstance.Apps().IsDlcInstalled(dlcGogID))
                        {
                            Debug.Log("DlcInstalled == true");
                            String archName = arch.GetAttribute(CoreAttributes.Name).Value.DisplayText;
                        }
                    }
                }
            }
            // All the work above runs synchronously, so the coroutine finishes on its first step.
            yield break;
        }
    }
}
