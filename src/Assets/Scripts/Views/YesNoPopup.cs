/*
 * Drives a one-shot yes/no popup. SetPopup writes the message and both button labels, then wires
 * the yes, no and close buttons. Each of those buttons runs its optional callback and then
 * destroys the popup's game object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YesNoPopup : MonoBehaviour
{
    public Button YesButton;
    public Button NoButton;
    public Button CloseButton;
    public TextMeshProUGUI Content;

    public void SetPopup(string contentmsg, string yesmsg, string nomsg, Action yesaction, Action noaction, Action closeaction)
    {
        Content.text = contentmsg;
        // Each label is a TextMeshProUGUI on a child named "Text" under its button. The close
        // button gets no label.
        YesButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = yesmsg;
        NoButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = nomsg;

        // The callback runs before DestroyPopup, so it still sees the popup alive. A null action
        // is skipped and the popup still closes.
        YesButton.onClick.AddListener(() =>
        {
            if (yesaction != null)
                yesaction();
            DestroyPopup();
        }
        );
        NoButton.onClick.AddListener(() =>
        {
            if (noaction != null)
                noaction();
            DestroyPopup();
        }
        );
        CloseButton.onClick.AddListener(() =>
        {
            if (closeaction != null)
                closeaction();
            DestroyPopup();
        }
        );
    }

    private void DestroyPopup()
    {
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();
        Destroy(this.gameObject);
    }
}
