// Stand-in for Unity Localization's LocalizedString and LocalizeStringEvent (no string tables here: an entry reads as its key).
using System;
using UnityEngine.Events;

namespace UnityEngine.Localization
{
    /// <summary>A reference to a table entry. Without string tables the localized value is the entry key.</summary>
    [Serializable]
    public class LocalizedString
    {
        /// <summary>
        /// Plain strings here, whereas Localization types these as TableReference and
        /// TableEntryReference structs.
        /// </summary>
        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }
        public string GetLocalizedString() => TableEntryReference ?? "";
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Raises OnUpdateString with the entry's value when the entry changes (a scene would wire it to a text).</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        public LocalizedString StringReference { get; set; } = new LocalizedString();
        public UnityEvent<string> OnUpdateString { get; set; } = new UnityEvent<string>();

        public void SetEntry(string entryName)
        {
            StringReference.TableEntryReference = entryName;
            RefreshString();
        }

        public void RefreshString() => OnUpdateString.Invoke(StringReference.GetLocalizedString());
    }
}
