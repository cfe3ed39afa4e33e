/*
 * Builds and keeps the hero list: one level-up item followed by an item for every hero skill that
 * has skill data, all instantiated from one prefab under _content. OnEnable builds the list on
 * first use, shows every item and starts a coroutine that polls the hero level each frame, telling
 * each item to Reset whenever the level changes. Destroy removes all items so that Initialize can
 * rebuild the list from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using System.Collections;
using System.Collections.Generic;
using GameData;

public class HeroUI : MonoBehaviour
{
    const string _levelUp = "level_up";

    #region Public variable
    public GameObject _prefab;
    public RebornUI _rebornUI;

    public GameObject _content;
    #endregion

    #region Private variable
    /// <summary>
    /// Set only after a full build. If _content is missing, Initialize returns early and OnEnable
    /// tries again on the next enable.
    /// </summary>
    bool _initialze = false;

    List<HeroItemUI> _itemUIList = new List<HeroItemUI>();
    #endregion

    #region Private variable
    BigInteger _level = 0;
    #endregion

    #region User function
    public void Initialize()
    {
        if (_content == null)
            return;

        Destroy();

        _level = HeroManager.Instance.GetLevel();

        GameObject go = CreateItemUI();
        var script = go.GetComponent<HeroItemUI>();
        // The first item is keyed by the level-up string rather than by a skill name.
        script.Initialize(_levelUp, _rebornUI);
        _itemUIList.Add(script);

        var list = DataManager.Instance.GetHeroSkillList();
        HeroSkill.Data data = null;
        for (int j=0; j< list.Count; ++j)
        {
            data = list[j];
            if (data != null)
            {
                if (data._skillData != null)
                {
                    go = CreateItemUI();
                    script = go.GetComponent<HeroItemUI>();
                    script.Initialize(data._skillData.Value._name, _rebornUI);
                    // Skill items start hidden; OnEnable shows them together with the level-up
                    // item.
                    script.gameObject.SetActive(false);
                    _itemUIList.Add(script);
                }
            }
        }

        _initialze = true;
    }

    public void Destroy()
    {
        for (int j=0; j<_itemUIList.Count; ++j)
        {
            if(_itemUIList[j] != null)
            {
                if(_itemUIList[j].gameObject != null)
                {
                    // This calls the UnityEngine.Object overload that takes a GameObject, not this
                    // parameterless Destroy, so there is no recursion.
                    Destroy(_itemUIList[j].gameObject);
                }
                _itemUIList[j] = null;
            }
        }
        _itemUIList.Clear();
    }

    GameObject CreateItemUI()
    {
        GameObject go = Instantiate(_prefab);
        go.transform.SetParent(_content.transform);
        // Copies the container's scale and layer so the item renders like its siblings, because
        // SetParent on its own keeps the item's world scale.
        go.transform.localScale = _content.transform.localScale;
        go.layer = _content.layer;
        ChangeLayerRecursively(go.transform);

        return go;
    }

    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // Working top-down, each child takes its parent's already-updated layer, so the whole
            // subtree ends up on _content's layer.
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    public void Release()
    {
        for (int j = 0; j < _itemUIList.Count; ++j)
        {
            _itemUIList[j].gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        if (_initialze == false)
        {
            Initialize();
        }

        for (int j=0; j<_itemUIList.Count; ++j)
        {
            if(_itemUIList[j] != null)
            {
                if(_itemUIList[j].gameObject != null)
                {
                    _itemUIList[j].gameObject.SetActive(true);
                }
            }
        }

        StartCoroutine(ResetItem());
    }

    IEnumerator ResetItem()
    {
        while(true)
        {
            // Comparing against the cached level resets the items once per level change rather
            // than every frame.
            if (_level != HeroManager.Instance.GetLevel())
            {
                _level = HeroManager.Instance.GetLevel();
                for (int j = 0; j < _itemUIList.Count; ++j)
                {
                    if (_itemUIList[j] != null)
                    {
                        _itemUIList[j].Reset();
                    }
                }
            }
            yield return null;
        }
    }
    #endregion
}
