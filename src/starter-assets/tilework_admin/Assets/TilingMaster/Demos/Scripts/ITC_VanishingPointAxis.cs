/*
 * Lets the user drag two pairs of handles, A1-A2 and B1-B2, that define two lines, then finds
 * where the lines meet as a vanishing point. Each frame, Update redraws both lines with midpoint
 * tags and calls GetLineIntersection. It then shows the VanishingPoint marker and the lines from
 * A1 and B1 out to it, or hides them. The getters give the handles raw, as absolute fractions of
 * the grandparent rect, or the last computed point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ITC_VanishingPointAxis : MonoBehaviour
{
    public int index = 1;
    private Transform A1;
    private Transform A2;
    private Transform B1;
    private Transform B2;
    private Transform VP;
    private UILineRenderer ALine;
    private UILineRenderer BLine;
    private UILineRenderer AVPLine;
    private UILineRenderer BVPLine;
    /// <summary>
    /// Holds the last computed result; it can be NaN or infinite, and it is zero before the first
    /// Update.
    /// </summary>
    private Vector2 VanishingPoint;

    // Start is called before the first frame update
    void Start()
    {
        A1 = transform.Find("A1");
        A2 = transform.Find("A2");
        B1 = transform.Find("B1");
        B2 = transform.Find("B2");
        VP = transform.Find("VanishingPoint");
        ALine = transform.Find("A_Line").GetComponent<UILineRenderer>();
        BLine = transform.Find("B_Line").GetComponent<UILineRenderer>();
        AVPLine = transform.Find("AVPLine").GetComponent<UILineRenderer>();
        BVPLine = transform.Find("BVPLine").GetComponent<UILineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        ALine.gameObject.SetActive(false);
        ALine.Points[0].x = A1.transform.localPosition.x;
        ALine.Points[0].y = A1.transform.localPosition.y;
        ALine.Points[1].x = A2.transform.localPosition.x;
        ALine.Points[1].y = A2.transform.localPosition.y;
        ALine.transform.Find("Tag").GetComponent<RectTransform>().anchoredPosition = new Vector2((ALine.Points[0].x + ALine.Points[1].x) / 2f, (ALine.Points[0].y + ALine.Points[1].y) / 2f);
        ALine.gameObject.SetActive(true);

        BLine.gameObject.SetActive(false);
        BLine.Points[0].x = B1.transform.localPosition.x;
        BLine.Points[0].y = B1.transform.localPosition.y;
        BLine.Points[1].x = B2.transform.localPosition.x;
        BLine.Points[1].y = B2.transform.localPosition.y;
        BLine.transform.Find("Tag").GetComponent<RectTransform>().anchoredPosition = new Vector2((BLine.Points[0].x + BLine.Points[1].x) / 2f, (BLine.Points[0].y + BLine.Points[1].y) / 2f);
        BLine.gameObject.SetActive(true);

        // The lines are treated as infinite, so they can meet outside the segments between the
        // handles.
        VanishingPoint = GetLineIntersection(A1.GetComponent<RectTransform>().anchoredPosition, A2.GetComponent<RectTransform>().anchoredPosition, B1.GetComponent<RectTransform>().anchoredPosition, B2.GetComponent<RectTransform>().anchoredPosition);
        // Only 0/0 gives NaN, for example collinear lines or a pair of handles on the same spot.
        // Parallel but distinct lines divide a non-zero value by zero and give infinity, which
        // passes this check.
        if (!float.IsNaN(VanishingPoint.x) && !float.IsNaN(VanishingPoint.y))
        {
            VP.gameObject.SetActive(true);
            AVPLine.gameObject.SetActive(false);
            BVPLine.gameObject.SetActive(false);

            // The marker is placed before its localPosition is read for the two lines below.
            VP.GetComponent<RectTransform>().anchoredPosition = VanishingPoint;
            AVPLine.Points[0].x = A1.transform.localPosition.x;
            AVPLine.Points[0].y = A1.transform.localPosition.y;
            AVPLine.Points[1].x = VP.transform.localPosition.x;
            AVPLine.Points[1].y = VP.transform.localPosition.y;

            BVPLine.Points[0].x = B1.transform.localPosition.x;
            BVPLine.Points[0].y = B1.transform.localPosition.y;
            BVPLine.Points[1].x = VP.transform.localPosition.x;
            BVPLine.Points[1].y = VP.transform.localPosition.y;

            AVPLine.gameObject.SetActive(true);
            BVPLine.gameObject.SetActive(true);
        }
        else
        {
            VP.gameObject.SetActive(false);
            AVPLine.gameObject.SetActive(false);
            BVPLine.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Uses the determinant form of two-line intersection. For example, A(0,0)-(2,2) and
    /// B(0,2)-(2,0) give a denominator of -8 and numerators of -8, so the lines meet at (1,1).
    /// </summary>
    private Vector2 GetLineIntersection(Vector2 line1Point1, Vector2 line1Point2, Vector2 line2Point1, Vector2 line2Point2)
    {
        float x1 = line1Point1.x;
        float y1 = line1Point1.y;
        float x2 = line1Point2.x;
        float y2 = line1Point2.y;
        float x3 = line2Point1.x;
        float y3 = line2Point1.y;
        float x4 = line2Point2.x;
        float y4 = line2Point2.y;

        float x = ((x1 * y2 - y1 * x2) * (x3 - x4) - (x1 - x2) * (x3 * y4 - y3 * x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
        float y = ((x1 * y2 - y1 * x2) * (y3 - y4) - (y1 - y2) * (x3 * y4 - y3 * x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));

        return new Vector2(x, y);
    }

    /// <summary>
    /// GetA1 through GetB2 return raw anchored positions with their sign.
    /// </summary>
    public Vector2 GetA1()
    {
        return A1.GetComponent<RectTransform>().anchoredPosition;
    }

    public Vector2 GetA2()
    {
        return A2.GetComponent<RectTransform>().anchoredPosition;
    }

    public Vector2 GetB1()
    {
        return B1.GetComponent<RectTransform>().anchoredPosition;
    }

    public Vector2 GetB2()
    {
        return B2.GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// GetCalA1 through GetCalB2 return absolute offsets divided by the grandparent rect's width
    /// and height. For example, an x of -300 in a 1200-wide rect gives 0.25.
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

    public Vector2 GetCalB1()
    {
        Rect tempR = B1.parent.parent.GetComponent<RectTransform>().rect;
        float t_x = (Mathf.Abs(B1.GetComponent<RectTransform>().anchoredPosition.x)) / tempR.width;
        float t_y = (Mathf.Abs(B1.GetComponent<RectTransform>().anchoredPosition.y)) / tempR.height;
        return new Vector2(t_x, t_y);
    }

    public Vector2 GetCalB2()
    {
        Rect tempR = B2.parent.parent.GetComponent<RectTransform>().rect;
        float t_x = (Mathf.Abs(B2.GetComponent<RectTransform>().anchoredPosition.x)) / tempR.width;
        float t_y = (Mathf.Abs(B2.GetComponent<RectTransform>().anchoredPosition.y)) / tempR.height;
        return new Vector2(t_x, t_y);
    }

    /// <summary>
    /// Gives the value from the last Update, not one computed now.
    /// </summary>
    public Vector2 GetVanishingPoint()
    {
        return VanishingPoint;
    }
}
