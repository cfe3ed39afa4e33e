/*
 * Builds one shop row per non-null entry from DataManager.GetShopArray under _content the first
 * time the component is enabled, and simply reactivates those rows on later enables. Release hides
 * rows without destroying them; Destroy removes them and empties the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopUI : MonoBehaviour
{
    public GameObject _prefab;
    public GameObject _content;
    
    bool _initialize;

    List<GameObject> _instantList = new List<GameObject>();

    public void Initialize()
    {
        // Returns before _initialize is set, so every enable retries while _content is missing.
        if(_content == null)
        {
            return;
        }

        // Removes previous rows so a repeated call does not duplicate them.
        Destroy();

        GameData.Shop.Data[] array = DataManager.Instance.GetShopArray();
        GameData.Shop.Data data = null;

        for ( int i = 0; i < array.Length; ++ i )
        {
            data = array[i];
            if ( data != null )
            {
                GameObject instObject = Instantiate(_prefab);            
                instObject.transform.SetParent(_content.transform);
                instObject.transform.localScale = _content.transform.localScale;
                instObject.layer = _content.layer;
                ChangeLayerRecursively(instObject.transform);
                ShopItemUI itemUI = instObject.GetComponent<ShopItemUI>();            
                itemUI.Initialize(data);       
                // Stores the GameObject rather than the component, because Release and OnEnable
                // toggle whole objects.
                _instantList.Add(instObject);
            }
        }
        
        _initialize = true;
    }

    public void Destroy()
    {
        for ( int i = 0; i < _instantList.Count; ++ i )
        {
            if(_instantList[i] != null)
            {
                Destroy(_instantList[i]);
                _instantList[i] = null;
            }
        }

        _instantList.Clear();
    }

    void ChangeLayerRecursively(Transform parent)  
    {
        foreach (Transform child in parent) 
        {
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    public void Release()
    {
        for ( int i = 0; i < _instantList.Count; ++ i )
        {
            if(_instantList[i] != null)
            {
                _instantList[i].SetActive(false);
            }
        }
    }

    void OnEnable()
    {
      // Rows are built once; later enables only reactivate rows that Release hid.
      if(!_initialize)
      {
          Initialize();
      }

      for ( int i = 0; i < _instantList.Count; ++ i )
      {
          if(_instantList[i] != null)
          {
              _instantList[i].SetActive(true);
          }
      }		  
    }
}
