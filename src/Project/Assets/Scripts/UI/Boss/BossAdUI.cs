/*
 * Shows a boss rematch prompt with two choices: watch a video ad for extra boss time, or restart
 * at once with no bonus. Start wires both buttons and writes the bonus label. Each path logs an
 * activity flag, calls StageManager.Rematch and hides the root object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameData;
using System.Text;

public class BossAdUI : MonoBehaviour
{
    public GameObject _rootObject;
    public Button _adStartButton;
    public Button _startButton;
    public Text _adValueText;

    StringBuilder _stringBuilder = new StringBuilder();

    #region MonoBehaviour override function
    void Start()
    {
        if (_adStartButton != null)
        {
            _adStartButton.onClick.RemoveAllListeners();
            _adStartButton.onClick.AddListener(ShowAd);
        }

        if (_adValueText != null)
        {
            // Integer division by Define.THOUSAND truncates, so the label shows only the whole
            // part of the bonus time.
            int time = StageManager.Instance.GetAdIncreaseBossTime() / Define.THOUSAND;
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("+");
            _stringBuilder.Append(time);
            _adValueText.text = _stringBuilder.ToString();
        }

        if (_startButton != null)
        {
            _startButton.onClick.RemoveAllListeners();
            _startButton.onClick.AddListener(StartBoss);
        }
    }
    #endregion

    #region User function
    void ShowAd()
    {
        AdbrixManager.Instance.SetInAppActivity("Enermy_ReChallenge", "1");

        AdvertisementManager.Instance.ShowVideo();
        // The rematch and the hiding happen in OnAdFinished, not here, so if the callback is never
        // invoked the prompt stays open.
        AdvertisementManager.Finished = OnAdFinished;
    }

    void OnAdFinished()
    {
        StageManager.Instance.Rematch(StageManager.Instance.GetAdIncreaseBossTime());
        if (_rootObject != null)
        {
            _rootObject.SetActive(false);
        }
    }

    void StartBoss()
    {
        AdbrixManager.Instance.SetInAppActivity("Enermy_ReChallenge", "0");

        // Zero passes no extra boss time, unlike the ad path.
        StageManager.Instance.Rematch(0);
        if (_rootObject != null)
        {
            _rootObject.SetActive(false);
        }
    }
    #endregion
}
