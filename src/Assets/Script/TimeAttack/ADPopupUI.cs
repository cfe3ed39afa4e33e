/*
 * Shows a popup that offers the player a choice of two rewards. Activate draws one Adventure
 * advertisement entry at random by weight, shows the concept image that matches it, and prices
 * both rewards from the current boss gold. The ad button reports acceptance, sets ADFinished as
 * the video-finished callback and plays a video, and ADFinished then pays gold plus the Iap bonus.
 * The plain reward button reports refusal and pays only the deny gold amount. Both paths hide the
 * popup, and Activate has to run before either button because both read _data.
 */
using System.Numerics;

using UnityEngine;
using UnityEngine.UI;

public class ADPopupUI : MonoBehaviour
{
    public Image[] _conceptImageArray;
    public Text _conceptText;
    public Text _adRewardText;
    public Text _adBonusText;
    public Button _adRewardButton;

    public Text _rewardText;
    public Button _rewardButton;

    /// <summary>
    /// Entry picked by the last Activate call; both button handlers read its _id.
    /// </summary>
    private GameData.Advertisement.Data _data = null;

    /// <summary>
    /// Amounts worked out in Activate and paid later; every Activate recomputes them.
    /// </summary>
    private BigInteger _adReward = new BigInteger(0);
    private BigInteger _noneADReward = new BigInteger(0);
    private BigInteger _adBonus = new BigInteger(0);
    
    private void Start()
    {
        // Removing the listener before adding it leaves it registered only once on each button.
        if (_adRewardButton != null)
        {
            _adRewardButton.onClick.RemoveListener(AD);
            _adRewardButton.onClick.AddListener(AD);
        }

        if(_rewardButton != null)
        {
            _rewardButton.onClick.RemoveListener(GetReward);
            _rewardButton.onClick.AddListener(GetReward);
        }
    }

    public void Activate()
    {
        // Hide every concept image first, so only the one that matches the new entry ends up
        // visible.
        for(int i = 0; i < _conceptImageArray.Length; i++)
        {
            if (_conceptImageArray[i] != null)
            {
                _conceptImageArray[i].gameObject.SetActive(false);
            }
        }

        // max is the sum of the Adventure entries' weights and sets the range for the weighted
        // draw below.
        int max = 0;

        GameData.Advertisement.Data[] dataArray = Singleton<DataManager>.Instance.GetAdvertisementArray(GameData.Advertisement.Type.Adventure);

        for(int i = 0; i < dataArray.Length; i++)
        {
            if (dataArray[i] != null && dataArray[i]._type == GameData.Advertisement.Type.Adventure)
            {
                max += dataArray[i]._rate;
            }
        }
        
        // Weighted pick: each entry's weight is subtracted until the roll falls inside one, and
        // rate is then reused as that entry's index. With weights 50, 30, 20 and a roll of 65, 65
        // is not below 50, so rate becomes 15, which is below 30, and index 1 is selected.
        int rate = Random.Range(0, max);
        for (int i = 0; i < dataArray.Length; i++)
        {
            if (dataArray[i] != null)
            {
                if (rate < dataArray[i]._rate)
                {
                    rate = i;
                    break;
                }
                else
                {
                    rate -= dataArray[i]._rate;
                }
            }
        }

        _data = dataArray[rate];

        if(_data != null)
        {
            for (int i = 0; i < _conceptImageArray.Length; i++)
            {
                // Concept images are matched by GameObject name against the entry's id as a
                // string, for example an image named "3" for id 3.
                if (_conceptImageArray[i] != null && _conceptImageArray[i].gameObject.name.Equals(System.Convert.ToString(_data._id)))
                {
                    _conceptImageArray[i].gameObject.SetActive(true);
                    break;
                }
            }

            if (_conceptText != null)
            {
                _conceptText.text = _data._text;
            }
            
            // Both gold rewards scale with the current boss gold. With boss gold 1000 and
            // _acceptGold 3, the ad reward is 3000.
            _adReward = Singleton<StageManager>.Instance.GetCurrentBossGold() * _data._acceptGold;
            _noneADReward = Singleton<StageManager>.Instance.GetCurrentBossGold() * _data._denyGold;
            _adBonus = _data._acceptIap;

            if(_adRewardText != null)
            {
                _adRewardText.text = _adReward.ToUnitString();
            }

            if(_rewardText != null)
            {
                _rewardText.text = _noneADReward.ToUnitString();
            }

            if(_adBonusText != null)
            {
                _adBonusText.text = _adBonus.ToUnitString();
            }
        }
    }

    /// <summary>
    /// Spawns the ad gold and the Iap bonus at the player's info transform when one exists,
    /// otherwise at CreateCoin's default placement, and then hides the popup.
    /// </summary>
    public void GetADReward()
    {
        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        if(player != null && player.GetInfoTransform() != null)
        {
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Gold, _adReward, player.GetInfoTransform().position, player.GetInfoTransform().rotation);
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Iap, _adBonus, player.GetInfoTransform().position, player.GetInfoTransform().rotation);
        }
        else
        {
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Gold, _adReward);
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Iap, _adBonus);
        }

        this.gameObject.SetActive(false);
    }

    private void ADFinished()
    {
        GetADReward();
    }

    /// <summary>
    /// Reports the chosen concept with the value "1" for watching. The static Finished callback is
    /// set before ShowVideo, so the reward is paid through ADFinished once the video ends.
    /// </summary>
    private void AD()
    {
        if (_data._id == 1)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Box", "1");
        }
        else if (_data._id == 2)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Goddess", "1");
        }
        else if (_data._id == 3)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Warrior", "1");
        }
        else if (_data._id == 4)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Totem", "1");
        }

        AdvertisementManager.Finished = ADFinished;
        Singleton<AdvertisementManager>.Instance.ShowVideo();
    }

    /// <summary>
    /// Sends the same concept report with the value "0", then pays only the non-ad gold and closes
    /// the popup without showing a video.
    /// </summary>
    public void GetReward()
    {
        if (_data._id == 1)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Box", "0");
        }
        else if (_data._id == 2)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Goddess", "0");
        }
        else if (_data._id == 3)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Warrior", "0");
        }
        else if (_data._id == 4)
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Event1_Totem", "0");
        }

        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        if (player != null && player.GetInfoTransform() != null)
        {
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Gold, _noneADReward, player.GetInfoTransform().position, player.GetInfoTransform().rotation);
        }
        else
        {
            Singleton<ObjectManager>.Instance.CreateCoin(GameData.Money.Type.Gold, _noneADReward);
        }

        this.gameObject.SetActive(false);
    }
}
