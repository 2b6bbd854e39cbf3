// Stand-in for TextMesh Pro's text components: TMP_Text, TextMeshProUGUI, and the link data of TMP_TextInfo (no text layout).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>TextMesh Pro text; the input script prints `text="…"`. Not abstract here (unlike TMP's), so that a placeholder asked for a TMP_Text gets one.</summary>
    public class TMP_Text : MaskableGraphic, IScriptDescribed
    {
        string _text = "";
        string _parsedFor;
        TMP_TextInfo _textInfo;

        public virtual string text { get => _text; set => _text = value ?? ""; }

        /// <summary>The links of the text as it is now (TMP fills this when it lays the text out).</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                // Parsed again on read whenever the text changed, whereas TMP's textInfo stays
                // stale until the mesh updates or ForceMeshUpdate runs.
                if (_textInfo == null || _parsedFor != _text) ForceMeshUpdate();
                return _textInfo;
            }
        }
        public void ForceMeshUpdate()
        {
            _parsedFor = _text;
            _textInfo = TMP_TextInfo.Parse(_text);
        }

        string IScriptDescribed.ScriptDescribe() => "text=" + Quote(_text);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        static readonly Regex Link = new Regex("<link=[\"']?([^\"'>]*)[\"']?>(.*?)</link>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;

        /// <summary>Finds the text's `&lt;link="id"&gt;…&lt;/link&gt;` tags, in order.</summary>
        internal static TMP_TextInfo Parse(string text)
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(text)) links.Add(new TMP_LinkInfo(m.Groups[1].Value));
            return new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
        }
    }

    public struct TMP_LinkInfo
    {
        readonly string _id;
        internal TMP_LinkInfo(string id) { _id = id; }
        public string GetLinkID() => _id ?? "";
    }
}
