// Stand-in for the game's Dirus server and the GOG web API (not either server): an HttpListener on 127.0.0.1 at a free
// port. It answers each "METHOD /path" with the reply set for it, 404 otherwise, and keeps the requests it got
// ("METHOD /path body"). It verifies no purchase.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Servers
{
    public class StandInServer : IDisposable
    {
        public readonly ConcurrentDictionary<string, string> Replies = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly string URL;
        private readonly HttpListener listener = new HttpListener();

        public StandInServer()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            URL = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add(URL + "/");
            listener.Start();
            listener.BeginGetContext(answer, null);
        }

        private void answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(answer, null);
            }
            catch (Exception)
            {
                return;
            }
            string key = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
            Requests.Enqueue(key + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
            string reply;
            context.Response.StatusCode = Replies.TryGetValue(key, out reply) ? 200 : 404;
            byte[] body = Encoding.UTF8.GetBytes(reply ?? "");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
