/*
 * Displays afforestation status with coroutines that poll AfforestManager. Each coroutine loops
 * while its target UI element still exists and writes text only when the polled value has changed;
 * the timer is the exception and refreshes once per second. The earth image's alpha follows the
 * current rate every frame. The ad button plays a video and sets a completion handler that grants
 * the time-ad reward.
 */
using System.Collections;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class IngameAfforestUI : MonoBehaviour
{
    public Text _textAfforestWaitTime;          
    public Text _textAfforestTabCount;
    public Text _textAfforestPrecent;
    public Image _earthImage;
    public Button _buttonAfforestAdButton;
    public Text _textAfforestAdCount;

    /// <summary>
    /// Starting at -1 makes the first poll differ from any non-negative value, so each text is
    /// written once at startup.
    /// </summary>
    int _currentTime = -1;
    int _currentRate = -1;
    int _currentPoint = -1;
    int _currentAdCount = -1;
    BigInteger _currentIap = BigInteger.MinusOne;

    void Awake()
    {
        _buttonAfforestAdButton.onClick.AddListener(TimeAD);
        // When GameManager.LEAK is set, only the tap-count coroutine starts; the timer, ad count,
        // rate and earth keep their scene values.
        if( GameManager.LEAK)
        {
            StartCoroutine(ResetPoint());
            return;
        }

        StartCoroutine(ResetPoint());
        StartCoroutine(ResetTime());
        StartCoroutine(ResetAdCount());
        StartCoroutine(ResetRate());
        StartCoroutine(ResetPoint());
        StartCoroutine(ResetEarth());
    }

    void TimeAD()
    {
        Singleton<AdvertisementManager>.Instance.ShowVideo();
        // Finished is a static field, so it holds whichever handler was assigned last; here it is
        // set so the video's completion grants the afforest time-ad reward.
        AdvertisementManager.Finished = TimeADFinished;
    }
    
    void TimeADFinished()
    {
        Singleton<AfforestManager>.Instance.OnTimeAdReward();
    }

    IEnumerator ResetEarth()
    {
        // The earth starts fully transparent before the first polled rate is applied.
        if ( _earthImage != null)
        {
            Color color = _earthImage.color;
            color.a = 0;
            _earthImage.color = color;
        }

        while ( _earthImage != null )
        {
            Color color = _earthImage.color;
            // The rate value is assigned directly as alpha.
            color.a = Singleton<AfforestManager>.Instance.GetCurrentRate();
            _earthImage.color = color;

            yield return null;
        }
    }

    IEnumerator ResetRate()
    {
        // A destroyed Text compares equal to null in Unity, which ends the loop.
        while ( _textAfforestPrecent != null )
        {
            if (_currentRate != Singleton<AfforestManager>.Instance.GetCurrentRateForTextUI())
            {
                _currentRate = Singleton<AfforestManager>.Instance.GetCurrentRateForTextUI();
                // For example, a rate of 45 gives the localized "afforest" string followed by
                // "(45%)".
                _textAfforestPrecent.text = Singleton<StringManager>.Instance.GetString("afforest") + "(" + System.Convert.ToString(_currentRate) + "%)";
            }

            yield return null;
        }
    }

    IEnumerator ResetPoint()
    {
        while ( _textAfforestTabCount != null )
        {
            if( _currentPoint != Singleton<AfforestManager>.Instance.GetPointForUI() )
            {
                _currentPoint = Singleton<AfforestManager>.Instance.GetPointForUI();
                _textAfforestTabCount.text = System.Convert.ToString(_currentPoint);
            }

            yield return null;
        }
    }

    IEnumerator ResetTime()
    {
        while( _textAfforestWaitTime != null )
        {
            long time = Singleton<AfforestManager>.Instance.GetAfforestTimeSec();
            // Example: 3725 seconds gives s=5, leaving 62; then m=2, leaving 1; then h=1, which is
            // shown as "01:02:05".
            if( 0 < time )
            {
                long s = time % Define.SIXTY;
                time /= Define.SIXTY;

                long m = time % Define.SIXTY;
                time /= Define.SIXTY;

                long h = time;

                string result = string.Format("{0:00}", h) + ":"
                              + string.Format("{0:00}", m) + ":"
                              + string.Format("{0:00}", s);

                _textAfforestWaitTime.text = result;
            }
            else
            {
                // A zero or negative remaining time shows zeros.
                _textAfforestWaitTime.text = "00:00:00";
            }

            // The countdown only needs second precision, so it polls once per second instead of
            // every frame.
            yield return new WaitForSeconds(1.0f);   
        }
    }

    IEnumerator ResetAdCount()
    {
        while( _textAfforestAdCount != null )
        {
            if( _currentAdCount != Singleton<AfforestManager>.Instance.RemainTimeAD() )
            {
                _currentAdCount = Singleton<AfforestManager>.Instance.RemainTimeAD();
                // When the count drops to zero, the text keeps its last positive value and the
                // button is hidden instead.
                if( 0 < _currentAdCount )
                {
                    _textAfforestAdCount.text = System.Convert.ToString(_currentAdCount);
                }

                if (_buttonAfforestAdButton != null)
                {
                    if (0 < _currentAdCount)
                    {
                        _buttonAfforestAdButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        _buttonAfforestAdButton.gameObject.SetActive(false);
                    }
                }
            }

            yield return null;
        }
    }
}
