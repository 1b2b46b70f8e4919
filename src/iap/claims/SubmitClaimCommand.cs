/*
 * Posts the claim strings as a JSON array to DirusURL/claims/<storeName> with a 30-second limit.
 * It then calls onFailure with the request's status text, or onSuccess with the reply parsed into
 * a ClaimResponse. It is a Command, so nothing is sent until a coroutine steps it.
 */
using System;
using System.Collections;
using System.Text;
using Canis.json;
using solnerex.core.commands;
using solnerex.core.config;
using solnerex.core.networking.commands;
using solnerex.core.networking.downloadHandlers;
using UnityEngine.Networking;

namespace iap.claims
{
    public class SubmitClaimCommand : Command
    {
        private readonly string storeName;
        private readonly Action<ClaimResponse> onSuccess;
        private readonly Action<string> onFailure;
        private readonly string[] claimData;

        public SubmitClaimCommand(string storeName, Action<ClaimResponse> onSuccess, Action<string> onFailure, string[] claimData)
        {
            this.storeName = storeName;
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;
            this.claimData = claimData;
        }

        protected override IEnumerator execute()
        {
            SolnerexWebRequestCommand request = new SolnerexWebRequestCommand(ServerConfig.DirusURL + "/claims/" + storeName, UnityWebRequest.kHttpVerbPOST, Encoding.UTF8.GetBytes(JSON.ToJSON(claimData, false)), new SolnerexDownloadHandlerMemory(), null, 30, "application/json");
            // Yielding the request lets the runner step it as a nested routine; Response is set
            // only once the request ends.
            yield return request;
            if (request.Response.HasHttpError || request.Response.HasNetworkError)
                onFailure(request.Status());
            else
                onSuccess(JSON.Deserialize<ClaimResponse>(request.Response.Text));
        }
    }
}
