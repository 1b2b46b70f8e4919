/*
 * Runs one HTTP request as a Command through a single HttpClient shared by every instance. execute
 * builds the message, starts an async send and yields null until the task ends, so the driving
 * coroutine polls it once per step instead of blocking. It then fills the download handler and
 * Response. HasHttpError means a status of 400 or more, and HasNetworkError means a failed or
 * timed-out send. Status gives the caller a short text for either case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using solnerex.core.commands;
using solnerex.core.networking.downloadHandlers;

namespace solnerex.core.networking.commands
{
    public class SolnerexWebRequestCommand : Command
    {
        private static readonly HttpClient client = new HttpClient();

        public class WebResponseData
        {
            public bool HasHttpError;
            public bool HasNetworkError;
            public string Text;
        }

        private readonly string url;
        private readonly string method;
        private readonly byte[] body;
        private readonly SolnerexDownloadHandlerMemory downloadHandler;
        private readonly Dictionary<string, string> headers;
        /// <summary>
        /// Seconds; one token covers both sending and reading the body.
        /// </summary>
        private readonly int timeout;
        private readonly string contentType;
        /// <summary>
        /// Written by send when a response arrives; it stays 0 if none does.
        /// </summary>
        private int statusCode;
        private string error;

        public WebResponseData Response { get; private set; }

        public SolnerexWebRequestCommand(string url, string method, byte[] body, SolnerexDownloadHandlerMemory downloadHandler, Dictionary<string, string> headers, int timeout, string contentType)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.downloadHandler = downloadHandler;
            this.headers = headers;
            this.timeout = timeout;
            this.contentType = contentType;
        }

        protected override IEnumerator execute()
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                // A content type is set only when there is a body, so the catalog GET sends none.
                if (contentType != null)
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Task<byte[]> task = send(request);
            while (!task.IsCompleted)
                yield return null;
            // A 404 still succeeds here: its body is kept and only statusCode marks it. A cancel
            // from the timeout gives "Request timed out"; any other failure gives the innermost
            // exception's message.
            if (task.IsCompletedSuccessfully)
                downloadHandler.data = task.Result;
            else
                error = task.IsCanceled ? "Request timed out" : task.Exception.GetBaseException().Message;
            // Text is null when no body was read.
            Response = new WebResponseData { HasHttpError = statusCode >= 400, HasNetworkError = error != null, Text = downloadHandler.text };
        }

        private async Task<byte[]> send(HttpRequestMessage request)
        {
            using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
            {
                HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                statusCode = (int)response.StatusCode;
                return await response.Content.ReadAsByteArrayAsync(cancel.Token);
            }
        }

        public string Status()
        {
            return error ?? "HTTP " + statusCode;
        }
    }
}
