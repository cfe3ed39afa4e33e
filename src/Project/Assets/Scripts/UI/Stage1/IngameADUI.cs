/*
 * Shows an in-game ad object for a fixed time. Activate restarts a stopwatch, Update hides the
 * object once 20000 ms (20 seconds) have passed, and IsActivate reports whether that countdown is
 * running while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;

public class IngameADUI : MonoBehaviour
{
    #region Private variable
    Stopwatch _stopWatch = new Stopwatch();
    float _adTime = 20000;
    #endregion

    #region MonoBehaviour override function
    void Update()
    {
        // A stopwatch that was never started reads 0, so the object stays shown until Activate is
        // called.
        if (_stopWatch.ElapsedMilliseconds >= _adTime)
        {
            _stopWatch.Stop();
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region User function
    public void Activate()
    {
        _stopWatch.Reset();
        _stopWatch.Start();
    }

    public bool IsActivate()
    {
        return _stopWatch.IsRunning && gameObject.activeSelf == true;
    }

    void OnDisable()
    {
        if(_stopWatch != null)
        {
            _stopWatch.Stop();
        }
    }
    #endregion
}
