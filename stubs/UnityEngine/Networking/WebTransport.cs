// Stand-in for the transport under Unity's UnityWebRequest: real HTTP through HttpClient (with the UNITY_WEB_PROXY rewrite) and local file reads.
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine.Networking
{
    internal static class WebTransport
    {
        /// <summary>One client for every request (redirects followed, no cookie jar, no client-wide timeout).</summary>
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 32,
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.All,
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>The setting's value, read at each request ("" counts as unset).</summary>
        internal static string Proxy
        {
            get { var p = Environment.GetEnvironmentVariable("UNITY_WEB_PROXY"); return string.IsNullOrWhiteSpace(p) ? null : p.Trim(); }
        }

        /// <summary>The local file a URL names (file:// URLs and plain paths), or null for a web URL.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.LocalPath : url.Substring(5);
            return url.Contains("://") ? null : url;
        }

        /// <summary>http(s)://host[:port]/path?query → $UNITY_WEB_PROXY/host/path?query (the port and fragment dropped).</summary>
        internal static string Rewrite(string url, string proxy)
        {
            int sep = url.IndexOf("://", StringComparison.Ordinal);
            if (proxy == null || sep < 0) return url;
            var scheme = url.Substring(0, sep).ToLowerInvariant();
            if (scheme != "http" && scheme != "https") return url;
            var rest = url.Substring(sep + 3);
            int end = rest.IndexOfAny(new[] { '/', '?', '#' });
            var authority = end < 0 ? rest : rest.Substring(0, end);
            var tail = end < 0 ? "" : rest.Substring(end);
            int hash = tail.IndexOf('#');
            if (hash >= 0) tail = tail.Substring(0, hash);
            if (!tail.StartsWith("/")) tail = "/" + tail;
            var host = authority.Substring(authority.LastIndexOf('@') + 1);
            if (host.StartsWith("[")) host = host.Substring(0, host.IndexOf(']') + 1);
            else if (host.Contains(':')) host = host.Substring(0, host.IndexOf(':'));
            return proxy.TrimEnd('/') + "/" + host + tail;
        }
    }
}
