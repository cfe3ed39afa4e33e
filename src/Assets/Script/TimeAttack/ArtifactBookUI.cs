/*
 * Fills a content container with one entry for each non-null artifact definition, and on each view
 * reports how many of those entries are mounted. View calls Initialize lazily through the
 * _initialize flag, so the entries are built once and reused on later views. _instantList holds
 * them for the counting pass. Each view resets every entry, shows the result as mounted/total in
 * _totalText, then activates the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactBookUI : MonoBehaviour
{
    public Text _totalText;
    public GameObject _prefab;
    public GameObject _content;

    private bool _initialize = false;
    private List<GameObject> _instantList = new List<GameObject>();

    public void Initialize()
    {
        GameData.Artifact.Data[] dataArray = Singleton<DataManager>.Instance.GetArtifactArray();

        GameObject instant = null;
        ArtifactBookItemUI itemUI = null;
        for (int i = 0; i < dataArray.Length; i++)
        {
            if (dataArray[i] != null)
            {
                instant = GameObject.Instantiate<GameObject>(_prefab);
                instant.transform.SetParent(_content.transform);
                // Matching the container's scale and layer keeps the parented entry consistent
                // with the UI it joins. The recursive call then spreads that layer to the entry's
                // children.
                instant.transform.localScale = _content.transform.localScale;
                instant.layer = _content.layer;

                ChangeLayerRecursively(instant.transform);

                itemUI = instant.GetComponent<ArtifactBookItemUI>();
                itemUI.Initialize(dataArray[i]);
                _instantList.Add(instant);
            }
        }

        _initialize = true;
    }

    /// <summary>
    /// Depth-first: each child takes the layer its parent already has, so the whole subtree ends up
    /// on the root's layer.
    /// </summary>
    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    public void View()
    {
        if(_initialize == false)
        {
            Initialize();
        }

        int mount = 0;
        ArtifactBookItemUI itemUI = null;
        for (int i = 0; i < _instantList.Count; i++)
        {
            if (_instantList[i] != null)
            {
                itemUI = _instantList[i].GetComponent<ArtifactBookItemUI>();
                if(itemUI != null)
                {
                    // Reset runs before IsMounted, so the count reflects each entry's refreshed
                    // state.
                    itemUI.Reset();

                    if(itemUI.IsMounted())
                    {
                        mount++;
                    }
                }
            }
        }

        // For example, 3 mounted entries out of 12 gives "3/12". The total is the list size, not
        // the number of mounted entries.
        string totalMount = (System.Convert.ToString(mount) + "/" + System.Convert.ToString(_instantList.Count));
        _totalText.text = totalMount;

        this.gameObject.SetActive(true);
    }
}
