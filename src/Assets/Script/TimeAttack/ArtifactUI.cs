/*
 * Manages the list of mounted artifacts under _content. The first enable builds an optional buy
 * entry followed by one entry for each mounted artifact name that has game data, all created
 * hidden. Enabling the panel shows every stored entry, Release hides them without destroying them,
 * and Destroy removes them all. AddItem appends a single entry later. Artifact entries are handed
 * the sell popup object, and ViewBookUI forwards to the artifact book.
 */
using System.Numerics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactUI : MonoBehaviour
{
    public GameObject _sellPopupUI;
    public GameObject _buyPrefab;
    public GameObject _itemPrefab;
    public ArtifactBookUI _book;
    public GameObject _content;

    private bool _initialize = false;
    private List<GameObject> _instantList = new List<GameObject>();

    /// <summary>
    /// Returns without setting _initialize when _content is missing, so the next enable tries
    /// again. Destroy runs first so that a repeated call does not duplicate entries.
    /// </summary>
    public void Initialize()
    {
        if(_content == null)
        {
            return;
        }

        Destroy();

        GameObject itemInstant = null;

        if (_buyPrefab != null)
        {
            itemInstant = GameObject.Instantiate<GameObject>(_buyPrefab);
            itemInstant.transform.SetParent(_content.transform);
            itemInstant.transform.localScale = _content.transform.localScale;
            itemInstant.layer = _content.layer;

            ChangeLayerRecursively(itemInstant.transform);

            // Parented before the artifact entries, so the buy entry sits first in the container
            // and first in _instantList.
            AritifactBuyItemUI itemUI = itemInstant.GetComponent<AritifactBuyItemUI>();
            itemUI.Initialize(this);
            // Created hidden; OnEnable activates everything after Initialize returns.
            itemUI.gameObject.SetActive(false);
            _instantList.Add(itemInstant);
        }

        if (_itemPrefab != null)
        {
            string[] mountArray = Singleton<HeroManager>.Instance.GetArtifact().GetMountNameArray();

            GameData.Artifact.Data data = null;
            ArtifactItemUI itemUI = null;
            for (int i = 0; i < mountArray.Length; i++)
            {
                // Names without game data are skipped, so there can be fewer entries than mounted
                // names.
                data = Singleton<DataManager>.Instance.GetArtifactData(mountArray[i]);
                if (data != null)
                {
                    itemInstant = GameObject.Instantiate<GameObject>(_itemPrefab);
                    itemInstant.transform.SetParent(_content.transform);
                    itemInstant.transform.localScale = _content.transform.localScale;
                    itemInstant.layer = _content.layer;

                    ChangeLayerRecursively(itemInstant.transform);

                    itemUI = itemInstant.GetComponent<ArtifactItemUI>();
                    // Adds the component when the prefab lacks it, so Initialize always has a
                    // target.
                    if(itemUI == null)
                    {
                        itemUI = itemInstant.AddComponent<ArtifactItemUI>();
                    }
                    itemUI.Initialize(data, _sellPopupUI);
                    itemUI.gameObject.SetActive(false);
                    _instantList.Add(itemInstant);
                }
            }
        }

        _initialize = true;
    }

    public void Destroy()
    {
        for (int i = 0; i < _instantList.Count; i++)
        {
            // Entries already destroyed elsewhere compare equal to null under Unity's operator and
            // are skipped.
            if (_instantList[i] != null)
            {
                GameObject.Destroy(_instantList[i]);
                _instantList[i] = null;
            }
        }
        _instantList.Clear();
    }
    
    private GameObject CreateItemUI()
    {
        GameObject instant = GameObject.Instantiate<GameObject>(_itemPrefab);
        instant.transform.SetParent(_content.transform);
        instant.transform.localScale = _content.transform.localScale;
        instant.layer = _content.layer;

        ChangeLayerRecursively(instant.transform);

        return instant;
    }

    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    /// <summary>
    /// Uses the same parenting, scale and layer steps as Initialize, but does not hide the entry.
    /// Requires _itemPrefab and _content to be set.
    /// </summary>
    public void AddItem(GameData.Artifact.Data data)
    {
        GameObject itemInstant = GameObject.Instantiate<GameObject>(_itemPrefab);
        itemInstant.transform.SetParent(_content.transform);
        itemInstant.transform.localScale = _content.transform.localScale;
        itemInstant.layer = _content.layer;

        ChangeLayerRecursively(itemInstant.transform);

        ArtifactItemUI itemUI = itemInstant.GetComponent<ArtifactItemUI>();
        if(itemUI == null)
        {
            itemUI = itemInstant.AddComponent<ArtifactItemUI>();
        }
        itemUI.Initialize(data, _sellPopupUI);
        _instantList.Add(itemInstant);
    }

    /// <summary>
    /// Keeps the entries in _instantList, so the next OnEnable can show them again without
    /// rebuilding.
    /// </summary>
    public void Release()
    {
        for (int i = 0; i < _instantList.Count; i++)
        {
            if (_instantList[i] != null)
            {
                _instantList[i].SetActive(false);
            }
        }
    }

    private void OnEnable()
    {
        // The list is built only once; later enables just reactivate the stored entries, including
        // any added through AddItem.
        if (_initialize == false)
        {
            Initialize();
        }

        for (int i = 0; i < _instantList.Count; i++)
        {
            if (_instantList[i] != null)
            {
                _instantList[i].SetActive(true);
            }
        }
    }

    public void ViewBookUI()
    {
        // Does nothing when no book is assigned.
        if(_book != null)
        {
            _book.View();
        }
    }
}
