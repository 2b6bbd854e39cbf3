/*
 * Drives a toggle switch whose ball slides between two pivot children. A click flips isOn, locks
 * the button and tweens the ball for 0.1 s; on completion RunAction calls Action and re-enables
 * the button 0.5 s later. With HoldOn set, a click only calls Action. MoveOn and MoveOff change
 * the state without calling Action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TriggerBallBtn : MonoBehaviour
{
    public Button button;

    public System.Action Action;
    public bool isOn;
    public Transform ball;
    public Transform offPivot;
    public Transform onPivot;
    public Image background;

    public bool HoldOn;

    // Start is called before the first frame update
    void Start()
    {
        ball = transform.Find("background/ball");
        offPivot = transform.Find("background/offPivot");
        onPivot = transform.Find("background/onPivot");
        background = transform.Find("background").GetComponent<Image>();
        background.color = new Color32(0x82, 0x82, 0x82, 0xFF);
        button = GetComponent<Button>();

        button.onClick.AddListener(() =>
        {
            if (HoldOn == false)
            {
                isOn = !isOn;
                background.color = isOn ? new Color32(0x63, 0xE5, 0xDC, 0xFF) : new Color32(0x82, 0x82, 0x82, 0xFF);
                button.interactable = false;

                // iTween sends RunAction to this GameObject when the tween ends, so Action must be
                // set before a click.
                iTween.MoveTo(ball.gameObject, iTween.Hash("position", isOn ? onPivot.position : offPivot.position,
                    "time", 0.1f, "oncomplete", "RunAction", "oncompletetarget", this.gameObject));
            }
            else
            {
                button.interactable = true;
                Action();
            }
        });
    }
    /// <summary>
    /// While the button is interactable, meaning not mid-tween or cooling down, the ball is pinned
    /// to the pivot that matches isOn.
    /// </summary>
    public void FixedUpdate()
    {
        if (button.interactable)
        {
            if (isOn)
            {
                ball.position = onPivot.position;
            }
            else
            {
                ball.position = offPivot.position;
            }
        }
    }
    public void MoveOn()
    {
        isOn = true;
        background.color = new Color32(0x63, 0xE5, 0xDC, 0xFF);
        iTween.MoveTo(ball.gameObject, iTween.Hash("position", onPivot.position, "time", 0.1f));
    }
    public void MoveOff()
    {
        isOn = false;
        background.color = new Color32(0x82, 0x82, 0x82, 0xFF);
        iTween.MoveTo(ball.gameObject, iTween.Hash("position", offPivot.position, "time", 0.1f));
    }

    public IEnumerator CoolDownBtn()
    {
        yield return new WaitForSeconds(0.5f);
        button.interactable = true;
    }
    public void RunAction()
    {
        Action();
        StartCoroutine(CoolDownBtn());
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Places the ball by local position on re-enable so it shows the stored state without a tween;
    /// HoldOn switches skip this.
    /// </summary>
    public void OnEnable()
    {
        if (HoldOn == true) { return; }
        ball = transform.Find("background/ball");
        offPivot = transform.Find("background/offPivot");
        onPivot = transform.Find("background/onPivot");

        if (isOn)
        {
            ball.localPosition = onPivot.localPosition;
        }
        else
        {
            ball.localPosition = offPivot.localPosition;
        }
    }

    public void OnDisable()
    {
        // If the object is deactivated its coroutines stop, so CoolDownBtn may never finish;
        // re-enabling here keeps an interrupted toggle from leaving the button locked.
        if (button != null) { button.interactable = true; }
        if (HoldOn == true) { return; }
        // A switch that was on is reset to off on disable, without calling Action.
        if (isOn)
        {
            isOn = false;
            background.color = new Color32(0x82, 0x82, 0x82, 0xFF);
            ball.position = offPivot.position;
        }
    }
}
