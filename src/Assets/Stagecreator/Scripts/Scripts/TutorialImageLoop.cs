/*
 * Cycles the Image on this object through ImageList, advancing one sprite each time more than
 * UpdateTime seconds of unscaled time have passed and wrapping to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialImageLoop : MonoBehaviour
{
    public Sprite[] ImageList;
    public int NowImage;
    public float UpdateTime = 5;
    float lastUpdateTime;
    public float nowTime;
    public float timediff;
    void Start()
    {
        
    }

    void Update()
    {
        // Unscaled time keeps the loop running while Time.timeScale is zero.
        nowTime = Time.unscaledTime;
        timediff = nowTime - lastUpdateTime;
        if(timediff > UpdateTime)
        {
            // Example: with three sprites the index goes 1, 2, 0, 1.
            NowImage++;
            if(NowImage >= ImageList.Length)
            {
                NowImage = 0;
            }
            GetComponent<Image>().sprite = ImageList[NowImage];
            lastUpdateTime = nowTime;
        }
    }
}
