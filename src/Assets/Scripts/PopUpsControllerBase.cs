/*
 * Base class for the popup controllers. Subclasses override the ShowPanel and HidePanel overloads,
 * and all of them play sounds through the shared Audio_Source getter, which counts accesses so
 * that bursts can be routed to a muted extra source.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpsControllerBase : MonoBehaviour
{
    public WaitingManager waiting;

    [HideInInspector]
    public bool enableFakeAudio = false;

    private AudioSource _audio_source;
    private AudioSource _audio_source_fake;

    virtual public void ShowPanel(string panel_id)
    {

    }

    virtual public void ShowPanel(ClickSenderEvent c_s_e)
    {

    }

    virtual public void ShowPanel(GameEventArgs gea)
    {

    }

    virtual public void HidePanel(string panel_id)
    {

    }

    int audioSoursesAtOnce = 0;
    bool reseterStarted = false;

    public int AudioSoursesCount()
    {
        return audioSoursesAtOnce;
    }

    /// <summary>
    /// The count rises on every read that returns the real source. At a count of 4, a coroutine
    /// starts that resets it to zero after two end-of-frames. With enableFakeAudio set, reads 1 to
    /// 6 get the real source and read 7 onward gets the muted one.
    /// </summary>
    public AudioSource Audio_Source
    {
        get
        {
            if (_audio_source == null)
            {
                _audio_source = gameObject.GetComponent<AudioSource>();
                _audio_source_fake = gameObject.AddComponent<AudioSource>();
                _audio_source_fake.volume = 0;
            }

            if (audioSoursesAtOnce > 3 && !reseterStarted) { reseterStarted = true; StartCoroutine(UpdateCounter()); }

            if (enableFakeAudio && audioSoursesAtOnce > 5)
            {
                return _audio_source_fake;
            }
            else
            {
                audioSoursesAtOnce++;
                return _audio_source;
            }
        }
    }

    void Start()
    {

    }

    System.Collections.IEnumerator UpdateCounter()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        audioSoursesAtOnce = 0;
        reseterStarted = false;
    }
}
