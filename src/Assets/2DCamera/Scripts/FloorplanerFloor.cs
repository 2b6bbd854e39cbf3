using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FloorplanerFloor : MonoBehaviour
{
    public Transform FoatingButton;
    /// <summary>
    /// Shared by every floor, so at most one floor is highlighted at a time.
    /// </summary>
    public static FloorplanerFloor Selected;
    public static Transform FoatingRoomPanel;
    Color DefaultColor;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (FoatingButton != null)
        {
            // Recomputed every frame so the button follows the floor's mesh center when the camera
            // moves.
            var pos = Camera.main.WorldToScreenPoint(GetCenterPosition());
            FoatingButton.transform.position = pos;

            //if the current floor is selected, position the room panel based on the floating button position
            if(Selected == this && FoatingRoomPanel != null)
            {
                // The single shared room panel sits at the button's "refpos" child, but only for
                // the selected floor.
                pos = FoatingButton.transform.Find("refpos").position;
                FoatingRoomPanel.transform.position = pos;
            }
        }
    }

    public Vector3 GetCenterPosition()
    {
        return GetComponent<MeshRenderer>().bounds.center;
    }

    public void ChangeRoomType(string room, string display)
    {
        this.transform.name = "floor_" + room;

        FoatingButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = display;
    }

    public void DeSelect()
    {
        // A floor that is not selected keeps its current color, so a stale DefaultColor is never
        // applied.
        if(Selected != this)
        {
            return;
        }
        Selected = null;
        GetComponent<Renderer>().material.color = DefaultColor;
    }

    public void Select()
    {
        if (Selected == this)
        {
            return;
        }

        //Deselect any floor
        if (Selected != null)
        {
            Selected.DeSelect();
        }

        //Selected this floor
        Selected = this;
        // Capture the color before highlighting; DeSelect restores it, so this must stay above the
        // next line.
        DefaultColor = GetComponent<Renderer>().material.color;
        GetComponent<Renderer>().material.color = FloorplanerColors.HighlightedWallOutline;
    }

}
