// Project class missing from the sources, rewritten from its caller (WebPelbeRo's big history list and its delete).
using UnityEngine;

//A button of the big history list: TargetHistory is the history item (with its AIImage) that it shows, deleted with it.
public class AIHistoryButton : MonoBehaviour
{
    public GameObject TargetHistory;
}
