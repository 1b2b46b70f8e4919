/*
 * Drives the GOG store model end to end against a local HTTP server whose replies are keyed by
 * method and path, then checks product prices and statuses, the requests sent and the console log.
 * The constructor resets shared static state before each test, start builds the product provider
 * and store and waits for initialization, and run pumps frames until a condition holds. Tests run
 * one at a time because the console, the Galaxy client and the server URLs are static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StoreTests : IDisposable
{
    /// <summary>
    /// Session ticket the tests expect inside ownership and claim request bodies.
    /// </summary>
    private const string Ticket = "01-02-03-04";
    private readonly StandInServer server = new StandInServer();
    private readonly StringWriter log = new StringWriter();
    private GoGIAPStoreModel store;

    public StoreTests()
    {
        // Clears the live object list so lookups cannot find a store or provider left by an
        // earlier test.
        UnityEngine.Object.DestroyAll();
        GalaxyInstance.Client = new GalaxyInstance();
        // Captures console output so tests can assert on logged messages.
        Console.SetOut(log);
        ServerConfig.DirusURL = ServerConfig.GoGApiURL = server.URL;
        // Price requests are keyed by the client's user ID and the product ID, for example "GET
        // /widget/{UserID}/11/prices".
        string prices = "GET /widget/" + GalaxyInstance.Client.UserID + "/";
        server.Replies["GET /catalog/gog"] = "[{\"productID\":\"11\",\"archetypeID\":\"a\",\"label\":\"dlc_a\"},{\"productID\":\"12\",\"archetypeID\":\"b\",\"label\":\"dlc_b\"}]";
        server.Replies[prices + "11/prices"] = "{\"_embedded\":{\"prices\":[{\"currency\":{\"code\":\"USD\"},\"finalPrice\":\"499 USD\"}]}}";
        // Product 12 gets no price list, so its price comes from the archetype's USD 299 pricing:
        // the test expects 2.99 and "$2.99". Product 11 gets "499 USD" and is expected as 4.99 and
        // "$4.99".
        server.Replies[prices + "12/prices"] = "{\"_embedded\":{}}";
        // An empty owned list by default; tests overwrite this key before calling start to mark
        // products owned.
        server.Replies["POST /ownership/gog"] = "[]";
    }

    public void Dispose()
    {
        server.Dispose();
    }

    /// <summary>
    /// A gogId of 0 takes the path where the store logs "GoGID not set" and reports itself
    /// unavailable.
    /// </summary>
    private IAPProduct start(ulong gogId = 7)
    {
        DirusProductProvider provider = new GameObject("Dirus").AddComponent<DirusProductProvider>();
        provider.LoadArchetypes(new[]
        {
            new ArchetypeComponent(new ArchetypeID("a")).SetAttribute(CoreAttributes.GOGItemID, (ulong?)11),
            new ArchetypeComponent(new ArchetypeID("b")).SetAttribute(CoreAttributes.GOGItemID, (ulong?)12).SetAttribute(CoreAttributes.Name, new LocalizedString("B"))
                .SetAttribute(CoreAttributes.ProductPricing, new Dictionary<string, int> { { "USD", 299 } })
        });
        store = new GameObject("Store").AddComponent<GoGIAPStoreModel>();
        store.GOGID = gogId;
        store.ProductProvider = provider;
        store.Initialize();
        // Initialization is asynchronous, so frames are pumped until it finishes; the returned
        // product is the one for GOG item 11.
        run(() => store.Initialized);
        return store.Catalog["11"];
    }

    /// <summary>
    /// Time.time counts real seconds, so a condition that never holds returns after about 10
    /// seconds and leaves the following asserts to fail.
    /// </summary>
    private static void run(Func<bool> done)
    {
        float giveUp = Time.time + 10;
        while (!done() && Time.time < giveUp)
            MonoBehaviour.Frame();
    }

    private bool requested(string request)
    {
        return server.Requests.Contains(request);
    }

    [Fact]
    public void StartUp_PricesCatalogAndMarksOwnedProducts()
    {
        server.Replies["POST /ownership/gog"] = "[\"12\"]";
        IAPProduct a = start();
        IAPProduct b = store.Catalog["12"];
        Assert.Equal((4.99f, "$4.99", IAPProductStatus.Available), (a.Price, a.FormattedPrice, a.Status));
        Assert.Equal((2.99f, "$2.99", IAPProductStatus.Purchased), (b.Price, b.FormattedPrice, b.Status));
        Assert.Contains(b, store.OwnedProducts);
        Assert.True(store.IsStoreAvailable);
        Assert.True(requested("POST /ownership/gog {\"session_ticket\":\"" + Ticket + "\",\"app_ids\":[\"11\",\"12\"]}"));
    }

    [Fact]
    public void StartUp_WithoutGOGID_IsNotAvailable()
    {
        start(0);
        Assert.Contains("GoGID not set", log.ToString());
        Assert.False(store.IsStoreAvailable);
    }

    [Theory]
    [InlineData("{\"id\":\"claim-1\"}", IAPProductStatus.Purchased)]
    [InlineData(null, IAPProductStatus.Available)]
    public void Purchase_InstalledDlc_SubmitsClaim(string claimReply, IAPProductStatus expected)
    {
        IAPProduct a = start();
        if (claimReply != null)
            server.Replies["POST /claims/gog"] = claimReply;
        GalaxyInstance.Client.InstalledDlcs.Add(11);
        store.Purchase(a);
        // Waiting only for the claim request is not enough; the status must also leave Purchasing
        // before the outcome is checked.
        run(() => requested("POST /claims/gog [\"11\",\"" + Ticket + "\"]") && a.Status != IAPProductStatus.Purchasing);
        Assert.Equal(expected, a.Status);
        // A successful claim must record "claim-1" both as the unfulfilled entry and as the
        // receipt ID; with no reply set, neither is expected.
        Assert.Equal(claimReply != null, store.UnfulfilledProducts.TryGetValue(a, out string claimId) && claimId == "claim-1" && a.Receipt.Id == "claim-1");
    }

    [Fact]
    public void Purchase_WithoutOverlay_Fails()
    {
        IAPProduct a = start();
        GalaxyInstance.Client.Overlay = OverlayState.OVERLAY_STATE_UNDEFINED;
        store.Purchase(a);
        run(() => a.Status == IAPProductStatus.Failed);
        Assert.Equal(IAPProductStatus.Failed, a.Status);
        Assert.StartsWith("The GOG Galaxy overlay is not available", a.FailReason);
    }

    [Fact]
    public void Purchase_OverlayClosedWithoutBuying_IsAvailableAgain()
    {
        IAPProduct a = start();
        store.Purchase(a);
        // The overlay is left open for 1.2 seconds, long enough for the store page to be opened.
        float closeAt = Time.time + 1.2f;
        run(() => Time.time > closeAt);
        Assert.Equal("https://www.gog.com/game/dlc_a", GalaxyInstance.Client.LastPage);
        GalaxyInstance.Client.OverlayVisible = false;
        run(() => a.Status != IAPProductStatus.Purchasing);
        Assert.Equal(IAPProductStatus.Available, a.Status);
        // The status changes between 1.9 and 3.5 seconds after the overlay closes, not at once.
        Assert.InRange(Time.time - closeAt, 1.9f, 3.5f);
    }

    [Fact]
    public void Uninitialize_DuringPurchase_MakesProductAvailable()
    {
        IAPProduct a = start();
        store.Purchase(a);
        // Waits until the store page has been opened, so Uninitialize interrupts a purchase
        // already in progress.
        run(() => GalaxyInstance.Client.LastPage != null);
        store.Uninitialize();
        run(() => a.Status != IAPProductStatus.Purchasing);
        Assert.Equal(IAPProductStatus.Available, a.Status);
        Assert.False(store.Initialized);
    }

    [Fact]
    public void Ownership_ReconcilesRefundsAndInstalledDlcs()
    {
        server.Replies["POST /ownership/gog"] = "[\"12\"]";
        GalaxyInstance.Client.InstalledDlcs.Add(11);
        IAPProduct a = start();
        run(() => store.UnfulfilledProducts.ContainsKey(a));
        Assert.True(requested("POST /claims/gog [\"12\",\"" + Ticket + "\"]"));
        Assert.True(requested("POST /claims/gog [\"11\",\"" + Ticket + "\"]"));
        // A claim made from ownership reconciliation leaves a null claim ID, unlike the "claim-1"
        // from a purchase.
        Assert.Null(store.UnfulfilledProducts[a]);
        Assert.Equal(IAPProductStatus.Purchased, a.Status);
    }

    [Fact]
    public void Ownership_RefusedRequest_ResubmitsClaimsAndReportsFailure()
    {
        // With no reply for the ownership request, the server answers HTTP 404, which the store
        // logs; it then claims both products.
        server.Replies.TryRemove("POST /ownership/gog", out _);
        start();
        run(() => server.Requests.Count(r => r.StartsWith("POST /claims/gog")) == 2);
        Assert.True(requested("POST /claims/gog [\"11\",\"" + Ticket + "\"]"));
        Assert.True(requested("POST /claims/gog [\"12\",\"" + Ticket + "\"]"));
        Assert.Contains("Failed to get owned products: HTTP 404", log.ToString());
    }

    [Fact]
    public void CheckForDLCPurchase_NamesInstalledDlc()
    {
        start();
        GalaxyInstance.Client.InstalledDlcs.Add(12);
        CheckForDLCPurchase check = new CheckForDLCPurchase("7");
        CommandUtil.Execute(check);
        run(() => check.Completed);
        string text = log.ToString();
        Assert.Contains("Got dlc: a 11" + Environment.NewLine + "Got dlc: b 12" + Environment.NewLine + "DlcInstalled == true", text);
        // The installed message must appear exactly once, not once per DLC found.
        Assert.Single(text.Split(Environment.NewLine), line => line == "DlcInstalled == true");
    }
}
