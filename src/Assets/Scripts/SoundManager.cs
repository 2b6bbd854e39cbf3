/*
 * Publishes the component as the static Instance in Start so other code, such as SetLoadingPanel,
 * can reach it; it holds clip fields and three audio sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioClip[] BGMs;
    public AudioClip Apply;
    public AudioClip ClickBtn;
    public AudioClip ClickBack;
    public AudioClip Hover;
    public AudioClip Switch;

    AudioSource _bgm;
    AudioSource _se;
    AudioSource _vo;

    void Start()
    {
        Instance = this;
    }

    public void ApplySound()
    {
    }

    public void ClickSound()
    {
    }

    public void RandomBG()
    {
    }
}
