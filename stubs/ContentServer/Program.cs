// Replacement for the content hub server: serves a hub folder (root documents, device registry,
// error reports, media files) over HTTP on 127.0.0.1, for the app run by the Player and for tests.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            string hub = "hub", data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--hub": hub = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            using (var server = HubServer.Start(hub, port, data))
            {
                Console.WriteLine("Content server on {0}, hub {1}, state {2}", server.BaseUrl, server.HubDir, server.StateDir);
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                quit.Wait();
            }
        }
    }

    /// <summary>
    /// Serves one hub folder: root.json (+ hubs/NAME/root.json under /hubs/NAME), hubs.json and media/.
    /// Files are read per request, so a test may edit them while the server runs.
    /// </summary>
    public sealed class HubServer : IDisposable
    {
        private readonly HttpListener listener;
        private readonly object stateLock = new object();

        public string HubDir { get; }
        public string StateDir { get; }
        public int Port { get; }
        /// <summary>http://127.0.0.1:PORT (no trailing slash), the app's apiUrl.</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port;
        public string MediaDir => Path.Combine(HubDir, "media");
        public string DevicesFile => Path.Combine(StateDir, "devices.json");
        /// <summary>One JSON report per line.</summary>
        public string ReportsFile => Path.Combine(StateDir, "reports.jsonl");

        private HubServer(HttpListener listener, int port, string hubDir, string stateDir)
        {
            this.listener = listener;
            Port = port;
            HubDir = hubDir;
            StateDir = stateDir;
        }

        /// <summary>Starts serving hubDir; port 0 takes a free loopback port; stateDir defaults to "state" beside the hub folder.</summary>
        public static HubServer Start(string hubDir, int port = 0, string stateDir = null)
        {
            hubDir = Path.GetFullPath(hubDir);
            stateDir = Path.GetFullPath(stateDir ?? Path.Combine(Path.GetDirectoryName(hubDir), "state"));
            Directory.CreateDirectory(stateDir);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    continue;
                }
                var server = new HubServer(listener, p, hubDir, stateDir);
                Task.Run(server.Loop);
                return server;
            }
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            try
            {
                string baseUrl = req.Url.GetLeftPart(UriPartial.Authority);
                string path = req.Url.AbsolutePath;
                string method = req.HttpMethod;
                string rootFile = Path.Combine(HubDir, "root.json");

                // A further hub of hubs.json lives under /hubs/NAME, with its root document in hub/hubs/NAME/root.json.
                var sub = Regex.Match(path, "^/hubs/([^/]+)(/.*)$");
                if (sub.Success)
                {
                    rootFile = Path.Combine(HubDir, "hubs", sub.Groups[1].Value, "root.json");
                    path = sub.Groups[2].Value;
                }

                if (method == "GET" && (path == "/api/v5/media" || path == "/api/v5/debug/media") && File.Exists(rootFile))
                    Send(res, 200, "application/json", RootDocument(rootFile, baseUrl));
                else if (method == "POST" && path == "/api/device")
                    Send(res, 200, "application/json", RegisterDevice(ReadBody(req), baseUrl).ToString(Formatting.None));
                else if (method == "POST" && path == "/api/device/report")
                {
                    string line = ReadBody(req).ToString(Formatting.None);
                    lock (stateLock)
                        File.AppendAllText(ReportsFile, line + "\n");
                    Send(res, 200, "application/json", "{\"success\":true}");
                }
                else if ((method == "GET" || method == "HEAD") && path.StartsWith("/media/"))
                    SendFile(res, Uri.UnescapeDataString(path.Substring(7)), method == "GET");
                else
                    Send(res, 404, "application/json", "{\"success\":false,\"code\":404,\"reason\":\"not found\"}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ContentServer: {0} {1} failed: {2}", req.HttpMethod, req.Url, e);
                try
                {
                    Send(res, 500, "application/json", JsonConvert.SerializeObject(new { success = false, code = 500, reason = e.Message }));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try { res.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The root document with each media's "files" ({quality: file name in media/}) turned into
        /// "urls" (kept even when the file is absent, which then answers 404) and "filesizes" (present files only).
        /// </summary>
        private string RootDocument(string rootFile, string baseUrl)
        {
            string text = File.ReadAllText(rootFile);
            JObject root;
            try
            {
                root = ParseObject(text);
            }
            catch (JsonReaderException)
            {
                return text; // served as it is, so that broken hub data can be tried
            }
            if (root["media"] is JArray mediaList)
            {
                foreach (var media in mediaList)
                {
                    if (!(media is JObject item) || !(item["files"] is JObject files))
                        continue;
                    var urls = item["urls"] as JObject ?? new JObject();
                    var sizes = item["filesizes"] as JObject ?? new JObject();
                    foreach (var file in files.Properties())
                    {
                        string name = (string)file.Value;
                        var info = new FileInfo(Path.Combine(MediaDir, name));
                        urls[file.Name] = baseUrl + "/media/" + Uri.EscapeDataString(name);
                        if (info.Exists)
                            sizes[file.Name] = info.Length;
                    }
                    item["urls"] = urls;
                    item["filesizes"] = sizes;
                    item.Remove("files");
                }
            }
            return root.ToString(Formatting.None);
        }

        /// <summary>Stores the device (a new code when it sent none) and answers with the hubs of hubs.json pointed at this server.</summary>
        private JObject RegisterDevice(JObject body, string baseUrl)
        {
            string code = (string)body["deviceCode"];
            lock (stateLock)
            {
                var devices = File.Exists(DevicesFile) ? ParseObject(File.ReadAllText(DevicesFile)) : new JObject();
                if (string.IsNullOrEmpty(code))
                {
                    do
                        code = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
                    while (devices[code] != null);
                }
                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                body["deviceCode"] = code;
                body["registered"] = devices[code]?["registered"] ?? now;
                body["lastSeen"] = now;
                devices[code] = body;
                File.WriteAllText(DevicesFile, devices.ToString());
            }

            var answer = ParseObject(File.ReadAllText(Path.Combine(HubDir, "hubs.json")));
            if (answer["hubs"] is JArray hubs)
            {
                foreach (var hub in hubs)
                {
                    if (hub["apiSetting"] is JObject api && !IsAbsolute((string)api["apiUrl"]))
                        api["apiUrl"] = baseUrl + (string)api["apiUrl"];
                    if (hub["iconUrl"] is JValue icon && icon.Type == JTokenType.String && !IsAbsolute((string)icon))
                        hub["iconUrl"] = baseUrl + "/media/" + Uri.EscapeDataString((string)icon);
                }
            }
            answer["success"] = true;
            answer["deviceCode"] = code;
            return answer;
        }

        private void SendFile(HttpListenerResponse res, string name, bool withBody)
        {
            var info = new FileInfo(Path.Combine(MediaDir, name));
            if (name.Length == 0 || name != Path.GetFileName(name) || !info.Exists)
            {
                Send(res, 404, "text/plain", "not found");
                return;
            }
            res.StatusCode = 200;
            res.ContentType = MimeOf(info.Extension);
            res.ContentLength64 = info.Length;
            if (withBody)
            {
                using (var stream = info.OpenRead())
                    stream.CopyTo(res.OutputStream);
            }
        }

        private static void Send(HttpListenerResponse res, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            res.StatusCode = status;
            res.ContentType = contentType + "; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>A JSON object body, or form fields (name[] collected into an array).</summary>
        private static JObject ReadBody(HttpListenerRequest req)
        {
            string text;
            using (var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
                text = reader.ReadToEnd().Trim();
            if (text.StartsWith("{"))
                return ParseObject(text);
            var form = new JObject();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                string key = WebUtility.UrlDecode(kv[0]);
                string value = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
                if (key.EndsWith("[]"))
                {
                    key = key.Substring(0, key.Length - 2);
                    if (!(form[key] is JArray list))
                        form[key] = list = new JArray();
                    list.Add(value);
                }
                else
                    form[key] = value;
            }
            return form;
        }

        /// <summary>Parses without turning date strings into dates, so "2024-01-31 12:00:00" goes out unchanged.</summary>
        private static JObject ParseObject(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private static bool IsAbsolute(string url)
        {
            return url != null && (url.StartsWith("http://") || url.StartsWith("https://"));
        }

        private static string MimeOf(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".mp4": return "video/mp4";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".mp3": return "audio/mpeg";
                case ".json": return "application/json";
                default: return "application/octet-stream";
            }
        }
    }
}
