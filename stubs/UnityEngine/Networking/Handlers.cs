// Stand-in for Unity's web request handlers: UploadHandler(Raw), DownloadHandler(Buffer/Texture/File) and CertificateHandler.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] _data;
        internal UploadHandler() { }
        /// <summary>Sent as the body's Content-Type unless the request sets a Content-Type header itself.</summary>
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data ?? new byte[0]; }
    }

    /// <summary>Receives the response body. The request's background task feeds it; the main thread reads it once the request is done.</summary>
    public class DownloadHandler : IDisposable
    {
        readonly MemoryStream _body = new MemoryStream();
        internal bool _disposed;
        internal DownloadHandler() { }

        /// <summary>The body bytes, or null when no byte arrived.</summary>
        public virtual byte[] data { get { lock (_body) return _body.Length == 0 ? null : _body.ToArray(); } }
        /// <summary>The body decoded as UTF-8 ("" when empty).</summary>
        public virtual string text { get { var d = data; return d == null ? "" : Encoding.UTF8.GetString(d); } }
        public void Dispose() { lock (_body) _disposed = true; OnDispose(); }

        // the transport's side (background thread)
        internal virtual void Begin() { lock (_body) _body.SetLength(0); }
        internal virtual void Receive(byte[] buffer, int count) { lock (_body) if (!_disposed) _body.Write(buffer, 0, count); }
        /// <summary>Called at the end; returns an error text if the body could not be processed.</summary>
        internal virtual string Complete(bool success) => null;
        internal virtual void OnDispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    /// <summary>Decodes the body as a PNG/JPG texture (the decode happens on first access, on the main thread).</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;
        bool _complete;
        public DownloadHandlerTexture(bool readable = true) { }

        public Texture2D texture
        {
            get
            {
                if (_texture != null || !_complete) return _texture;
                var bytes = data;
                var t = new Texture2D(2, 2);
                if (bytes != null && t.LoadImage(bytes)) _texture = t;
                return _texture;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture h))
                throw new InvalidOperationException("Can't get texture content: the request has no DownloadHandlerTexture");
            return h.texture;
        }

        internal override string Complete(bool success)
        {
            _complete = true;
            if (!success) return null;
            var bytes = data;
            if (bytes == null) return "Failed to decode texture: no data";
            try
            {
                using (var s = new MemoryStream(bytes))
                    if (StbImageSharp.ImageInfo.FromStream(s) == null) return "Failed to decode texture: unknown image format";
            }
            catch (Exception) { return "Failed to decode texture: unknown image format"; }
            return null;
        }
    }

    /// <summary>Writes the body straight to a file (folders created); the file is removed when the download fails and removeFileOnAbort is set.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        FileStream _file;
        public DownloadHandlerFile(string path) { _path = path; }
        public bool removeFileOnAbort { get; set; }

        public override byte[] data => null;
        public override string text => null;

        internal override void Begin()
        {
            lock (this)
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(_path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                _file = new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
        }
        internal override void Receive(byte[] buffer, int count) { lock (this) _file?.Write(buffer, 0, count); }
        internal override string Complete(bool success)
        {
            lock (this)
            {
                _file?.Dispose();
                _file = null;
                if (!success && removeFileOnAbort && File.Exists(_path)) File.Delete(_path);
            }
            return null;
        }
        internal override void OnDispose() { lock (this) { _file?.Dispose(); _file = null; } }
    }

    /// <summary>Base of the project's own certificate checks (HTTPS validation itself stays .NET's default here).</summary>
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
    }
}
