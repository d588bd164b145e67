// Stand-in for the Unity engine (package com.unity.modules.unitywebrequest): UnityWebRequest over System.Net.Http.HttpClient (and file:// reads).
// The transfer runs on a background task and reads the body in chunks; handler callbacks, isDone and completed happen on the main thread inside the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> s_Running = new List<UnityWebRequest>();

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders;
        readonly ConcurrentQueue<Action> m_MainThread = new ConcurrentQueue<Action>();
        readonly SemaphoreSlim m_Window = new SemaphoreSlim(32);
        CancellationTokenSource m_Cancel;
        UnityWebRequestAsyncOperation m_Operation;
        long m_ContentLength = -1;
        bool m_Started, m_Aborted, m_Disposed;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }
        [Obsolete] public bool isNetworkError { get { return result == Result.ConnectionError || result == Result.DataProcessingError; } }
        [Obsolete] public bool isHttpError { get { return result == Result.ProtocolError; } }
        public float downloadProgress
        {
            get
            {
                if (!m_Started) return -1f;
                if (isDone) return 1f;
                if (downloadHandler != null) { float p = downloadHandler.Progress(); if (p > 0f) return p; }
                return m_ContentLength > 0 ? Mathf.Clamp01((float)downloadedBytes / m_ContentLength) : 0f;
            }
        }

        // --- factories (Unity ~2019 API) ---
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

        public void SetRequestHeader(string name, string value)
        {
            if (m_Started) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            m_RequestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) { return m_RequestHeaders.TryGetValue(name, out var v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return m_ResponseHeaders; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Started) throw new InvalidOperationException("UnityWebRequest has already been sent. You cannot send it again.");
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            m_Started = true;
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            lock (s_Running) s_Running.Add(this);
            Host.onFrame -= PumpAll; Host.onFrame += PumpAll;
            Host.onReset -= DropAll; Host.onReset += DropAll;
            Task.Run(() => Transfer(m_Cancel.Token));
            return m_Operation;
        }

        public void Abort()
        {
            if (!m_Started || isDone) return;
            m_Aborted = true;
            try { m_Cancel.Cancel(); } catch (ObjectDisposedException) { }
            Finish(Result.ConnectionError, "Request aborted");
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            Abort();
            m_Disposed = true;
            lock (s_Running) s_Running.Remove(this);
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        // --- main thread ---
        static void PumpAll()
        {
            UnityWebRequest[] running;
            lock (s_Running) running = s_Running.ToArray();
            foreach (var r in running) r.Pump();
        }

        /// <summary>Host.Reset: running requests are cancelled without callbacks.</summary>
        static void DropAll()
        {
            lock (s_Running)
            {
                foreach (var r in s_Running) { r.m_Aborted = true; try { r.m_Cancel.Cancel(); } catch (ObjectDisposedException) { } }
                s_Running.Clear();
            }
        }

        void Pump()
        {
            while (!isDone && m_MainThread.TryDequeue(out var action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (isDone) lock (s_Running) s_Running.Remove(this);
            else if (m_Operation != null) m_Operation.progress = Mathf.Clamp01(downloadProgress);
        }

        void Post(Action a) { if (!m_Aborted) m_MainThread.Enqueue(a); }

        void Finish(Result r, string err)
        {
            if (isDone) return;
            if (m_Aborted) downloadHandler?.Abort();
            else downloadHandler?.Complete();
            result = r;
            error = err;
            isDone = true;
            lock (s_Running) s_Running.Remove(this);
            m_Operation?.Finish();
        }

        void OnHeaders(long code, Dictionary<string, string> headers, long length)
        {
            responseCode = code;
            m_ResponseHeaders = headers;
            m_ContentLength = length;
            if (length >= 0 && downloadHandler != null) downloadHandler.ContentLength((ulong)length);
        }

        void OnChunk(byte[] chunk, int count)
        {
            m_Window.Release();
            if (isDone) return;
            downloadedBytes += (ulong)count;
            if (downloadHandler != null && !downloadHandler.Receive(chunk, count))
            {
                m_Aborted = true;
                m_Cancel.Cancel();
                Finish(Result.DataProcessingError, "Failed to receive data");
            }
        }

        // --- background task ---
        async Task Transfer(CancellationToken token)
        {
            try
            {
                Uri u;
                if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out u))
                {
                    Post(() => Finish(Result.ConnectionError, "Cannot resolve destination host"));
                    return;
                }
                if (u.IsFile)
                {
                    using (var fs = new FileStream(u.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        long len = fs.Length;
                        Post(() => OnHeaders(200, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["Content-Length"] = len.ToString() }, len));
                        if (method != kHttpVerbHEAD) await ReadBody(fs, token);
                    }
                    Post(() => Finish(Result.Success, null));
                    return;
                }
                using (var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), u))
                {
                    byte[] body = uploadHandler?.data;
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        string ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    }
                    foreach (var h in m_RequestHeaders)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var resp = await s_Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        // uploadedBytes goes from zero to the whole body length only once the
                        // response headers arrive, unlike Unity, which counts bytes as they are
                        // sent.
                        if (body != null) { ulong n = (ulong)body.Length; Post(() => uploadedBytes = n); }
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        long len = resp.Content.Headers.ContentLength ?? -1;
                        int code = (int)resp.StatusCode;
                        Post(() => OnHeaders(code, headers, len));
                        if (method != kHttpVerbHEAD)
                            using (var stream = await resp.Content.ReadAsStreamAsync(token))
                                await ReadBody(stream, token);
                        string status = code >= 400 ? string.Format("HTTP/{0} {1} {2}", resp.Version.ToString(2), code, resp.ReasonPhrase) : null;
                        Post(() => Finish(code >= 400 ? Result.ProtocolError : Result.Success, status));
                    }
                }
            }
            catch (Exception e)
            {
                string msg = m_Cancel.IsCancellationRequested && !m_Aborted ? "Request timeout" : (e.InnerException ?? e).Message;
                Post(() => Finish(Result.ConnectionError, msg));
            }
        }

        async Task ReadBody(Stream stream, CancellationToken token)
        {
            while (true)
            {
                await m_Window.WaitAsync(token);
                var buffer = new byte[64 * 1024];
                int n = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                if (n <= 0) { m_Window.Release(); return; }
                Post(() => OnChunk(buffer, n));
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; internal set; }
        internal void Finish() { Complete(); }
    }
}
