/*
 * Turns a reward into a burst of pooled gold or leaf effect objects, then credits the reward once
 * all of them have finished. Initialize supplies the two prefabs and must run before Create.
 * Create activates the coin, records the type and amount, and spawns the effects. Update polls the
 * effects every frame, and Finish plays a sound, adds the amount to the account and disables the
 * coin. The coin's OnDisable then hands the effects back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData;
using System.Numerics;

public class Coin : MonoBehaviour
{
    private Money.Type _crrentType;
    private GameObject _goldPrefab = null;
    private GameObject _leafPrefab = null;

    private int _minEffect = 1;
    private int _maxEffect = 10;
    /// <summary>
    /// The remaining value is divided by this after each spawned effect, so the effect count tracks
    /// how many groups of three digits the value has.
    /// </summary>
    private int _effectRate = 1000;
    private BigInteger _currentValue = 0;

    private List<GameObject> _instantList = new List<GameObject>();

    public void Initialize(GameObject goldPrefab, GameObject leafPrefab)
    {
        _goldPrefab = goldPrefab;
        _leafPrefab = leafPrefab;
    }

    public Money.Type GetCurrentType()
    {
        return _crrentType;
    }

    public void Create(Money.Type type, BigInteger value)
    {
        gameObject.SetActive(true);

        _crrentType = type;
        _currentValue = value;

		GameObject go = null;
        // Spawns one effect per pass, up to _maxEffect passes. value is a local copy, so
        // _currentValue keeps the full amount for crediting. For example, 2,500,000 spawns at
        // 2,500,000, 2,500 and 2, then reaches 0, giving 3 effects. A value of 0 spawns none.
        for (int i = 0; i < _maxEffect && 0 < value; ++i)
        {
            if (_crrentType == Money.Type.Gold)
            {
                go = PoolManager.SpawnObject(_goldPrefab);
            }
            else if (_crrentType == Money.Type.Iap)
            {
                go = PoolManager.SpawnObject(_leafPrefab);
            }

            if (go != null)
            {
                go.transform.position = transform.position;
				go.transform.rotation = transform.rotation;
				go.transform.localScale = transform.localScale;
                _instantList.Add(go);
            }

            value /= _effectRate;
        }
    }

    private void SoundPlay(Money.Type type)
    {
        if (type == Money.Type.Gold)
        {
            SoundManager.Instance.Play("reward_gold");
        }
        else if (type == Money.Type.Iap)
        {
            SoundManager.Instance.Play("reward_leaf");
        }
    }

    private void Finish(Money.Type type)
    {
        SoundPlay(type);

        if (type == Money.Type.Gold)
        {
            AccountManager.Instance.AddGold(_currentValue);
        }
        else if (type == Money.Type.Iap)
        {
            AccountManager.Instance.AddIap(_currentValue);
        }
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Any effect that is still active ends this frame's check. Null and inactive entries count
        // as done, so an empty list reaches Finish on the first frame.
        for (int i = 0; i < _instantList.Count; ++i)
        {
            if (_instantList[i] != null)
            {
                if (_instantList[i].activeSelf == true)
                {
                    return;
                }
            }
        }
        // Finish deactivates this object, which stops Update, so the reward is credited once per
        // Create.
        Finish(_crrentType);
    }

    private void OnDisable()
    {
        for (int i = 0; i < _instantList.Count; ++i)
        {
            if (_instantList[i] != null)
            {
                // Entries are nulled and the list is cleared so the next Create starts with no
                // stale effects.
                PoolManager.ReleaseObject(_instantList[i]);
            }
            _instantList[i] = null;
        }
        _instantList.Clear();
    }
}
