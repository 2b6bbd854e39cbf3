/*
 * Draws a UI line between two draggable handles, A1 and A2, and keeps its "Tag" label at the
 * midpoint. It gives the handle positions either raw or as fractions of the enclosing rect.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class ITC_ParallelAxis : MonoBehaviour
{
    private Transform A1;
    private Transform A2;
    private UILineRenderer ALine;

    // Start is called before the first frame update
    void Start()
    {
        A1 = transform.Find("A1");
        A2 = transform.Find("A2");
        ALine = transform.Find("A_Line").GetComponent<UILineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame; the Points array is edited in place between the deactivate and
        // reactivate calls.
        ALine.gameObject.SetActive(false);
        ALine.Points[0].x = A1.transform.localPosition.x;
        ALine.Points[0].y = A1.transform.localPosition.y;
        ALine.Points[1].x = A2.transform.localPosition.x;
        ALine.Points[1].y = A2.transform.localPosition.y;
        ALine.transform.Find("Tag").GetComponent<RectTransform>().anchoredPosition = new Vector2((ALine.Points[0].x + ALine.Points[1].x) / 2f, (ALine.Points[0].y + ALine.Points[1].y) / 2f);
        ALine.gameObject.SetActive(true);
    }

    /// <summary>
    /// Divides the absolute anchored offset by the grandparent rect's size, dropping the sign. For
    /// example, (-150, 200) in a 600x800 rect gives (0.25, 0.25).
    /// </summary>
    public Vector2 GetCalA1()
    {
        Rect tempR = A1.parent.parent.GetComponent<RectTransform>().rect;
        float t_x = (Mathf.Abs(A1.GetComponent<RectTransform>().anchoredPosition.x)) / tempR.width;
        float t_y = (Mathf.Abs(A1.GetComponent<RectTransform>().anchoredPosition.y)) / tempR.height;
        return new Vector2(t_x, t_y);
    }

    public Vector2 GetCalA2()
    {
        Rect tempR = A2.parent.parent.GetComponent<RectTransform>().rect;
        float t_x = (Mathf.Abs(A2.GetComponent<RectTransform>().anchoredPosition.x)) / tempR.width;
        float t_y = (Mathf.Abs(A2.GetComponent<RectTransform>().anchoredPosition.y)) / tempR.height;
        return new Vector2(t_x, t_y);
    }

    /// <summary>
    /// Passes the raw anchored positions, not the fractions from GetCalA1 and GetCalA2.
    /// </summary>
    public Axis GetVanishingPoint()
    {
        return new Axis(A1.GetComponent<RectTransform>().anchoredPosition, A2.GetComponent<RectTransform>().anchoredPosition);
    }
}
