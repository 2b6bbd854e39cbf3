/*
 * Reports the floor marker's anchored UI position, either raw or with signs dropped and divided by
 * the parent rect's size; e.g. (-200,-150) in an 800x600 parent gives (0.25,0.25).
 */
using UnityEngine;

public class ITC_FloorPoint : MonoBehaviour
{
    public Vector2 GetFloorPoint()
    {
        return this.GetComponent<RectTransform>().anchoredPosition;
    }

    public Vector2 GetCalFloorPoint()
    {
        Rect pr = transform.parent.GetComponent<RectTransform>().rect;
        float x = Mathf.Abs(GetComponent<RectTransform>().anchoredPosition.x) / pr.width;
        float y = Mathf.Abs(GetComponent<RectTransform>().anchoredPosition.y) / pr.height;
        return new Vector2(x,y);
    }

}
