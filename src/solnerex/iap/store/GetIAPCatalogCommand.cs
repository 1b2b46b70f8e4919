/*
 * Fetches DirusURL/catalog/<StoreName> and adds one IAPProduct per entry to the model's Catalog,
 * keyed by productID. A repeated id replaces the earlier product, and entries already in the
 * catalog stay. On an HTTP or network failure it logs through the model and adds nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Canis.json;
using Canis.utils.ids;
using solnerex.core.commands;
using solnerex.core.config;
using solnerex.core.networking.commands;
using solnerex.core.networking.downloadHandlers;
using UnityEngine.Networking;

namespace solnerex.iap.store
{
    public class GetIAPCatalogCommand : Command
    {
        private readonly IAPStoreModel model;

        public GetIAPCatalogCommand(IAPStoreModel model)
        {
            this.model = model;
        }

        protected override IEnumerator execute()
        {
            SolnerexWebRequestCommand request = new SolnerexWebRequestCommand(ServerConfig.DirusURL + "/catalog/" + model.StoreName, UnityWebRequest.kHttpVerbGET, null, new SolnerexDownloadHandlerMemory(), null, 30, null);
            yield return request;
            if (request.Response.HasHttpError || request.Response.HasNetworkError)
            {
                model.LogError("Failed to get the catalog: " + request.Status());
                yield break;
            }
            // Each entry needs a string productID, archetypeID and label, or a cast or lookup
            // throws; other fields such as price stay default, and Status is Available.
            foreach (Dictionary<string, object> entry in JSON.Deserialize<Dictionary<string, object>[]>(request.Response.Text))
            {
                IAPProduct product = new IAPProduct { ProductID = (string)entry["productID"], ArchetypeID = new ArchetypeID((string)entry["archetypeID"]), Label = (string)entry["label"] };
                model.Catalog[product.ProductID] = product;
            }
        }
    }
}
