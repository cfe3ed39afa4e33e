/*
 * Drives one shop slot. Initialize stores a GameData.Shop.Data entry, and Reset wires the three
 * buttons, fills the title and info text, and shows the button that matches the entry's _type:
 * in-game currency through Iap, a rewarded video through AD, or a store purchase through Cash.
 * Update runs every frame. It enables or greys the Iap and AD buttons, and it rebuilds the info
 * text when the boss gold changes. The Iap click and the ad-finished callback both end in Reward,
 * which applies the effect for _sellType and saves the account. Initialize has to run before the
 * first Update, because Update reads _data without a null check.
 */
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI : MonoBehaviour
{
    // 정보
    [SerializeField]
    public Button _iapButton;            // 산다
    /// <summary>
    /// Starts a rewarded video; the reward is granted only from the ad-finished callback.
    /// </summary>
    [SerializeField]
    public Button _adButton;             // 광고
    /// <summary>
    /// Starts a store purchase using the platform's product id.
    /// </summary>
    [SerializeField]
    public Button _cashButton;           // 과금
    [SerializeField]
    public Text _nameText;
    [SerializeField]
    public Text _infoText;
    [SerializeField]
    public Text _iapCostText;
    [SerializeField]
    public Text _adCostText;
    [SerializeField]
    public Text _cashCostText;
    [SerializeField]
    public Image _iconImage;
    [SerializeField]
    public Image _roundImage;
    [SerializeField]
    public Sprite _adSprite;
    [SerializeField]
    public Sprite _cashSprite;
    [SerializeField]
    public Sprite _iapSprite;
    /// <summary>
    /// Replaces the type sprite in the round image while Update finds the Iap or AD button
    /// unavailable.
    /// </summary>
    [SerializeField]
    public Sprite _disableSprite;
    /// <summary>
    /// Set by Initialize and read by Reset, Update, OnEnable and every button handler; only
    /// OnEnable checks it for null.
    /// </summary>
    GameData.Shop.Data _data;

    // 1000배
    const int _increaseGold = 1000;
    /// <summary>
    /// Boss gold sampled when the info text was last built. The Gold reward grants _sellGold *
    /// _increaseGold, so a boss worth 250 gold yields 250,000, the same number the info text shows.
    /// </summary>
    BigInteger _sellGold = 0;


    /// <summary>
    /// 초기화
    /// </summary>
    public void Initialize(GameData.Shop.Data data)
    {
        // 정보
        _data = data;

        // 리셋
        this.Reset();
    }

    /// <summary>
    /// 리셋
    /// </summary>
    void Reset()
    {
        // 버튼 콜백
        _iapButton.onClick.RemoveListener(this.Iap);
        // Each handler is removed before it is added, so calling Initialize again leaves one
        // listener per button instead of running a purchase several times per click.
        _adButton.onClick.RemoveListener(this.AD);
        _cashButton.onClick.RemoveListener(this.Cash);
        _iapButton.onClick.AddListener(this.Iap);
        _adButton.onClick.AddListener(this.AD);
        _cashButton.onClick.AddListener(this.Cash);

        // 타이틀
        _iconImage.overrideSprite = _data._icon;
        // The string key is built from the entry index, so index 3 looks up "shop_title_3"; the
        // info text below uses "shop_info_" in the same way.
        _nameText.text = StringManager.Instance.GetString("shop_title_" + Convert.ToString(_data._index));

        // 내용
        if (_data._sellType == GameData.Shop.SellType.Gold)
        {
            // For Gold entries, the current boss gold is sampled and its 1000-fold value replaces
            // the "[v]" placeholder in the localized info text.
            _sellGold = StageManager.Instance.GetCurrentBossGold();

            string infoString = StringManager.Instance.GetString("shop_info_" + Convert.ToString(_data._index));
            infoString = infoString.Replace("[v]", (_sellGold * _increaseGold).ToUnitString());
            _infoText.text = infoString;
        }
        else
            _infoText.text = StringManager.Instance.GetString("shop_info_" + Convert.ToString(_data._index));
        
        // 타입&타입별 비용
        if (_data._type == GameData.Shop.Type.Iap)
        {
            // 가격은 고정
            BigInteger cost = new BigInteger(_data._cost);
            string convertStr = cost.ToUnitString();
            this.SetIap(convertStr);
        }
        else if (_data._type == GameData.Shop.Type.AD)
        {
            // AD entries show _data._value, the amount passed to Reward, in the cost label instead
            // of a price.
            BigInteger adAddValue = new BigInteger(_data._value);
            string convertStr = adAddValue.ToUnitString();
            this.SetAD(convertStr);
        }
        else if (_data._type == GameData.Shop.Type.Cash)
        {
            // The price string comes from BillManager, using the product id for the running
            // platform. Other platforms pass an empty id. The flag is true only when the system
            // language is Korean.
            string moneyStr = string.Empty;
            if (Application.systemLanguage == SystemLanguage.Korean)    // 한국
            {
                if (Application.platform == RuntimePlatform.Android)
                    moneyStr = BillManager.Instance.GetDollarPrice(_data._google, _data._cost, true);
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    moneyStr = BillManager.Instance.GetDollarPrice(_data._apple, _data._cost, true);
                else
                    moneyStr = BillManager.Instance.GetDollarPrice(string.Empty, _data._cost, true);
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                    moneyStr = BillManager.Instance.GetDollarPrice(_data._google, _data._cost, false);
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    moneyStr = BillManager.Instance.GetDollarPrice(_data._apple, _data._cost, false);
                else
                    moneyStr = BillManager.Instance.GetDollarPrice(string.Empty, _data._cost, false);
            }

            this.SetCash(moneyStr);
        }
    }

    /// <summary>
    /// 해제
    /// </summary>
    void Release()
    {
        // Hides all three buttons so that each Set* method can show just its own.
        _iapButton.gameObject.SetActive(false);
        _adButton.gameObject.SetActive(false);
        _cashButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 구매비 설정
    /// </summary>
    /// <param name="cost"></param>
    void SetIap(string cost)
    {
        // Hiding everything first means a slot reused for a different type does not keep the
        // previous type's button visible.
        this.Release();

        this.SetRoundImage(_iapSprite);
        _iapButton.gameObject.SetActive(true);

        _iapCostText.text = cost;
    }

    /// <summary>
    /// 광도비 설정
    /// </summary>
    /// <param name="cost"></param>
    void SetAD(string cost)
    {
        this.Release();

        this.SetRoundImage(_adSprite);
        _adButton.gameObject.SetActive(true);

        _adCostText.text = cost;
    }

    /// <summary>
    /// 캐쉬비 설정
    /// </summary>
    /// <param name="cost"></param>
    void SetCash(string cost)
    {
        this.Release();

        this.SetRoundImage(_cashSprite);
        _cashButton.gameObject.SetActive(true);

        _cashCostText.text = cost;
    }

    /// <summary>
    /// 상태 업데이트
    /// </summary>
    void Update()
    {
        // The Iap button is usable only while the fixed cost is within the current Iap balance.
        // With a cost of 50, a balance of 49 greys it out and a balance of 50 enables it.
        if (_data._type == GameData.Shop.Type.Iap)
        {
            if (new BigInteger(_data._cost) <= AccountManager.Instance.GetCurrentIap())
                this.SetIapButtonState(true);
            else
                this.SetIapButtonState(false);
        }

        // The text is rebuilt only when the boss gold has changed since the last sample, so the
        // string lookup is not repeated every frame.
        if (_data._sellType == GameData.Shop.SellType.Gold && _sellGold != StageManager.Instance.GetCurrentBossGold())
        {
            _sellGold = StageManager.Instance.GetCurrentBossGold();

            string infoString = StringManager.Instance.GetString("shop_info_" + Convert.ToString(_data._index));
            infoString = infoString.Replace("[v]", (_sellGold * _increaseGold).ToUnitString());
            _infoText.text = infoString;
        }

        // The AD button follows the ad manager's readiness flag on every frame.
        if (_data._type == GameData.Shop.Type.AD)
            this.SetAdButtonState(AdvertisementManager.Instance.ReadyVideo());
    }

    /// <summary>
    /// Sets interactability and also swaps the round image between the Iap sprite and the disabled
    /// sprite.
    /// </summary>
    void SetIapButtonState(bool enable)
    {
        _iapButton.interactable = enable;

        if (enable)
            this.SetRoundImage(_iapSprite);
        else
            this.SetRoundImage(_disableSprite);
    }

    void SetAdButtonState(bool enable)
    {
        _adButton.interactable = enable;

        if (enable)
            this.SetRoundImage(_adSprite);
        else
            this.SetRoundImage(_disableSprite);
    }

    /// <summary>
    /// Fetches the Cash price string again each time the slot is enabled. It skips the fetch while
    /// _data is still null, which is the case when the object is enabled before Initialize.
    /// </summary>
    void OnEnable()
    {
        if (_data != null)
        {
            if (_data._type == GameData.Shop.Type.Cash)
            {
                string moneyStr = string.Empty;
                if (Application.systemLanguage == SystemLanguage.Korean)    // 한국
                {
                    if (Application.platform == RuntimePlatform.Android)
                        moneyStr = BillManager.Instance.GetDollarPrice(_data._google, _data._cost, true);
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                        moneyStr = BillManager.Instance.GetDollarPrice(_data._apple, _data._cost, true);
                    else
                        moneyStr = BillManager.Instance.GetDollarPrice(string.Empty, _data._cost, true);
                }
                else
                {
                    if (Application.platform == RuntimePlatform.Android)
                        moneyStr = BillManager.Instance.GetDollarPrice(_data._google, _data._cost, false);
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                        moneyStr = BillManager.Instance.GetDollarPrice(_data._apple, _data._cost, false);
                    else
                        moneyStr = BillManager.Instance.GetDollarPrice(string.Empty, _data._cost, false);
                }

                this.SetCash(moneyStr);
            }
        }
    }

    /// <summary>
    /// 원형 이미지 설정
    /// </summary>
    /// <param name="sprite"></param>
    void SetRoundImage(Sprite sprite)
    {
        // Uses overrideSprite, so the Image's assigned sprite is left as it is.
        _roundImage.overrideSprite = sprite;
    }

    /// <summary>
    /// 구매
    /// </summary>
    void Iap()
    {
        // If UseIap reports false, the method returns before any activity is logged or any reward
        // is given.
        if (!AccountManager.Instance.UseIap(_data._cost))
            return;

        if (_data._sellType == GameData.Shop.SellType.Gold)
            AdbrixManager.Instance.SetInAppActivity("Shop_Goldup");
        else if (_data._sellType == GameData.Shop.SellType.CoolTime)
            AdbrixManager.Instance.SetInAppActivity("Shop_Cooltime");
        else if (_data._sellType == GameData.Shop.SellType.Clear)
            AdbrixManager.Instance.SetInAppActivity("Shop_Kill");

        this.Reward(_data._sellType, _data._value);
    }

    void AD()
    {
        AdbrixManager.Instance.SetInAppActivity("Free_IAP");
        // Finished is a static callback, so the slot whose AD button was clicked last receives the
        // reward when the video finishes.
        AdvertisementManager.Finished = this.ADFinished;
        AdvertisementManager.Instance.ShowVideo();
    }

    void ADFinished()
    {
        // Grants the same reward as an Iap purchase of this entry, with no currency spent.
        this.Reward(_data._sellType, _data._value);        
    }

    void Cash()
    {
        // Only Android and iPhone start a purchase. An empty product id just logs a message when
        // GameManager.DEBUG is on, and this method never calls Reward.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (_data._google.Length > 0)
                BillManager.Instance.Purchase(_data._google);
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Shop index " + Convert.ToInt32(_data._index) + " need google product id");
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (_data._apple.Length > 0)
                BillManager.Instance.Purchase(_data._apple);
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Shop index " + Convert.ToInt32(_data._index) + " need apple product id");
            }
        }
    }

    /// <summary>
    /// 보상
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    void Reward(GameData.Shop.SellType type, BigInteger value)
    {
        // Gold ignores value and adds _sellGold * _increaseGold. Clear moves the boss to Die
        // unless it is already dead. CoolTime resets the player's cool time. Iap adds value to the
        // Iap balance. BlockAd sets the ad-block flag. Auto and unknown types change nothing.
        switch (type)
        {
            case GameData.Shop.SellType.Gold:
                AccountManager.Instance.SetCurrentGold(AccountManager.Instance.GetCurrentGold() + (_sellGold * _increaseGold));
                break;
            case GameData.Shop.SellType.Clear:
                var bossScript = ObjectManager.Instance.GetBossScript();
                if (bossScript.GetCurrentState() != BaseObject.State.Die)                
                    bossScript.ChangeState(BaseObject.State.Die);                
                break;
            case GameData.Shop.SellType.CoolTime:
                var playerScript = ObjectManager.Instance.GetPlayerScript();
                playerScript.ResetCoolTime();
                break;
            case GameData.Shop.SellType.Auto:
                break;
            case GameData.Shop.SellType.Iap:
                BigInteger beforeIap = AccountManager.Instance.GetCurrentIap();
                AccountManager.Instance.SetCurrentIap(beforeIap + value);
                break;
            case GameData.Shop.SellType.BlockAd:
                AccountManager.Instance.SetBlockAd(true);
                break;            
            default:
                break;
        }

        // Runs after every case, including the ones that change nothing.
        AccountManager.Instance.Save();
    }
}
