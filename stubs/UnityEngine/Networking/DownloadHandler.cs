// Stand-in for the Unity engine (package com.unity.modules.unitywebrequest): download and upload handlers. UnityWebRequest calls them on the main thread.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public byte[] data { get { return GetData(); } }

        protected virtual byte[] GetData() { return null; }
        /// <summary>
        /// This always decodes as UTF-8, while Unity uses the charset named in the response
        /// Content-Type and falls back to UTF-8 only when none is given.
        /// </summary>
        protected virtual string GetText() { var d = GetData(); return d == null ? "" : Encoding.UTF8.GetString(d); }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { ReceiveContentLength((int)contentLength); }
        [Obsolete] protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() { return 0f; }
        public virtual void Dispose() { }

        internal virtual bool Receive(byte[] chunk, int count) { return ReceiveData(chunk, count); }
        internal void ContentLength(ulong length) { ReceiveContentLengthHeader(length); }
        internal void Complete() { if (isDone) return; isDone = true; CompleteContent(); }
        internal virtual void Abort() { isDone = true; }
        internal float Progress() { return GetProgress(); }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Stream = new MemoryStream();
        protected override bool ReceiveData(byte[] data, int dataLength) { m_Stream.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { return m_Stream.ToArray(); }
    }

    /// <summary>Streams the body into a file; its folder is created; removeFileOnAbort deletes it on Abort.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        FileStream m_File;
        ulong m_Expected, m_Received;

        public DownloadHandlerFile(string path) { m_Path = path; }
        public bool removeFileOnAbort { get; set; }

        FileStream File()
        {
            if (m_File == null)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(m_Path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                m_File = new FileStream(m_Path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            return m_File;
        }
        void Close() { m_File?.Dispose(); m_File = null; }

        protected override void ReceiveContentLengthHeader(ulong contentLength) { m_Expected = contentLength; File(); }
        protected override bool ReceiveData(byte[] data, int dataLength) { File().Write(data, 0, dataLength); m_Received += (ulong)dataLength; return true; }
        protected override void CompleteContent() { File(); Close(); }
        protected override float GetProgress() { return m_Expected > 0 ? Mathf.Clamp01((float)m_Received / m_Expected) : 0f; }
        protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported"); }
        protected override string GetText() { throw new NotSupportedException("String access is not supported"); }
        internal override void Abort()
        {
            base.Abort();
            Close();
            if (removeFileOnAbort && System.IO.File.Exists(m_Path)) System.IO.File.Delete(m_Path);
        }
        public override void Dispose() { Close(); }
    }

    /// <summary>Base for script download handlers; with a preallocated buffer the data arrive through that buffer.</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        readonly byte[] m_Buffer;
        public DownloadHandlerScript() { }
        internal override bool Receive(byte[] chunk, int count)
        {
            if (m_Buffer == null) return ReceiveData(chunk, count);
            for (int off = 0; off < count; off += m_Buffer.Length)
            {
                int n = Math.Min(m_Buffer.Length, count - off);
                Buffer.BlockCopy(chunk, off, m_Buffer, 0, n);
                if (!ReceiveData(m_Buffer, n)) return false;
            }
            return true;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }
}
