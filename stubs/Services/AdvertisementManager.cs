// Stand-in of the game's video-ad wrapper (the ad SDK is not referenced). A video is ready once initialized
// and while none is playing; it plays for one frame, then Finished runs once and is cleared.
using System;
using System.Collections;
using UnityEngine;

public class AdvertisementManager : Singleton<AdvertisementManager>
{
    public static Action Finished;

    bool _ready = false;

    public void Initialize()
    {
        _ready = true;
    }

    public bool ReadyVideo()
    {
        return _ready;
    }

    // Callers set Finished just before or just after this call: it never runs inside it.
    public void ShowVideo()
    {
        _ready = false;
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        yield return null;
        _ready = true;
        Action finished = Finished;
        Finished = null;
        if (finished != null)
            finished();
    }
}
