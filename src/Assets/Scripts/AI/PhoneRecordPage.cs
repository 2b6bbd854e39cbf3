// Project class missing from the sources, rewritten from its caller (WebPelbeRo: the phone layout's history button opens it).
using UnityEngine;

//The history (record) page of the phone layout, on the AI menu's bottom panel.
public class PhoneRecordPage : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
        Transform historyList = transform.Find("HistoryList");
        if (historyList != null)
        {
            historyList.gameObject.SetActive(true);
        }
    }
}
