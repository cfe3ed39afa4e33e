/*
 * Offers a gold reward for watching a video ad. Each time it is enabled, it takes the first Fairy
 * advertisement entry, prices the reward from the current boss gold and counts an achievement; if
 * no entry exists, it hides itself. The OK button logs the request, registers ADFinished as the ad
 * manager's finish callback and plays the video. When the ad finishes, the reward spawns as gold
 * coins and the panel hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using GameData;

public class FairyUI : MonoBehaviour
{
    #region Public variable
    public Text _valueText;
    public Button _okButton;
    public Advertisement.Data _data;
    public BigInteger _currentReward = new BigInteger(0);
    #endregion

    #region MonoBehaviour override function
    void Start()
    {
        if (_okButton != null)
        {
            // Removing before adding keeps AD registered only once on the button.
            _okButton.onClick.RemoveListener(AD);
            _okButton.onClick.AddListener(AD);
        }
    }

    void OnEnable()
    {
        var array = DataManager.Instance.GetAdvertisementArray(Advertisement.Type.Fairy);
        if (array.Length > 0)
        {
            _data = array[0];

            if (_valueText != null)
            {
                // The reward is set only when _valueText exists; otherwise it keeps its previous
                // value. For example, boss gold of 1000 and an _acceptGold of 3 give a reward of
                // 3000.
                _currentReward = StageManager.Instance.GetCurrentBossGold() * _data._acceptGold;
                _valueText.text = _currentReward.ToUnitString();
            }

            AchievementManager.Instance.Add(Achievement.Type.FairyTouch, 1);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region Private function
    void ADFinished()
    {
        GetReward();

        gameObject.SetActive(false);
    }

    void AD()
    {
        AdbrixManager.Instance.SetInAppActivity("Event0_Fairy", "1");
        AdvertisementManager.Finished = ADFinished;
        AdvertisementManager.Instance.ShowVideo();
    }

    void GetReward()
    {
        AdbrixManager.Instance.SetInAppActivity("Event0_Fairy", "0");
        var script = ObjectManager.Instance.GetPlayerScript();
        // Coins spawn at the player's info transform when one is available; otherwise they go
        // through the CreateCoin overload without a position.
        if (script != null && script.GetInfoTransform() != null)
        {
            ObjectManager.Instance.CreateCoin(Money.Type.Gold, _currentReward, script.GetInfoTransform().position, script.GetInfoTransform().rotation);
        }
        else
        {
            ObjectManager.Instance.CreateCoin(Money.Type.Gold, _currentReward);
        }
    }
    #endregion
}
