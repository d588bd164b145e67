// Test helper: a tiny HTTP server on 127.0.0.1 (free port) answering each path from a table.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Program.Tests
{
    /// <summary>
    /// Starts listening in its constructor and serves requests on background tasks until Dispose
    /// closes the listener.
    /// </summary>
    public sealed class LoopbackHttpServer : IDisposable
    {
        /// <summary>Answer for a request: status code, content type and body (HEAD sends only the length).</summary>
        public delegate (int status, string contentType, byte[] body) Handler(HttpListenerRequest request, byte[] requestBody);

        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are absolute request paths with a leading slash. The dictionary is concurrent
        /// because Serve reads it on pool threads while tests may still call Map.
        /// </summary>
        private readonly ConcurrentDictionary<string, Handler> routes = new ConcurrentDictionary<string, Handler>();

        public string BaseUrl { get; }

        public LoopbackHttpServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // The accept loop runs in the background and is not awaited.
            Task.Run(Loop);
        }

        public string Url(string path) { return BaseUrl + path; }

        /// <summary>
        /// Adds the leading slash, so "a/b" serves "/a/b"; mapping a path again replaces its
        /// handler.
        /// </summary>
        public void Map(string path, Handler handler) { routes["/" + path] = handler; }

        public void MapBytes(string path, byte[] body, string contentType = "application/octet-stream", int status = 200)
        {
            // The handler ignores the request and returns the same array on every call.
            Map(path, (request, requestBody) => (status, contentType, body));
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, this throws and ends the loop.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Each request gets its own task, so a slow handler does not hold up accepting the
                // next one.
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var requestBody = new MemoryStream();
                // The request body is read in full first, so handlers receive it as a byte array.
                context.Request.InputStream.CopyTo(requestBody);
                (int status, string contentType, byte[] body) answer = routes.TryGetValue(context.Request.Url.AbsolutePath, out Handler handler)
                    ? handler(context.Request, requestBody.ToArray())
                    : (404, "text/plain", System.Text.Encoding.UTF8.GetBytes("not found"));
                context.Response.StatusCode = answer.status;
                context.Response.ContentType = answer.contentType;
                // The length is set for HEAD too, so HEAD reports the body size without sending
                // the body.
                context.Response.ContentLength64 = answer.body.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(answer.body, 0, answer.body.Length);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // Any failure, including a throwing handler, aborts the connection instead of
                // sending a response.
                context.Response.Abort();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
