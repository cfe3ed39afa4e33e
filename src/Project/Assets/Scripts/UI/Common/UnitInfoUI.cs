/*
 * Fills a popup with one minion slot's name, icon, level, DPS and skill lines. Before the slot is
 * summoned, at level 0, it shows the default DPS and the level-1 detail. Each active skill becomes
 * one line with its name, level and description, where [v] is replaced by the skill's value at
 * that level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using System.Text;

public class UnitInfoUI : MonoBehaviour
{
    #region Public variable
    public Text _nameText;
    public Text _levelText;
    public Text _dpsText;
    public Text _skillText;
    public Image _iconImage;
    public Button _closeButton;
    #endregion

    #region Private variable
    StringBuilder _stringBuilder = new StringBuilder();
    #endregion

    #region MonoBehaviour override function
    void Start()
    {
        _closeButton.onClick.AddListener(Close);
    }
    #endregion

    #region User function
    public void Initialize(GameData.UnitSlot.Data data)
    {
        int slot = data._id;
        BigInteger level = MinionManager.Instance.GetLevel(slot);
        // Level 0 means the slot is not summoned yet, so the default DPS is shown instead of the
        // slot's own.
        BigInteger dps = level > 0 ? MinionManager.Instance.GetDPS(slot) : MinionManager.Instance.GetDefaultDPS();

        _levelText.text = level.ToString();
        _dpsText.text = StringManager.Instance.GetString("unit_dps_info").Replace("[v]", dps.ToUnitString());

        // 소환 전에는 첫 유닛을 보여줌
        _stringBuilder.Remove(0, _stringBuilder.Length);
        // GetDetail takes the level, so the name, icon and skills shown follow the slot's current
        // level.
        GameData.UnitSlot.Data.Detail detail = data.GetDetail(level > 0 ? level : 1);
        // When no detail matches, the skill text ends up empty.
        if (detail != null)
        {
            GameData.Unit.Data unitData = DataManager.Instance.GetUnitData(detail._unitName);
            if (unitData != null)
            {
                _nameText.text = unitData._viewName;
                _iconImage.overrideSprite = unitData._icon;
            }

            // 스킬
            for (int i = 0; i < detail._skillList.Count; ++i)
            {
                var skill = detail._skillList[i];
                GameData.UnitSkill.Data record = DataManager.Instance.GetUnitSkillData(skill._name);
                // Skills at level 0, and skills without a record or skill data, are left out.
                if (skill._level > 0 && record != null && record._skillData != null)
                {
                    string info = StringManager.Instance.GetString(skill._name + "_info");
                    if (record._attribute != null)
                    {
                        // [v] is replaced only when the record has an attribute; otherwise the
                        // description is shown as written.
                        info = info.Replace("[v]", record._attribute.Value.GetValue(skill._level).ToUnitString());
                    }

                    // A line break goes only between entries, so the text has no trailing newline.
                    if (_stringBuilder.Length > 0)
                        _stringBuilder.AppendLine();
                    _stringBuilder.Append(record._skillData.Value._viewName);
                    _stringBuilder.Append(" Lv.");
                    _stringBuilder.Append(skill._level.ToString());
                    _stringBuilder.Append(" ");
                    _stringBuilder.Append(info);
                }
            }
        }
        _skillText.text = _stringBuilder.ToString();
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
