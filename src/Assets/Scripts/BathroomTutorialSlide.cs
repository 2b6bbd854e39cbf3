/*
 * Drives a paged tutorial built on a SimpleScrollSnap. The next and previous buttons step through
 * the panels, and pressing next on the last panel or previous on the first closes the slide.
 * Closing sets the DesignController's IsWatchedBathroomTutorialSlideAgain flag and deactivates
 * this object. It then starts the step fade named by the current room's name plus a fixed suffix,
 * and calls ShibarakuShowHightlight on each floor of that room. OnActive rewinds to the first
 * panel and needs Start to have run first, so that ScrollContent is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class BathroomTutorialSlide : MonoBehaviour
{
    private Button nextPageBtn;
    private Button prevPageBtn;
    private DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap ScrollContent;
    // Start is called before the first frame update
    void Start()
    {
        // Both buttons must be direct children with exactly these names; otherwise Find returns
        // null and the GetComponent call throws.
        nextPageBtn = transform.Find("NextPageBtn").GetComponent<Button>();
        prevPageBtn = transform.Find("PrevPageBtn").GetComponent<Button>();

        ScrollContent = GetComponent<DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap>();

        nextPageBtn.onClick.AddListener(() =>
        {
            // CurrentPanel is zero-based, so with 4 panels the last one is 3, and a press there
            // closes the slide instead of advancing.
            if (ScrollContent.CurrentPanel == ScrollContent.NumberOfPanels - 1)
            {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().IsWatchedBathroomTutorialSlideAgain = true;
                gameObject.SetActive(false);

                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetStepFadeEffect(GameObject.Find("ControllerContainer").GetComponent<DesignController>().GetCurrentRoom().RoomName + "格局");
                foreach (var f in GameObject.Find("ControllerContainer").GetComponent<DesignController>().GetCurrentRoom().GetFloorList())
                {
                    f.ShibarakuShowHightlight();
                }
            }
            else
            {
                ScrollContent.GoToNextPanel();
            }

        });
        prevPageBtn.onClick.AddListener(() =>
        {
            if (ScrollContent.CurrentPanel == 0)
            {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().IsWatchedBathroomTutorialSlideAgain = true;
                gameObject.SetActive(false);

                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetStepFadeEffect(GameObject.Find("ControllerContainer").GetComponent<DesignController>().GetCurrentRoom().RoomName + "格局");
                foreach (var f in GameObject.Find("ControllerContainer").GetComponent<DesignController>().GetCurrentRoom().GetFloorList())
                {
                    f.ShibarakuShowHightlight();
                }
            }
            else
            {
                ScrollContent.GoToPreviousPanel();
            }
        });
    }

    public void OnActive()
    {
        ScrollContent.GoToFirstPanel();
    }


    // Update is called once per frame
    void Update()
    {

    }
}
