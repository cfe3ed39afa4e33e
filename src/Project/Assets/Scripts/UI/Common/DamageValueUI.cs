/*
 * Keeps two fixed pools of damage-number objects, plain and critical, built once in Start from
 * their prefabs and parented under this object. AddDamage picks the pool by the critical flag,
 * activates the first entry whose GameObject is inactive, and hands it the text. Entries are never
 * created on demand, so when every entry in a pool is active the call shows nothing. An entry
 * becomes reusable only once its GameObject is inactive again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DamageValueUI : MonoBehaviour
{
    #region Public variable
    public GameObject _prefab;
    public GameObject _criticalPrefab;
    /// <summary>
    /// Number of instances per prefab; 100 allows up to 100 plain and 100 critical numbers on
    /// screen at once.
    /// </summary>
    public int _poolCount = 100;
    #endregion

    #region Private variable
    List<DamageUI> _instantList = new List<DamageUI>();
    List<DamageUI> _criticalInstantList = new List<DamageUI>();
    #endregion

    #region MonoBehaviour override function
    void Start()
    {
        // Empties both lists and destroys any earlier instances first; on a first run the lists
        // are empty and this does nothing.
        Destroy();
        GameObject go = null;
        DamageUI damageUI = null;
        for (int j=0; j< _poolCount; ++j)
        {
            if (_prefab != null)
            {
                go = Instantiate(_prefab);
                if (go != null)
                {
                    go.transform.SetParent(gameObject.transform);
                    // Pooled objects start hidden, and being inactive is what marks them as free
                    // for AddDamage.
                    go.gameObject.SetActive(false);
                    // An instance without a DamageUI component is still created and parented, but
                    // it never enters the pool.
                    damageUI = go.GetComponent<DamageUI>();
                    if(damageUI != null)
                    {
                        _instantList.Add(damageUI);
                    }
                }
            }
            if (_criticalPrefab != null)
            {
                go = Instantiate(_criticalPrefab);
                if (go != null)
                {
                    go.transform.SetParent(gameObject.transform);
                    go.gameObject.SetActive(false);
                    damageUI = go.GetComponent<DamageUI>();
                    if (damageUI != null)
                    {
                        _criticalInstantList.Add(damageUI);
                    }
                }
            }
        }
    }
    #endregion

    #region Private function
    void Destroy()
    {
        for (int j = 0; j < _instantList.Count; ++j)
        {
            if(_instantList[j] != null)
            {
                if(_instantList[j].gameObject != null)
                {
                    // Qualified as UnityEngine.Object.Destroy to call Unity's destroy rather than
                    // this parameterless method.
                    UnityEngine.Object.Destroy(_instantList[j].gameObject);
                }
                _instantList[j] = null;
            }
        }
        _instantList.Clear();

        for (int j = 0; j < _criticalInstantList.Count; ++j)
        {
            if (_criticalInstantList[j] != null)
            {
                if (_criticalInstantList[j].gameObject != null)
                {
                    UnityEngine.Object.Destroy(_criticalInstantList[j].gameObject);
                }
                _criticalInstantList[j] = null;
            }
        }
        _criticalInstantList.Clear();
    }
    #endregion

    #region User function
    public void AddDamage(string damage, bool critical)
    {
        // When GameManager.LEAK is true, no number is shown from either pool.
        if (GameManager.LEAK == true)
            return;

        if (critical == true)
        {
            for (int j = 0; j < _criticalInstantList.Count; ++j)
            {
                if (_criticalInstantList[j] != null)
                {
                    if (!_criticalInstantList[j].gameObject.activeSelf)
                    {
                        // The entry is activated before SetDamage, so it is already marked busy
                        // when it receives its text.
                        _criticalInstantList[j].gameObject.SetActive(true);
                        _criticalInstantList[j].SetDamage(damage);
                        break;
                    }
                }
            }
        }
        else
        {
            for (int j = 0; j < _instantList.Count; ++j)
            {
                if (_instantList[j] != null)
                {
                    if (!_instantList[j].gameObject.activeSelf)
                    {
                        _instantList[j].gameObject.SetActive(true);
                        _instantList[j].SetDamage(damage);
                        break;
                    }
                }
            }
        }
    }
    #endregion
}
