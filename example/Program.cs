// The start: plays the engine's part for the GOG store module, against the server stand-in. Nothing is bought.
using System;
using System.Collections.Generic;
using Canis.attributes;
using Canis.utils.ids;
using Canis.utils.localization;
using Galaxy.Api;
using Servers;
using solnerex.core.archetypes;
using solnerex.core.commands;
using solnerex.core.config;
using solnerex.iap.gog;
using solnerex.iap.store;
using UnityEngine;

StandInServer server = new StandInServer();
ServerConfig.DirusURL = server.URL;
ServerConfig.GoGApiURL = server.URL;
// Price replies are keyed by the stub client's user id, for example GET
// /widget/<UserID>/1001/prices.
string prices = "GET /widget/" + GalaxyInstance.Client.UserID + "/";
server.Replies["GET /catalog/gog"] = "[{\"productID\":\"1001\",\"archetypeID\":\"dlc.soundtrack\",\"label\":\"game_soundtrack\"},"
    + "{\"productID\":\"1002\",\"archetypeID\":\"dlc.artbook\",\"label\":\"game_artbook\"}]";
server.Replies[prices + "1001/prices"] = "{\"_embedded\":{\"prices\":[{\"currency\":{\"code\":\"USD\"},\"finalPrice\":\"499 USD\"}]}}";
// Product 1002 gets a reply with no prices list, while its archetype below carries USD 299
// locally.
server.Replies[prices + "1002/prices"] = "{\"_embedded\":{}}";
// An empty array: the server reports nothing owned.
server.Replies["POST /ownership/gog"] = "[]";

DirusProductProvider provider = new GameObject("Dirus").AddComponent<DirusProductProvider>();
provider.LoadArchetypes(new[]
{
    new ArchetypeComponent(new ArchetypeID("dlc.soundtrack")).SetAttribute(CoreAttributes.Name, new LocalizedString("Soundtrack")).SetAttribute(CoreAttributes.GOGItemID, (ulong?)1001),
    new ArchetypeComponent(new ArchetypeID("dlc.artbook")).SetAttribute(CoreAttributes.Name, new LocalizedString("Art book")).SetAttribute(CoreAttributes.GOGItemID, (ulong?)1002)
        .SetAttribute(CoreAttributes.ProductPricing, new Dictionary<string, int> { { "USD", 299 } })
});
GoGIAPStoreModel store = new GameObject("Store").AddComponent<GoGIAPStoreModel>();
store.GOGID = 1000;
store.ProductProvider = provider;
store.Initialize();
runUntil(() => store.Initialized);
Console.WriteLine("Catalog:");
foreach (IAPProduct product in store.Catalog.Values)
    Console.WriteLine("  " + product);

// Throws KeyNotFoundException if the catalog request failed and 1001 was never added.
IAPProduct soundtrack = store.Catalog["1001"];
store.Purchase(soundtrack);
float closeAt = Time.time + 1.5f;
runUntil(() => Time.time > closeAt);
Console.WriteLine("Overlay shows " + GalaxyInstance.Client.LastPage + "; the user closes it without buying");
GalaxyInstance.Client.OverlayVisible = false;
runUntil(() => soundtrack.Status != IAPProductStatus.Purchasing);
Console.WriteLine("After the purchase: " + soundtrack);

CheckForDLCPurchase check = new CheckForDLCPurchase(store.GOGID.ToString());
CommandUtil.Execute(check);
runUntil(() => check.Completed);
store.Uninitialize();
server.Dispose();

// Returns quietly after 20 seconds of Time.time even if done never turns true, so later steps
// still run.
static void runUntil(Func<bool> done)
{
    float giveUp = Time.time + 20;
    while (!done() && Time.time < giveUp)
        MonoBehaviour.Frame();
}
