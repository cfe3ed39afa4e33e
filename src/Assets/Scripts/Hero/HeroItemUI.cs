/*
 * Drives one row of the hero panel: either the hero's own level row or one hero skill row.
 * Initialize looks up skill data by name; if none is found, the row works as the level row.
 * Initialize wires the buttons and calls Reset, which fills the texts and picks one action widget:
 * upgrade, unlock, reborn or a level requirement. While the object is enabled, a coroutine
 * compares the shown cost with the right currency every frame and turns the action button on or
 * off. On the level row, two purchases can reveal an "easy" bulk level-up button for three
 * seconds.
 */
using System.Collections;
using System.Text;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class HeroItemUI : MonoBehaviour
{
    /// <summary>
    /// Null means no paid action is shown (reborn or requirement view), so the polling coroutines
    /// leave the buttons alone; Lock drives the unlock button and UnLock drives the upgrade button.
    /// </summary>
    private enum State { Null, Lock, UnLock }
    /// <summary>
    /// Length in real-time seconds that the easy button stays visible after it is last shown.
    /// </summary>
    private const float _easyTime = 3.0f;
    /// <summary>
    /// Number of hero level-ups (_count) needed before ResetLevel may show the easy button.
    /// </summary>
    private const int _easyCount = 2;

    public Button _easyButton = null;
    public Text _easyLevelText = null;
    public Text _easyCostText = null;
    public Text _nameText = null;
    public Text _infoText = null;
    public Image _iconImage = null;
    public Text _levelText = null;
    public Image _unlockImage = null;
    public Button _upgradeButton = null;
    public Text _upgradeCostText = null;
    public Text _upgradeValueText = null;
    public Button _unlockButton = null;
    public Text _unlockCostText = null;
    public Button _rebornButton = null;
    public Image _needImage = null;
    public Text _needValueText = null;
    public Image _roundImage = null;
    public Sprite _upgradeSprite = null;
    public Sprite _unlockSprite = null;
    public Sprite _rebornSprite = null;
    public Sprite _needSprite = null;
    public Sprite _disableSprite = null;
    public Image _upgradeGoldImage = null;
    public Image _upgradeLeafImage = null;
    public Image _unlockGoldImage = null;
    public Image _unlockLeafImage = null;

    private RebornUI _rebornUI = null;
    /// <summary>
    /// Null for the hero level row; IsSkill and most branches key off this.
    /// </summary>
    private GameData.HeroSkill.Data _data = null;
    private State _state = State.Null;
    private string _name = string.Empty;
    private BigInteger _skillLevel = 0;
    /// <summary>
    /// Price of the next upgrade or unlock; gold for active skills and the level row, the iap
    /// currency for passive skills.
    /// </summary>
    private BigInteger _cost = 0;
    private BigInteger _nextUnlockLevel = 0;
    private BigInteger _easyCost = 0;
    private float _easyStartTime = 0.0f;
    private StringBuilder _stringBuilder = new StringBuilder();
    /// <summary>
    /// Hero level-ups bought since the last enable or EasyOff; OnEnable, OnDisable and EasyOff set
    /// it back to 0.
    /// </summary>
    private int _count = 0;

    public string _tag = null;

    public void Initialize(string name, RebornUI rebornUI)
    {
        _name = name;
        _rebornUI = rebornUI;
        // A name with no hero skill entry leaves _data null, which turns this row into the hero
        // level row.
        _data = Singleton<DataManager>.Instance.GetHeroSkill(_name);
        if (_easyButton != null)
        {
            // Cleared unconditionally because the easy listener below is added without a matching
            // RemoveListener; clearing first keeps repeated Initialize calls from stacking it.
            _easyButton.onClick.RemoveAllListeners();
        }
        else
        {
            Debug.LogError("null exception");
        }

        if (IsSkill())
        {
            // Removing before adding means a second Initialize does not make one click buy twice.
            _upgradeButton.onClick.RemoveListener(SkillUpgrade);
            _unlockButton.onClick.RemoveListener(SkillUpgrade);

            _upgradeButton.onClick.AddListener(SkillUpgrade);
            _unlockButton.onClick.AddListener(SkillUpgrade);

            if (_data._skillData.Value._type == GameData.Skill.Type.Reborn)
            {
                _rebornButton.onClick.RemoveListener(Reborn);
                _rebornButton.onClick.AddListener(Reborn);
            }
        }
        else
        {
            if (_easyButton != null)
            {
                _easyButton.onClick.AddListener(EasyLevelUpgrade);
            }
            else
            {
                Debug.LogError("null exception");
            }
            _upgradeButton.onClick.RemoveListener(LevelUp);
            _unlockButton.onClick.RemoveListener(LevelUp);

            _upgradeButton.onClick.AddListener(LevelUp);
            _unlockButton.onClick.AddListener(LevelUp);
        }
        Reset();
    }

    private bool IsSkill()
    {
        if (_data == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Passive skills and the level row both return false here, which GetNextUnlockLevel, IsUnlock
    /// and the currency choice rely on.
    /// </summary>
    private bool IsActiveSkill()
    {
        if (IsSkill() == false)
        {
            return false;
        }
        return _data._active;
    }

    public void Reset()
    {
        if (IsSkill() == true)
        {
            ResetSkill();
        }
        else
        {
            ResetLevel();
        }
    }

    /// <summary>
    /// True once the skill has a level, or for anything that is not an active skill; SetNeed uses
    /// it to decide whether the unlock image shows next to the level requirement.
    /// </summary>
    private bool IsUnlock()
    {
        if (_skillLevel > 0)
        {
            return true;
        }

        if (IsActiveSkill() == false)
        {
            return true;
        }

        return false;
    }

    private bool IsNextLevelUnlock()
    {
        if (_nextUnlockLevel <= Singleton<HeroManager>.Instance.GetLevel())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hero level needed before the next purchase. For an active skill it is _unlockLevel plus
    /// _nextLevel times the current skill level: with _unlockLevel 10, _nextLevel 5 and skill level
    /// 2, the result is 10 + 5 × 2 = 20. At level 0 it is just 10. Passive skills and the level row
    /// get 0, so IsNextLevelUnlock passes for any hero level of 0 or more.
    /// </summary>
    private BigInteger GetNextUnlockLevel()
    {
        BigInteger result = 0;
        if (_data != null)
        {
            if (_data._active == true)
            {
                result = _data._unlockLevel;
                if (_skillLevel >= 1)
                {
                    result += (_data._nextLevel * _skillLevel);
                }
            }
        }

        return result;
    }

    private BigInteger GetSkillValue(BigInteger level)
    {
        BigInteger value = 0;
        if (_data != null)
        {
            if (_data._attribute != null)
            {
                // _attribute is a nullable value, so a skill without one shows 0.
                value = _data._attribute.Value.GetValue(level);
            }
        }
        return value;
    }

    private BigInteger GetSkillTime(BigInteger level)
    {
        BigInteger time = 0;
        if (_data != null)
        {
            if (_data._active == true)
            {
                time = _data.GetSkillTime(level);
            }
        }
        return time;
    }

    private string GetInfoString(string value, string time)
    {
        // The text comes from a localized template keyed by the row name plus "_info". Its [v] and
        // [s] placeholders take the value and the time.
        string result = Singleton<StringManager>.Instance.GetString(_name + "_info");
        result = result.Replace("[v]", value);
        result = result.Replace("[s]", time);
        return result;
    }

    private void ResetSkill()
    {
        _nameText.text = _data._skillData.Value._viewName;

        _skillLevel = Singleton<HeroManager>.Instance.GetSkill().GetLevel(_name);
        _cost = Singleton<HeroManager>.Instance.GetSkill().GetCost(_name);
        _nextUnlockLevel = GetNextUnlockLevel();
        _iconImage.overrideSprite = _data._skillData.Value._icon;

        if (IsActiveSkill() == true && _skillLevel > 0)
        {
            // The skill bar slot is found by position: the skill's index in the active name array
            // plus one, so index 0 maps to the object named "SkillIcon_1".
            GameObject skillIcon = GameObject.Find("SkillIcon_" + (System.Array.IndexOf(Singleton<HeroManager>.Instance.GetSkill().GetActiveNameArray(), _name) + 1));
            skillIcon.GetComponent<SkillIconItemUI>().Initialize(_data._skillData);
        }

        BigInteger value = 0;
        BigInteger time = 0;

        _easyButton.gameObject.SetActive(false);
        // A skill not yet bought previews its level-1 value and time instead of level 0.
        if (_skillLevel == 0)
        {
            value = GetSkillValue(1);
            time = GetSkillTime(1);
        }
        else
        {
            value = GetSkillValue(_skillLevel);
            time = GetSkillTime(_skillLevel);
        }

        string info = GetInfoString(value.ToString(), time.ToString());
        // The level number is left blank for reborn skills and for skills still at level 0.
        if (_data._skillData.Value._type == GameData.Skill.Type.Reborn)
        {
            SetCurrentInfo(string.Empty, info);
        }
        else if (_skillLevel > 0)
        {
            SetCurrentInfo(_skillLevel.ToString(), info);
        }
        else
        {
            SetCurrentInfo(string.Empty, info);
        }

        // Cleared before the branch below, so the reborn and requirement views keep Null and the
        // polling coroutines do not touch their buttons.
        _state = State.Null;

        if (IsNextLevelUnlock() == true)
        {
            if (_skillLevel == 0)
            {
                if (_data._skillData.Value._type == GameData.Skill.Type.Reborn)
                {
                    SetReborn();
                }
                else
                {
                    SetUnlock(null, _cost.ToUnitString());
                }
            }
            else
            {
                SetUpgrade(null, _cost.ToUnitString());
            }
        }
        else
        {
            // Builds the requirement text from the localized "hero_level" label, a space and
            // _nextUnlockLevel, for example the label followed by "20".
            _stringBuilder.Remove(0, _stringBuilder.Length);
            string level = Singleton<StringManager>.Instance.GetString("hero_level");
            _stringBuilder.Append(level);
            _stringBuilder.Append(" ");
            _stringBuilder.Append(_nextUnlockLevel.ToString());
            SetNeed(IsUnlock(), _stringBuilder.ToString());
        }
    }

    private void OnDisable()
    {
        // Leaving the panel restarts the purchase count, so the easy button needs two fresh
        // level-ups after reopening.
        _count = 0;
        _easyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the hero level row. _state is set to UnLock here and again inside SetUpgrade.
    /// </summary>
    private void ResetLevel()
    {
        _nameText.text = Singleton<StringManager>.Instance.GetString("hero_level");
        BigInteger level = Singleton<HeroManager>.Instance.GetLevel();
        _cost = Singleton<HeroManager>.Instance.GetCost();
        _state = State.UnLock;

        Sprite icon = Resources.Load<Sprite>("Icon/skill/levelup");
        _iconImage.overrideSprite = icon;

        BigInteger power = Singleton<HeroManager>.Instance.GetPower();
        string info = GetInfoString(power.ToUnitString(), string.Empty);

        SetCurrentInfo(level.ToString(), info);
        SetUpgrade(null, _cost.ToUnitString());
        // The easy button is hidden on every refresh. It is shown again below only when at least
        // _easyCount level-ups have been bought and the bulk level is above 1. For example, after
        // two taps _count is 2; if GetEasyLevel returns 5, the button reads "+5".
        _easyButton.gameObject.SetActive(false);

        if (_count >= _easyCount)
        {
            // easy
            BigInteger easyLevel = Singleton<HeroManager>.Instance.GetEasyLevel();
            if (easyLevel > 1)
            {
                EasyOn(easyLevel);
            }
        }
    }

    /// <summary>
    /// Restarts the three-second window first, so a refresh extends the time even if the method
    /// returns early because the button is already visible.
    /// </summary>
    private void EasyOn(BigInteger easyLevel)
    {
        ResetEasyTime();

        if (_easyButton.gameObject.activeSelf == true)
        {
            return;
        }

        _easyButton.gameObject.SetActive(true);

        if (_easyLevelText != null)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append("+");
            _stringBuilder.Append(easyLevel.ToString());
            _easyLevelText.text = _stringBuilder.ToString();
        }
        else
        {
            Debug.LogError("null exception");
        } 

        _easyCost = Singleton<HeroManager>.Instance.GetEasyCost();
        if (_easyCostText != null)
        {
            _easyCostText.text = _easyCost.ToUnitString();
        }
        else
        {
            Debug.LogError("null exception");
        } 
        // Any UpdateEasy loops still running read the same _easyStartTime, so they all end
        // together when the window runs out.
        StartCoroutine(UpdateEasy());
    }
    
    private void EasyOff()
    {
        _easyStartTime = Time.realtimeSinceStartup;
        // Zeroing the count means two more level-ups are needed before the easy button can appear
        // again.
        _count = 0;
        _easyButton.gameObject.SetActive(false);
    }

    private void ResetEasyTime()
    {
        _easyStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the three-second window ignores Time.timeScale. The loop
    /// yields one frame at a time until the window has passed.
    /// </summary>
    private IEnumerator UpdateEasy()
    {
        while((Time.realtimeSinceStartup - _easyStartTime) < _easyTime)
        {
            yield return null;
        }

        // Easy TimeOut
        EasyOff();
    }

    /// <summary>
    /// Picks the polling coroutine from _data as it is at enable time: gold for active skills, the
    /// iap currency for passive skills, gold for the level row. Disabling the GameObject stops
    /// these coroutines, and OnEnable starts them again.
    /// </summary>
    private void OnEnable()
    {
        _count = 0;
        if (IsSkill() == true)
        {
            if (IsActiveSkill() == true)
            {
                StartCoroutine(UpdateActiveSkill());
            }
            else
            {
                StartCoroutine(UpdatePassiveSkill());
            }
        }
        else
        {
            StartCoroutine(UpdateLevel());
        }
    }

    /// <summary>
    /// Runs every frame while enabled. It enables the upgrade or unlock button, whichever _state
    /// points to, when the gold balance covers _cost.
    /// </summary>
    private IEnumerator UpdateActiveSkill()
    {
        while (true)
        {
            if (_cost > Singleton<AccountManager>.Instance.GetCurrentGold())
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(false);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(false);
                }
            }
            else
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(true);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(true);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Same as UpdateActiveSkill but compares _cost with the iap balance, which matches what
    /// SkillUpgrade charges for passive skills.
    /// </summary>
    private IEnumerator UpdatePassiveSkill()
    {
        while(true)
        {
            if (_cost > Singleton<AccountManager>.Instance.GetCurrentIap())
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(false);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(false);
                }
            }
            else
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(true);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(true);
                }
            }
            yield return null;
        }
    }

    private IEnumerator UpdateLevel()
    {
        while (true)
        {
            if (_cost > Singleton<AccountManager>.Instance.GetCurrentGold())
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(false);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(false);
                }
            }
            else
            {
                if (_state == State.UnLock)
                {
                    SetUpgradeStatus(true);
                }
                else if (_state == State.Lock)
                {
                    SetUnlockStatus(true);
                }
            }

            // Once the easy threshold is reached, the easy button's interactable flag also follows
            // the gold balance against _easyCost, whether or not the button is visible.
            if (_count >= _easyCount)
            {
                if (_easyCost > Singleton<AccountManager>.Instance.GetCurrentGold())
                {
                    SetEasyStatus(false);
                }
                else
                {
                    SetEasyStatus(true);
                }
            }

            yield return null;
        }
    }

    private void EasyLevelUpgrade()
    {
        // If UseGold returns false, the method stops here and nothing is bought.
        if (Singleton<AccountManager>.Instance.UseGold(_easyCost) == false)
        {
            if (GameManager.DEBUG)
            {
                Debug.LogError("Not enough gold");
            }
            return;
        }

        Singleton<HeroManager>.Instance.EasyLevelUp();

        // The refresh re-shows the easy button, because _count is still at the threshold, and
        // starts a new three-second window.
        ResetLevel();
    }

    private void SkillUpgrade()
    {
        // Active skills are paid in gold and passive skills in the iap currency. A failed charge
        // ends the method before any level change.
        if (_data._active == true)
        {
            if (Singleton<AccountManager>.Instance.UseGold(_cost) == false)
            {
                if (GameManager.DEBUG)
                {
                    Debug.LogError("Not enough gold");
                }
                return;
            }
        }
        else
        {
            if (Singleton<AccountManager>.Instance.UseIap(_cost) == false)
            {
                if (GameManager.DEBUG)
                {
                    Debug.LogError("Not enough iap");
                }
                return;
            }

            if (_name.Equals("spirit") == true)
            {
                // Reports an in-app activity event with the level about to be reached, which is
                // the current skill level plus one.
                Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroSkill1_TabDeal", (Singleton<HeroManager>.Instance.GetSkill().GetLevel(_name) + 1).ToString());
            }
            else if (_name.Equals("union") == true)
            {
                Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroSkill2_Union", (Singleton<HeroManager>.Instance.GetSkill().GetLevel(_name) + 1).ToString());
            }
            else if (_name.Equals("bounty_hunter") == true)
            {
                Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroSkill3_BountyHunter", (Singleton<HeroManager>.Instance.GetSkill().GetLevel(_name) + 1).ToString());
            }
            else if (_name.Equals("critical_value") == true)
            {
                Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroSkill1_Critical", (Singleton<HeroManager>.Instance.GetSkill().GetLevel(_name) + 1).ToString());
            }
        }
        

        // The skill level goes up, then ResetSkill reloads the level, cost, unlock level and
        // texts.
        Singleton<HeroManager>.Instance.GetSkill().LevelUp(_name);

        ResetSkill();
    }

    /// <summary>
    /// Charges _cost in gold, counts the tap toward the easy button, records achievement and
    /// afforest progress, then raises the hero level. This method does not refresh the row's texts.
    /// _count matters only the next time ResetLevel runs.
    /// </summary>
    private void LevelUp()
    {
        if (Singleton<AccountManager>.Instance.UseGold(_cost) == false)
        {
            return;
        }

        _count++;
        Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.HeroLevel, 1);
        Singleton<AfforestManager>.Instance.AddPoint(GameData.Afforest.Type.HeroLevelUp);

        Singleton<HeroManager>.Instance.LevelUp();

        // GetLevel is read after LevelUp, so each milestone event fires when the new level equals
        // 50, 100, 200, 300, 400 or 500.
        if (Singleton<HeroManager>.Instance.GetLevel() == 50)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("03_UserLevelup50");
        }
        else if (Singleton<HeroManager>.Instance.GetLevel() == 100)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("04_UserLevelup100");
        }
        else if (Singleton<HeroManager>.Instance.GetLevel() == 200)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("05_UserLevelup200");
        }
        else if (Singleton<HeroManager>.Instance.GetLevel() == 300)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("06_UserLevelup300");
        }
        else if (Singleton<HeroManager>.Instance.GetLevel() == 400)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("07_UserLevelup400");
        }
        else if (Singleton<HeroManager>.Instance.GetLevel() == 500)
        {
            Singleton<AdbrixManager>.Instance.SetNewUserSession("08_UserLevelup500");
        }
    }

    private void Reborn()
    {
        if (_rebornUI != null)
        {
            _rebornUI.gameObject.SetActive(true);
        }
    }

    private void SetCurrentInfo(string level, string info)
    {
        _levelText.text = level;
        _infoText.text = info;
    }

    /// <summary>
    /// Hides every action widget, so each Set* view starts from nothing and shows only its own
    /// parts.
    /// </summary>
    private void DisalbeAll()
    {
        _upgradeButton.gameObject.SetActive(false);
        _unlockButton.gameObject.SetActive(false);
        _rebornButton.gameObject.SetActive(false);
        _needImage.gameObject.SetActive(false);
        _unlockImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the preview shown on the upgrade button, using the shared _stringBuilder. For a skill
    /// it is "+", the attribute value at the next level in unit form, then "%". Skill types not
    /// listed add nothing between the two signs. For the level row it is the next power minus the
    /// current power put into the "levelup_next" template: power 100 and next power 120 gives 20
    /// for [v].
    /// </summary>
    private string GetNextValueString()
    {
        _stringBuilder.Remove(0, _stringBuilder.Length);

        if (IsSkill() == true)
        {
            // The level is looked up by the name in _skillData, not by _name.
            BigInteger level = Singleton<HeroManager>.Instance.GetSkill().GetLevel(_data._skillData.Value._name);
            BigInteger nextLevel = level + 1;

            _stringBuilder.Append("+");

            if (_data._skillData.Value._type == GameData.Skill.Type.Berserker)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.Meteor)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.ReinforceAura)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.Boost)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.GrandAuto)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.Spirite)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.Union)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.BountyHunter)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }
            else if (_data._skillData.Value._type == GameData.Skill.Type.CriticalValue)
            {
                _stringBuilder.Append(_data._attribute.Value.GetValue(nextLevel).ToUnitString());
            }

            _stringBuilder.Append("%");
        }
        else
        {
            BigInteger power = Singleton<HeroManager>.Instance.GetPower();
            BigInteger nextPower = Singleton<HeroManager>.Instance.GetNextPower();
            BigInteger value = nextPower - power;
            string result = Singleton<StringManager>.Instance.GetString("levelup_next");
            _stringBuilder.Append(result.Replace("[v]", value.ToUnitString()));
        }

        return _stringBuilder.ToString();
    }

    private void SetUpgrade(Sprite costIcon, string cost)
    {
        // Setting UnLock hands the upgrade button to the polling coroutine.
        _state = State.UnLock;
        DisalbeAll();

        // The gold icon shows for the level row and for active skills, and the leaf icon for
        // passive skills. This matches the currency each one charges.
        if (_data == null)
        {
            _upgradeGoldImage.gameObject.SetActive(true);
            _upgradeLeafImage.gameObject.SetActive(false);
        }
        else if (_data._active == true)
        {
            _upgradeGoldImage.gameObject.SetActive(true);
            _upgradeLeafImage.gameObject.SetActive(false);
        }
        else
        {
            _upgradeGoldImage.gameObject.SetActive(false);
            _upgradeLeafImage.gameObject.SetActive(true);
        }

        _upgradeButton.gameObject.SetActive(true);
        _upgradeValueText.text = GetNextValueString();
        _upgradeCostText.text = _cost.ToUnitString();
        SetRoundSprite(_upgradeSprite);
    }

    private void SetUnlock(Sprite costIcon, string cost)
    {
        // Setting Lock hands the unlock button to the polling coroutine. The icon choice below
        // follows the same currency rule as SetUpgrade.
        _state = State.Lock;
        DisalbeAll();

        if (_data == null)
        {
            _unlockGoldImage.gameObject.SetActive(true);
            _unlockLeafImage.gameObject.SetActive(false);
        }
        else if (_data._active == true)
        {
            _unlockGoldImage.gameObject.SetActive(true);
            _unlockLeafImage.gameObject.SetActive(false);
        }
        else
        {
            _unlockGoldImage.gameObject.SetActive(false);
            _unlockLeafImage.gameObject.SetActive(true);
        }

        _unlockImage.gameObject.SetActive(true);
        _unlockButton.gameObject.SetActive(true);
        _unlockCostText.text = cost;
        SetRoundSprite(_unlockSprite);
    }

    /// <summary>
    /// Leaves _state as it is (Null after ResetSkill), so the reborn button is never disabled by
    /// the cost checks.
    /// </summary>
    private void SetReborn()
    {
        DisalbeAll();
        _rebornButton.gameObject.SetActive(true);
        SetRoundSprite(_rebornSprite);
    }

    /// <summary>
    /// Also leaves _state alone, so no paid button is polled while a level requirement is shown.
    /// </summary>
    private void SetNeed(bool unlock, string need)
    {
        DisalbeAll();
        if (unlock == true)
        {
            _unlockImage.gameObject.SetActive(true);
        }

        _needImage.gameObject.SetActive(true);
        _needValueText.text = need;

        SetRoundSprite(_needSprite);
    }

    /// <summary>
    /// Writes only on a change, because the coroutine calls this every frame.
    /// </summary>
    private void SetEasyStatus(bool enable)
    {
        if (_easyButton != null)
        {
            if (_easyButton.interactable != enable)
            {
                _easyButton.interactable = enable;
            }
        }
    }

    /// <summary>
    /// Swaps the round sprite only when the interactable flag actually changes, so per-frame
    /// polling does not reassign it each frame.
    /// </summary>
    private void SetUpgradeStatus(bool enable)
    {
        if (_upgradeButton.interactable != enable)
        {
            _upgradeButton.interactable = enable;
            if (enable == true)
            {
                SetRoundSprite(_upgradeSprite);
            }
            else
            {
                SetRoundSprite(_disableSprite);
            }
        }
    }

    private void SetUnlockStatus(bool enable)
    {
        if (_unlockButton.interactable != enable)
        {
            _unlockButton.interactable = enable;
            if (enable == true)
            {
                SetRoundSprite(_unlockSprite);
            }
            else
            {
                SetRoundSprite(_disableSprite);
            }
        }
    }

    /// <summary>
    /// The comparison skips redundant sprite assignments from the per-frame status updates.
    /// </summary>
    private void SetRoundSprite(Sprite sprite)
    {
        if (_roundImage.overrideSprite != sprite)
        {
            _roundImage.overrideSprite = sprite;
        }

    }
}
