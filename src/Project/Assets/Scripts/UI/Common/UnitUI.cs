/*
 * Builds the minion list: one item for each slot from 1 to UNIT_SLOT_MAX that has slot data. Each
 * item is instantiated from _prefab under _content and given the shared info and rebirth popups.
 * The list is built the first time the object is enabled; calling Initialize again destroys the
 * old items and builds new ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitUI : MonoBehaviour
{
    #region Public variable
    public GameObject _prefab;
    public GameObject _content;

    public UnitInfoUI _infoUI;
    public UnitRebornUI _rebornUI;
    #endregion

    #region Private variable
    bool _initialize = false;

    List<UnitItemUI> _itemUIList = new List<UnitItemUI>();
    #endregion

    #region User function
    public void Initialize()
    {
        // Without a container nothing is built and _initialize stays false, so the next enable
        // tries again.
        if (_content == null)
            return;

        Destroy();

        for (int slot = 1; slot <= Define.UNIT_SLOT_MAX; ++slot)
        {
            GameData.UnitSlot.Data data = DataManager.Instance.GetUnitSlotData(slot);
            if (data != null)
            {
                GameObject go = Instantiate(_prefab);
                go.transform.SetParent(_content.transform);
                // The item copies the container's scale and layer, and the recursive call then
                // passes the layer down to every child.
                go.transform.localScale = _content.transform.localScale;
                go.layer = _content.layer;
                ChangeLayerRecursively(go.transform);

                var script = go.GetComponent<UnitItemUI>();
                script.Initialize(data, _infoUI, _rebornUI);
                // Slots without data are skipped, so list indexes do not always match slot
                // numbers.
                _itemUIList.Add(script);
            }
        }

        _initialize = true;
    }

    public void Destroy()
    {
        for (int j = 0; j < _itemUIList.Count; ++j)
        {
            if (_itemUIList[j] != null)
            {
                Destroy(_itemUIList[j].gameObject);
                _itemUIList[j] = null;
            }
        }
        _itemUIList.Clear();
    }

    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // Each child takes its parent's layer, which has just been set, so the container's
            // layer spreads through the whole tree.
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    void OnEnable()
    {
        if (_initialize == false)
        {
            Initialize();
        }
    }
    #endregion
}
