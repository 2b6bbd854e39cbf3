// Stand-in for Unity's WWWForm: fields and files encoded as application/x-www-form-urlencoded, or multipart/form-data once a file is added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps fields and files as parts in the order they are added and encodes them afresh on each
    /// read of data, as name=value pairs joined by &amp; until AddBinaryData is first called, then
    /// as multipart sections split by the random 40-character boundary that headers also names, so
    /// headers should be read after the last part is added.
    /// </summary>
    public class WWWForm
    {
        sealed class Part { public string Name; public byte[] Data; public string FileName; public string MimeType; }

        readonly List<Part> _parts = new List<Part>();
        readonly string _boundary;
        bool _multipart;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var b = new StringBuilder();
            var rng = new System.Random();
            for (int i = 0; i < 40; i++) b.Append(chars[rng.Next(chars.Length)]);
            _boundary = b.ToString();
        }

        public void AddField(string fieldName, string value) =>
            _parts.Add(new Part { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? ""), MimeType = "text/plain; charset=\"utf-8\"" });
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            _multipart = true;
            _parts.Add(new Part
            {
                Name = fieldName,
                Data = contents ?? new byte[0],
                FileName = fileName ?? fieldName + ".dat",
                MimeType = mimeType ?? "application/octet-stream",
            });
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = _multipart ? "multipart/form-data; boundary=" + _boundary : "application/x-www-form-urlencoded",
        };

        /// <summary>The encoded body (empty for an empty form).</summary>
        public byte[] data
        {
            get
            {
                if (!_multipart)
                {
                    var sb = new StringBuilder();
                    foreach (var p in _parts)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(WebUtility.UrlEncode(p.Name)).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(p.Data)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                using (var ms = new MemoryStream())
                {
                    void Write(string s) { var bytes = Encoding.UTF8.GetBytes(s); ms.Write(bytes, 0, bytes.Length); }
                    foreach (var p in _parts)
                    {
                        Write("--" + _boundary + "\r\n");
                        Write("Content-Type: " + p.MimeType + "\r\n");
                        Write("Content-Disposition: form-data; name=\"" + p.Name + "\"" + (p.FileName != null ? "; filename=\"" + p.FileName + "\"" : "") + "\r\n\r\n");
                        ms.Write(p.Data, 0, p.Data.Length);
                        Write("\r\n");
                    }
                    Write("--" + _boundary + "--\r\n");
                    return ms.ToArray();
                }
            }
        }
    }
}
