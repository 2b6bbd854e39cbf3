/*
 * Shows a fixed localized heading above text passed in by the caller. Start caches both labels, so
 * UpdateValue works only after Start has run.
 */
using TMPro;
using UnityEngine;

public class SelectingHintPanel : MonoBehaviour
{
    private TextMeshProUGUI title;
    private TextMeshProUGUI selectingText;

    public static SelectingHintPanel Instance { get; private set; }

    private void Start()
    {
        Instance = this;

        title = transform.Find("SelectingText").GetComponent<TextMeshProUGUI>();
        selectingText = transform.Find("ContextText").GetComponent<TextMeshProUGUI>();
    }

    public void UpdateValue(string value)
    {
        title.text = VersionSelect.Instance.GetLangContext()[182][VersionSelect.Instance.GetLangIndex()];
        selectingText.text = value;
    }
}
