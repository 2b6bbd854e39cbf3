/*
 * Forwards drags to a parent ScrollRect, shifting its vertical position by drag delta times speed
 * and frame time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectEx : MonoBehaviour, IDragHandler
{
    [SerializeField]
    public ScrollRect mParentScrollRect;

    [SerializeField]
    private float speed = 0.0135f;

    public void OnDrag(PointerEventData eventData)
    {
        mParentScrollRect.verticalNormalizedPosition -= eventData.delta.y * speed * Time.deltaTime;
    }
}
