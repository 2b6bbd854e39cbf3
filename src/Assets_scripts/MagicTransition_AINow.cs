/*
 * Plays a one-shot zoom-out transition: the given texture is shown centred and scaled to half the
 * screen width. It is then moved and shrunk back to the object's prior placement over three
 * seconds. When the shrink finishes, the object destroys itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MagicTransition_AINow : MonoBehaviour
{
    
    AspectRatioFitter ratioFitter;
    private RectTransform rectTransform;
    private RawImage image;
    public float distancex,distancey,scalediff,nowwidth,screenwidth;
    private bool Starting = false;
    
    // Start is called before the first frame update
    void Start()
    {

    }
    
    public void StartTran(Texture2D t2d)
    {
        //若要將游戲物體在螢幕正中央 x = Screen.width /2; y = Screen.height / 2; z = 2 (視角); \
        GetComponent<RawImage>().texture = t2d;
        Vector3 destination = new Vector3(Screen.width/2, Screen.height/2, 2);

        //取得rectTransform
        rectTransform = GetComponent<RectTransform>();
        // Factor that makes the rect half the screen wide; e.g. a 1920-pixel-wide screen and a
        // 240-wide rect give 960 / 240 = 4.
        float widthscale = Screen.width/2f / rectTransform.sizeDelta.x;

        //紀錄現在的scale、位置
        Vector3 scale = transform.localScale;
        // Captured before the jump to centre so both tweens return the object to where it started.
        Vector3 position = transform.position;
        //把timg放到畫面正中央、放大到半個螢幕寬
        transform.localScale = new Vector3(widthscale,widthscale,widthscale);
        transform.position = destination;

        //註冊移動
        iTween.MoveTo(gameObject, position, 3);
        //註冊縮小
        
        Hashtable ht = iTween.Hash("name", "name",
                            "x", scale.x,
                            "y", scale.y,
                            "z", scale.z,
                            "time", 3f,
                            "oncompletetarget", gameObject,
                            "oncomplete", "EndOfScale");
        // Both tweens last 3 seconds so they finish together; the completion callback is looked up
        // by name, so EndOfScale must keep this exact name.
        iTween.ScaleTo(gameObject, ht);
    }

    public void  EndOfScale()
    {
        // Removes the whole object once shrinking ends, so each instance runs StartTran only once.
        Destroy(gameObject);
    }
}
