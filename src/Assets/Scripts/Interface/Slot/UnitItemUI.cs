/*
 * Drives one unit slot through three states: Lock shows a summon button, Unlock shows an upgrade
 * button, and Reborn shows a reborn button once the level reaches Define.UNIT_UPGRADE_MAX. Reset
 * runs from Initialize, OnEnable and each successful purchase. It rewires the buttons, reads
 * level, cost and DPS from MinionManager, picks the state and fills the labels. Update then
 * enables or greys the active button against current gold every frame. Successful upgrades are
 * counted in _count, and once _easyCount is reached, Reset can show an easy-upgrade button that a
 * coroutine hides again after _easyTime seconds of real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UnitItemUI : MonoBehaviour
{
    // 정보
    [SerializeField]
    public Button _upgradeButton;
    [SerializeField]
    public Button _summonButton;
    [SerializeField]
    public Button _infoButton;
    [SerializeField]
    public Button _rebornButton;
    [SerializeField]
    public Button _easyButton;
    [SerializeField]
    public Text _easyLevelText;
    [SerializeField]
    public Text _easyCostText;
    [SerializeField]
    public Text _upgradeLabel;
    [SerializeField]
    public Text _upgradeCostLabel;
    [SerializeField]
    public Text _upgradeNextLabel;
    [SerializeField]
    public Text _summonLabel;
    [SerializeField]
    public Text _summonCostLable;
    [SerializeField]
    public Text _nameLabel;
    [SerializeField]
    public Text _infoLabel;
    [SerializeField]
    public Image _iconImage;
    [SerializeField]
    public Text _levelLable;
    [SerializeField]
    public Image _unlockImage;
    [SerializeField]
    public Image _roundImage;

    [SerializeField]
    public Sprite _summonSprite;
    [SerializeField]
    public Sprite _upragdeSprite;
    [SerializeField]
    public Sprite _disableSprite;
    [SerializeField]
    public Sprite _rebornSprite;

    // 팝업
    UnitInfoUI _infoUI;
    UnitRebornUI _rebornUI;

    // 정보
    GameData.UnitSlot.Data _data;
    /// <summary>
    /// Defaults to Lock until Reset picks a state.
    /// </summary>
    State _state;

    // 비용
    BigInteger _cost = 0;
    /// <summary>
    /// Cost of the bulk upgrade, refreshed each time EasyOn shows the button.
    /// </summary>
    BigInteger _easyCost = 0;
    /// <summary>
    /// Reused to build the "+N" label without creating a new builder.
    /// </summary>
    StringBuilder _stringBuilder = new StringBuilder();
    /// <summary>
    /// Real-time start of the easy-button window; EasyOn moves it forward.
    /// </summary>
    float _easyStartTime;
    /// <summary>
    /// Upgrades bought since the last enable, disable or easy-window timeout.
    /// </summary>
    int _count;

    enum State { Lock, Unlock, Reborn }
    const float _easyTime = 3.0f;
    const int _easyCount = 2;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="data"></param>
    public void Initialize(GameData.UnitSlot.Data data, UnitInfoUI infoUI, UnitRebornUI rebornUI)
    {
        // 팝업
        _infoUI = infoUI;
        _rebornUI = rebornUI;

        // 데이터
        _data = data;

        // 리셋
        this.Reset();
    }

    /// <summary>
    /// 활성화시 호출
    /// </summary>
    private void OnEnable()
    {
        // OnEnable can run before Initialize, so Reset checks _data for null.
        _count = 0;
        this.Reset();
    }

    /// <summary>
    /// 리셋
    /// </summary>
    public void Reset()
    {
        // The summon, upgrade and reborn buttons all route to Upgrade, which chooses the action
        // from the current level. The easy button is cleared with RemoveAllListeners.
        _summonButton.onClick.RemoveListener(this.Upgrade);
        _upgradeButton.onClick.RemoveListener(this.Upgrade);
        _infoButton.onClick.RemoveListener(this.Info);
        _rebornButton.onClick.RemoveListener(this.Upgrade);
        _easyButton.onClick.RemoveAllListeners();

        _summonButton.onClick.AddListener(this.Upgrade);
        _upgradeButton.onClick.AddListener(this.Upgrade);
        _infoButton.onClick.AddListener(this.Info);
        _rebornButton.onClick.AddListener(this.Upgrade);
        _easyButton.onClick.AddListener(this.EasyUpgrade);

        // The easy button is hidden on every Reset; SetUpgrade shows it again if the conditions
        // still hold.
        _easyButton.gameObject.SetActive(false);

        if (_data != null)
        {
            int slot = _data._id;
            var level = MinionManager.Instance.GetLevel(slot);
            _cost = MinionManager.Instance.GetCost(slot);
            BigInteger dps = 0;

            // A level of 0 means the unit has not been summoned yet.
            if (level > 0)
            {
                // 이후
                if (level == Define.UNIT_UPGRADE_MAX)
                {
                    dps = MinionManager.Instance.GetDPS(slot);

                    this.SetReborn();
                }
                else
                {
                    // next
                    dps = MinionManager.Instance.GetDPS(slot);
                    BigInteger nextDPS = MinionManager.Instance.GetNextDPS(slot);
                    // The label shows only the gain. A current DPS of 120 and a next DPS of 150
                    // puts 30 into "[v]".
                    BigInteger genDPS = nextDPS - dps;
                    string dpsString = StringManager.Instance.GetString("minion_next");
                    dpsString = dpsString.Replace("[v]", genDPS.ToUnitString());

                    this.SetUpgrade(dpsString, _cost.ToUnitString());
                }
            }
            else
            {
                // An unsummoned slot shows the default DPS and a summon price.
                dps = MinionManager.Instance.GetDefaultDPS();

                this.SetSummon(_cost.ToUnitString());
            }

            _levelLable.text = level.ToString();

            // 다음꺼 보여줌
            GameData.Unit.Data unitData = null;
            var showLevel = level;
            _unlockImage.gameObject.SetActive(false);
            // A locked slot previews the level-1 unit and shows the lock image.
            if (showLevel == 0)
            {
                _unlockImage.gameObject.SetActive(true);
                showLevel = 1;
            }

            string infoString = StringManager.Instance.GetString("unit_dps_info");
            infoString = infoString.Replace("[v]", dps.ToUnitString());
            _infoLabel.text = infoString;

            // If no detail or unit data is found, the name and icon keep their previous values.
            GameData.UnitSlot.Data.Detail detailData = _data.GetDetail(showLevel);
            if (detailData != null)
            {
                unitData = DataManager.Instance.GetUnitData(detailData._unitName);
                if (unitData != null)
                {
                    _nameLabel.text = unitData._viewName;
                    _iconImage.overrideSprite = unitData._icon;
                }
            }
        }
    }

    /// <summary>
    /// 상태 업데이트
    /// </summary>
    void Update()
    {
        // The Reborn state has no per-frame check, so the reborn button keeps the sprite that
        // SetReborn gave it.
        if (_state == State.Lock)
        {
            if (_cost <= AccountManager.Instance.GetCurrentGold())
                this.SetSummonStatus(true);
            else
                this.SetSummonStatus(false);
        }
        else if (_state == State.Unlock)
        {
            if (_cost <= AccountManager.Instance.GetCurrentGold())
                this.SetUpgradeStatus(true);
            else
                this.SetUpgradeStatus(false);

            // The easy button's availability is checked only after _easyCount upgrades, using the
            // _easyCost set by EasyOn.
            if (_count >= _easyCount)
            {
                if (_easyCost <= AccountManager.Instance.GetCurrentGold())
                    this.SetEasyUpgradeStatus(true);
                else
                    this.SetEasyUpgradeStatus(false);
            }
        }
    }

    /// <summary>
    /// 업그레이드 버튼
    /// </summary>
    /// <param name="info"></param>
    /// <param name="cost"></param>
    void SetUpgrade(string info, string cost)
    {
        _state = State.Unlock;

        _upgradeButton.gameObject.SetActive(true);
        _summonButton.gameObject.SetActive(false);
        _rebornButton.gameObject.SetActive(false);
        _easyButton.gameObject.SetActive(false);

        // Bulk upgrade is offered only after two upgrades in this window, and only when
        // MinionManager reports an easy level above 1.
        if (_count >= _easyCount)
        {
            int slot = _data._id;
            var easyLevel = MinionManager.Instance.GetEasyLevel(slot);
            if (easyLevel > 1)
                EasyOn(slot, easyLevel);
        }

        // 텍스트 설정
        _upgradeNextLabel.text = info;
        _upgradeCostLabel.text = cost;
    }

    /// <summary>
    /// 비활성화시 호출
    /// </summary>
    private void OnDisable()
    {
        // Hiding the slot clears the upgrade streak and the easy button.
        _count = 0;
        _easyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 일괄 업그레이드 on
    /// </summary>
    /// <param name="level"></param>
    void EasyOn(int slot, BigInteger easyLevel)
    {
        // The timer is reset before the early return, so calling this again while the button is
        // showing extends the window instead of starting a second one.
        this.ResetEasyTime();
        if (_easyButton == null || _easyButton.gameObject.activeSelf)
            return;

        _easyButton.gameObject.SetActive(true);

        // 텍스트 설정
        if (_easyLevelText != null)
        {
            // Clears and reuses the builder; an easy level of 10 produces "+10".
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("+");
            _stringBuilder.Append(easyLevel.ToString());
            _easyLevelText.text = _stringBuilder.ToString();
        }
        else
        {
            Debug.LogError("null exception");
        }
        
        _easyCost = MinionManager.Instance.GetEasyCost(slot);
        if (_easyCostText != null)
        {
            _easyCostText.text = _easyCost.ToUnitString();
        }
        else
        {
            Debug.LogError("null exception");
        }

        // Each started coroutine waits until the shared start time is 3 seconds old and then calls
        // EasyOff.
        StartCoroutine(this.UpdateEasy());
    }

    /// <summary>
    /// 일괄 업그레이드 off
    /// </summary>
    void EasyOff()
    {
        // Clearing _count means two more normal upgrades are needed before the button can appear
        // again.
        _easyStartTime = Time.realtimeSinceStartup;
        _count = 0;
        _easyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 시간 초기화
    /// </summary>
    void ResetEasyTime()
    {
        _easyStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 일괄 업그레이드 업데이트
    /// </summary>
    /// <returns></returns>
    IEnumerator UpdateEasy()
    {
        // Uses realtimeSinceStartup, so the window is not affected by Time.timeScale; it ends 3
        // seconds after the latest EasyOn.
        while (Time.realtimeSinceStartup - _easyStartTime < _easyTime)
        {
            yield return null;
        }

        this.EasyOff();
    }

    /// <summary>
    /// 소환 버튼
    /// </summary>
    /// <param name="cost"></param>
    void SetSummon(string cost)
    {
        // Leaves the easy button alone, because Reset has already hidden it.
        _state = State.Lock;

        _upgradeButton.gameObject.SetActive(false);
        _summonButton.gameObject.SetActive(true);
        _rebornButton.gameObject.SetActive(false);

        _summonCostLable.text = cost;
    }

    /// <summary>
    /// 환생 버튼
    /// </summary>
    void SetReborn()
    {
        _state = State.Reborn;

        _upgradeButton.gameObject.SetActive(false);
        _summonButton.gameObject.SetActive(false);
        _rebornButton.gameObject.SetActive(true);

        // Sets the sprite once, since Update does not touch the Reborn state.
        this.SetRoundSprite(_rebornSprite);
    }

    void SetEasyUpgradeStatus(bool enable)
    {
        _easyButton.interactable = enable;
    }

    /// <summary>
    /// 업그레이드 버튼 상태 업데이트
    /// </summary>
    /// <param name="enable"></param>
    void SetUpgradeStatus(bool enable)
    {
        _upgradeButton.interactable = enable;

        if (enable)
            this.SetRoundSprite(_upragdeSprite);
        else
            this.SetRoundSprite(_disableSprite);
    }

    /// <summary>
    /// 소홤 버튼 상태 업데이트
    /// </summary>
    /// <param name="enable"></param>
    void SetSummonStatus(bool enable)
    {
        _summonButton.interactable = enable;

        if (enable)
            this.SetRoundSprite(_summonSprite);
        else
            this.SetRoundSprite(_disableSprite);
    }

    /// <summary>
    /// 원형 이미지 설정
    /// </summary>
    /// <param name="sprite"></param>
    void SetRoundSprite(Sprite sprite)
    {
        _roundImage.overrideSprite = sprite;
    }

    /// <summary>
    /// 일괄 업그레이드
    /// </summary>
    public void EasyUpgrade()
    {
        // Nothing happens if UseGold fails.
        if (AccountManager.Instance.UseGold(_easyCost))
        {
            int slot = _data._id;
            var easyLevel = MinionManager.Instance.GetEasyLevel(slot);
            // Grants one afforest point and one achievement step per level gained, so an easy
            // level of 5 adds 5 of each. _count is not raised here.
            for (int i = 0; i < easyLevel; i++)
            {
                AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitLevelUp);
                AchievementManager.Instance.Add(GameData.Achievement.Type.MinionLevel, 1);
            }

            MinionManager.Instance.EasyLevelUp(slot);
            // Because _count is unchanged, the Reset can show the easy button again with fresh
            // values.
            this.Reset();
        }
    }

    /// <summary>
    /// 업그레이드
    /// </summary>
    public void Upgrade()
    {
        // 레벨이 1000레벨이면 환생
        int slot = _data._id;
        var level = MinionManager.Instance.GetLevel(slot);
        // At the maximum level the click means reborn. It opens the reborn popup if one was given;
        // otherwise it reborns directly, posts a notice and resets the slot.
        if (level == Define.UNIT_UPGRADE_MAX)
        {
            // 환생팝업에서 일괄 환생
            if (_rebornUI != null)
            {
                _rebornUI.Initialize(_data, this);
                _rebornUI.gameObject.SetActive(true);
            }
            else
            {
                AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitReborn);
                MinionManager.Instance.Reborn(slot);
                NoticeManager.Instance.AddNotice(StringManager.Instance.GetString("notice_unit_reborn"), StringManager.Instance.GetString("notice_unit_reborn_info"));
                this.Reset();
            }

        } // 이후 업그레이드
        else
        {
            // Spends the _cost cached by the last Reset. Each success raises _count toward the
            // easy-upgrade threshold.
            if (AccountManager.Instance.UseGold(_cost))
            {
                _count++;

                AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitLevelUp);
                MinionManager.Instance.LevelUp(slot);
                AchievementManager.Instance.Add(GameData.Achievement.Type.MinionLevel, 1);


                this.Reset();
            }
        }
    }

    /// <summary>
    /// 정보
    /// </summary>
    public void Info()
    {
        // 팝업 상세정보
        if (_infoUI != null)
        {
            // Does nothing when no info popup was provided.
            _infoUI.Initialize(_data);
            _infoUI.gameObject.SetActive(true);
        }
    }
}
