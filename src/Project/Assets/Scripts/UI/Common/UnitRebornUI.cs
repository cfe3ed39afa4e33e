/*
 * Confirmation popup for rebirthing one minion slot. It shows the unit name at the slot's top
 * upgrade and the DPS the slot would have after rebirth. Confirming adds forest points, rebirths
 * the slot, posts a notice and resets the list item that opened the popup. Initialize must run
 * before the button is pressed, because Reborn uses the slot data and item stored there.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitRebornUI : MonoBehaviour
{
    #region Public variable
    public Text _nameText;
    public Text _dpsText;
    public Button _rebornButton;
    public Button _closeButton;
    #endregion

    #region Private variable
    GameData.UnitSlot.Data _data;
    UnitItemUI _itemUI;
    #endregion

    #region MonoBehaviour override function
    void Start()
    {
        _rebornButton.onClick.AddListener(Reborn);
        _closeButton.onClick.AddListener(Close);
    }
    #endregion

    #region User function
    public void Initialize(GameData.UnitSlot.Data data, UnitItemUI itemUI)
    {
        _data = data;
        _itemUI = itemUI;

        int slot = _data._id;
        // The name comes from the detail at UNIT_UPGRADE_MAX, not from the slot's current level.
        GameData.UnitSlot.Data.Detail detail = _data.GetDetail(Define.UNIT_UPGRADE_MAX);
        if (detail != null)
        {
            GameData.Unit.Data unitData = DataManager.Instance.GetUnitData(detail._unitName);
            if (unitData != null)
            {
                _nameText.text = unitData._viewName;
            }
        }

        // 환생 후 DPS
        _dpsText.text = StringManager.Instance.GetString("unit_dps_info").Replace("[v]", MinionManager.Instance.GetRebornDPS(slot).ToUnitString());
    }

    void Reborn()
    {
        AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitReborn);
        MinionManager.Instance.Reborn(_data._id);
        NoticeManager.Instance.AddNotice(StringManager.Instance.GetString("notice_unit_reborn"), StringManager.Instance.GetString("notice_unit_reborn_info"));
        // The item is reset after MinionManager has rebirthed the slot.
        _itemUI.Reset();

        gameObject.SetActive(false);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
