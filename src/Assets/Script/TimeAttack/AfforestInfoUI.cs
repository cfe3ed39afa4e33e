/*
 * Drives the afforest reward panel from the state held by AfforestManager. While a countdown runs,
 * the panel shows the remaining time and a time ad button with its remaining count. Once the time
 * reaches zero, it switches to two claim buttons that show the normal and ad Iap rewards. OnEnable
 * fills the five counter labels once and starts ResetTime, which polls the manager every frame.
 * Claiming either reward adds Iap to the account, resets the manager and adds a tab count; the ad
 * paths pay out through the static AdvertisementManager.Finished callback rather than when the
 * button is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Numerics;

using UnityEngine;
using UnityEngine.UI;

public class AfforestInfoUI : MonoBehaviour
{
    public Text _heroLevelText;
    public Text _unitLevelText;

    public Text _heroRebornText;
    public Text _unitRebornText;

    public Text _bossKillText;

    public Text _timeTitle;
    public Text _timeText;
    public Button _timeAdButton;
    public Text _timeAdCountText;

    public Button _rewardButton;
    public Text _rewardValueText;

    public Button _rewardAdButton;
    public Text _rewardAdValueText;
    
    /// <summary>
    /// Last reward values written to the labels. Starting at -1 makes the first non-negative reward
    /// count as a change and forces the first text write; after that, text is rewritten only when a
    /// value changes.
    /// </summary>
    private BigInteger _currentRewardIap = new BigInteger(-1);
    private BigInteger _currentRewardAdIap = new BigInteger(-1);

    /// <summary>
    /// Last time ad count shown on the button. -1 means nothing has been shown yet, and it is set
    /// back to -1 whenever a countdown ends so the next countdown refreshes the button.
    /// </summary>
    private int _currentTimeAdCount = -1;

    /// <summary>
    /// One buffer is reused for every label and cleared with Remove before each use.
    /// </summary>
    private StringBuilder _stringBuilder = new StringBuilder();

    private void Start()
    {
        // Listeners are added without being removed first, which relies on Start running once for
        // this component.
        _timeAdButton.onClick.AddListener(TimeAD);
        _rewardButton.onClick.AddListener(GetReward);
        _rewardAdButton.onClick.AddListener(RewardAD);
    }

    private void TimeAD()
    {
        // Caching the current count here means ResetTime redraws the time ad button only after
        // RemainTimeAD returns a different value.
        _currentTimeAdCount = Singleton<AfforestManager>.Instance.RemainTimeAD();

        // The reported value is the number of time ads already watched plus one.
        Singleton<AdbrixManager>.Instance.SetInAppActivity("Earth1_DoubleReward", System.Convert.ToString(Singleton<AfforestManager>.Instance.GetTimeADCount() + 1));
        Singleton<AdvertisementManager>.Instance.ShowVideo();
        AdvertisementManager.Finished = TimeADFinished;
    }

    void TimeADFinished()
    {
        Singleton<AfforestManager>.Instance.OnTimeAdReward();
    }

    private void GetReward()
    {
        // The comparison is exact, so the full-reward achievement counts only when the rate is
        // exactly 1.
        if (Singleton<AfforestManager>.Instance.GetCurrentRate() == 1f)
        {
            Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.AfforestFullReward, 1);
        }

        // The reward is read before Reset clears the manager's state.
        BigInteger reward = Singleton<AfforestManager>.Instance.GetCurrentIap();
        Singleton<AccountManager>.Instance.AddIap(reward);
        Singleton<AfforestManager>.Instance.Reset();
        Singleton<AfforestManager>.Instance.AddTabCount();

        // The analytics value is the Iap amount just granted.
        Singleton<AdbrixManager>.Instance.SetInAppActivity("Earth1_Leaf", reward.ToString());
    }

    private void RewardAD()
    {
        // Reported before the video plays, with the ad reward amount, so this report is sent
        // whether or not the video finishes.
        Singleton<AdbrixManager>.Instance.SetInAppActivity("Earth1_DoubleReward", Singleton<AfforestManager>.Instance.GetCurrentAdIap().ToString());

        Singleton<AdvertisementManager>.Instance.ShowVideo();
        AdvertisementManager.Finished = RewardADFinished;
    }

    /// <summary>
    /// Works like GetReward but pays GetCurrentAdIap and sends no reward report.
    /// </summary>
    void RewardADFinished()
    {
        if(Singleton<AfforestManager>.Instance.GetCurrentRate() == 1f)
        {
            Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.AfforestFullReward, 1);
        }

        BigInteger reward = Singleton<AfforestManager>.Instance.GetCurrentAdIap();
        Singleton<AccountManager>.Instance.AddIap(reward);
        Singleton<AfforestManager>.Instance.Reset();
        Singleton<AfforestManager>.Instance.AddTabCount();
    }
    
    /// <summary>
    /// Each counter label shows a dash followed by the count, for example "-12". These labels are
    /// refreshed only when the panel is enabled.
    /// </summary>
    void OnEnable()
    {
        if(_heroLevelText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("-");
            _stringBuilder.Append(Singleton<AfforestManager>.Instance.GetCount(GameData.Afforest.Type.HeroLevelUp).ToString());

            _heroLevelText.text = _stringBuilder.ToString();
        }

        if (_unitLevelText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("-");
            _stringBuilder.Append(Singleton<AfforestManager>.Instance.GetCount(GameData.Afforest.Type.UnitLevelUp).ToString());

            _unitLevelText.text = _stringBuilder.ToString();
        }

        if (_heroRebornText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("-");
            _stringBuilder.Append(Singleton<AfforestManager>.Instance.GetCount(GameData.Afforest.Type.HeroReborn).ToString());

            _heroRebornText.text = _stringBuilder.ToString();
        }

        if (_unitRebornText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("-");
            _stringBuilder.Append(Singleton<AfforestManager>.Instance.GetCount(GameData.Afforest.Type.UnitReborn).ToString());

            _unitRebornText.text = _stringBuilder.ToString();
        }

        if (_bossKillText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("-");
            _stringBuilder.Append(Singleton<AfforestManager>.Instance.GetCount(GameData.Afforest.Type.BossKill).ToString());

            _bossKillText.text = _stringBuilder.ToString();
        }

        // Deactivating the GameObject stops its coroutines, so each enable starts a single polling
        // loop.
        StartCoroutine(ResetTime());
    }

    IEnumerator ResetTime()
    {
        while (true)
        {
            // Polled every frame, so the panel switches from countdown to claim mode within a
            // frame of the timer reaching zero.
            long remain = Singleton<AfforestManager>.Instance.GetAfforestTimeSec();
            if(remain > 0)
            {
                _timeTitle.gameObject.SetActive(true);
                _timeText.gameObject.SetActive(true);

                _rewardButton.gameObject.SetActive(false);
                _rewardAdButton.gameObject.SetActive(false);

                // Total seconds are split into h:m:s by repeated division. Hours keep whatever is
                // left, so they can exceed 24. With a divisor of 60, 3725 seconds gives 01:02:05.
                long second = remain % Define.SIXTY;
                remain = remain / Define.SIXTY;

                long minute = remain % Define.SIXTY;
                remain = remain / Define.SIXTY;

                long hour = remain;

                _stringBuilder.Remove(0, _stringBuilder.Length);
                _stringBuilder.Append(string.Format("{0:00}", hour));
                _stringBuilder.Append(":");
                _stringBuilder.Append(string.Format("{0:00}", minute));
                _stringBuilder.Append(":");
                _stringBuilder.Append(string.Format("{0:00}", second));
                _timeText.text = _stringBuilder.ToString();

                // The button is touched only when the remaining count has changed; a count of zero
                // or less hides it.
                if (_timeAdButton != null
                    && _currentTimeAdCount != Singleton<AfforestManager>.Instance.RemainTimeAD())
                {
                    _currentTimeAdCount = Singleton<AfforestManager>.Instance.RemainTimeAD();

                    if(_currentTimeAdCount > 0)
                    {
                        _timeAdButton.gameObject.SetActive(true);
                        _timeAdCountText.text = System.Convert.ToString(_currentTimeAdCount);
                    }
                    else
                    {
                        _timeAdButton.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                _timeTitle.gameObject.SetActive(false);
                _timeText.gameObject.SetActive(false);
                _timeAdButton.gameObject.SetActive(false);
                // Reset so the next countdown re-evaluates the time ad button.
                _currentTimeAdCount = -1;

                _rewardButton.gameObject.SetActive(true);
                _rewardAdButton.gameObject.SetActive(true);

                // Comparing against the cached values means ToUnitString and the text write run
                // only when a reward changes.
                BigInteger reward = Singleton<AfforestManager>.Instance.GetCurrentIap();
                if (_currentRewardIap != reward)
                {
                    _currentRewardIap = reward;

                    _rewardValueText.text = _currentRewardIap.ToUnitString();
                }

                reward = Singleton<AfforestManager>.Instance.GetCurrentAdIap();
                if (_currentRewardAdIap != reward)
                {
                    _currentRewardAdIap = reward;

                    _rewardAdValueText.text = _currentRewardAdIap.ToUnitString();
                }
            }
            
            // Yields once per frame; the loop never exits on its own.
            yield return null;
        }
    }
}
