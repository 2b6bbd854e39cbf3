/*
 * Opens the link under the mouse when this GameObject's TextMeshPro text is clicked. It finds the
 * clicked link's index, then passes that link's ID to Application.OpenURL. A click that lands on
 * no link returns -1 and opens nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class TmpLinkHandler : MonoBehaviour, IPointerClickHandler
{
    private TMP_Text tmpText;

    private void Awake()
    {
        tmpText = GetComponent<TMP_Text>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, Input.mousePosition, null);
        Debug.Log(linkIndex);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
            string url = linkInfo.GetLinkID();
            Application.OpenURL(url);
            Debug.Log("Clicked link: " + url);
        }
    }
}
