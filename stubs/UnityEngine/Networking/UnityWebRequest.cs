// Stand-in for Unity's UnityWebRequest, UnityWebRequestAsyncOperation and UnityWebRequestTexture: real requests run on a background task, the main thread polls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string _url;
        UploadHandler _upload;
        DownloadHandler _download;
        UnityWebRequestAsyncOperation _operation;
        CancellationTokenSource _cancel;
        volatile bool _done, _aborted, _timedOut;
        Result _result = Result.InProgress;
        string _error;
        long _responseCode = -1, _received, _expected = -1;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler = null, UploadHandler uploadHandler = null)
        {
            _url = url;
            this.method = method;
            _download = downloadHandler;
            _upload = uploadHandler;
        }

        public string url { get => _url; set { CheckNotSent(); _url = value; } }
        public string method { get; set; }
        public UploadHandler uploadHandler { get => _upload; set { CheckNotSent(); _upload = value; } }
        public DownloadHandler downloadHandler { get => _download; set { CheckNotSent(); _download = value; } }
        /// <summary>
        /// The certificate handler is only stored in this stub and never consulted by Send, so
        /// HTTPS uses .NET's default validation, unlike Unity, which calls the handler's
        /// ValidateCertificate during the handshake.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        /// <summary>Seconds before the request is given up (0: never).</summary>
        public int timeout { get; set; }

        public bool isDone => _done;
        public Result result => _done ? _result : Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>"HTTP/1.1 404 Not Found" for protocol errors, the transport's message for connection errors, null on success.</summary>
        public string error => _done ? _error : null;
        public long responseCode => Interlocked.Read(ref _responseCode);
        public float downloadProgress
        {
            get
            {
                if (_done) return 1f;
                long expected = Interlocked.Read(ref _expected);
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _received) / expected) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            CheckNotSent();
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            _headers[name] = value ?? "";
        }

        void CheckNotSent()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its original settings cannot be changed");
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            _operation = new UnityWebRequestAsyncOperation(this);
            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            _cancel.Token.Register(() => { if (!_aborted) _timedOut = true; });

            // the settings are read here, on the main thread; the task only fills the response
            var target = _url;
            var local = WebTransport.LocalPath(target);
            var body = _upload?._data;
            string contentType = null;
            if (body != null) contentType = _headers.TryGetValue("Content-Type", out var ct) ? ct : _upload.contentType ?? "application/octet-stream";
            var headers = new List<KeyValuePair<string, string>>(_headers);
            var verb = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant();
            var token = _cancel.Token;

            var proxy = WebTransport.Proxy;
            Task.Run(() => local != null ? ReadFile(local, token) : Send(target, proxy, verb, headers, body, contentType, token));
            Engine.Track(_operation);
            return _operation;
        }

        async Task Send(string url, string proxy, string verb, List<KeyValuePair<string, string>> headers, byte[] body, string contentType, CancellationToken token)
        {
            string error = null;
            var result = Result.Success;
            bool bodyStarted = false;
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(verb), WebTransport.Rewrite(url, proxy)))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await WebTransport.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        Interlocked.Exchange(ref _responseCode, (long)response.StatusCode);
                        Interlocked.Exchange(ref _expected, response.Content.Headers.ContentLength ?? -1);
                        _download?.Begin();
                        bodyStarted = true;
                        using (var stream = await response.Content.ReadAsStreamAsync(token))
                            await Pump(stream, token);
                        if ((int)response.StatusCode >= 400)
                        {
                            result = Result.ProtocolError;
                            error = $"HTTP/{response.Version.Major}.{response.Version.Minor} {(int)response.StatusCode} {response.ReasonPhrase}".TrimEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = Result.ConnectionError;
                error = Failure(ex);
                Interlocked.CompareExchange(ref _responseCode, 0, -1);
            }
            End(result, error, bodyStarted);
        }

        async Task ReadFile(string path, CancellationToken token)
        {
            string error = null;
            var result = Result.Success;
            bool bodyStarted = false;
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 81920, true))
                {
                    Interlocked.Exchange(ref _expected, stream.Length);
                    _download?.Begin();
                    bodyStarted = true;
                    await Pump(stream, token);
                }
                Interlocked.Exchange(ref _responseCode, 200);
            }
            catch (Exception ex)
            {
                result = Result.ConnectionError;
                error = Failure(ex);
                Interlocked.Exchange(ref _responseCode, 0);
            }
            End(result, error, bodyStarted);
        }

        async Task Pump(Stream stream, CancellationToken token)
        {
            var buffer = new byte[81920];
            int n;
            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                _download?.Receive(buffer, n);
                Interlocked.Add(ref _received, n);
            }
        }

        string Failure(Exception ex)
        {
            if (_aborted) return "Request aborted";
            if (_timedOut || ex is OperationCanceledException) return "Request timeout";
            if (ex is HttpRequestException && ex.InnerException != null && string.IsNullOrEmpty(ex.Message)) return ex.InnerException.Message;
            return ex.Message;
        }

        /// <summary>Publishes the outcome; everything is written before the done flag that the main thread polls.</summary>
        void End(Result result, string error, bool bodyStarted)
        {
            if (_download != null && bodyStarted)
            {
                string processing = null;
                try { processing = _download.Complete(result == Result.Success); }
                catch (Exception ex) { processing = ex.Message; }
                if (processing != null && result == Result.Success) { result = Result.DataProcessingError; error = processing; }
            }
            else if (_download != null)
            {
                try { _download.Complete(false); } catch (Exception) { }
            }
            _result = result;
            _error = error;
            _done = true;
        }

        public void Abort()
        {
            if (_operation == null || _done) return;
            _aborted = true;
            _cancel?.Cancel();
        }

        /// <summary>
        /// This stub always disposes both handlers, unlike Unity, which disposes them only while
        /// disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose are true (their
        /// default).
        /// </summary>
        public void Dispose()
        {
            Abort();
            _download?.Dispose();
            _upload?.Dispose();
        }

        // ---------- factories ----------
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        public static UnityWebRequest Put(string uri, string bodyData)
            => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(bodyData ?? "")));
        /// <summary>Posts the form; an empty form sends no body. The form's Content-Type belongs to its upload handler, so replacing the handler replaces it.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer());
            if (formData == null) return request;
            var data = formData.data;
            var headers = formData.headers;
            if (data.Length > 0)
                request._upload = new UploadHandlerRaw(data) { contentType = headers.TryGetValue("Content-Type", out var ct) ? ct : null };
            foreach (var h in headers)
                if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.SetRequestHeader(h.Key, h.Value);
            return request;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true));
    }
}
