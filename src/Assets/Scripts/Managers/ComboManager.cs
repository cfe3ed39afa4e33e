/*
 * Counts player taps into a combo that lapses after five seconds without a tap, and turns a
 * 500th-multiple combo tap into a twenty-second fever. Initialize must run once the scene's combo
 * and fever UI objects exist, because it finds them and resets both states. TabEvent raises the
 * count, sets labels, starts fever and drops gold during fever. Update counts both timers down
 * each frame, drives the UI bars and, during fever, fires automatic player taps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

using GameData;

public class ComboManager : Singleton<ComboManager>
{
	/// <summary>
	/// Combo labels change every 100 taps; the same value also divides player power and the fever
	/// buff percentages.
	/// </summary>
	const int _labelComboCount = 100;
	/// <summary>
	/// A fever can start only on a tap whose count is a multiple of this, and only while no fever
	/// is running.
	/// </summary>
	const int _feverComboCount = 500;
	const float _maxComboTime = 5.0f;
	const float _maxFeverTime = 20.0f;
    /// <summary>
    /// During fever, one automatic tap fires for each 0.2 seconds of elapsed fever time.
    /// </summary>
    const float _maxFeverAttackTime = 0.2f;

	const int _increaseDPS = 20;
	const int _increaseGold = 1;

	IngameComboUI   _comboUI;
	IngameFeverUI   _feverUI;

	int             _currentComboCount = 0;
    float           _currentComboTime = 0.0f;
    float           _currentFeverTime = 0.0f;
    float			_currentFeverAttackTime = 0.0f;

	/// <summary>
	/// Lets Update push a new count to the UI once instead of every frame.
	/// </summary>
	bool            _changed = false;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Initialize()
	{
		LoadUI();

		InitFever();
        InitCombo();
	}

	void LoadUI()
	{
		_comboUI = FindObjectOfType<IngameComboUI>();
		_feverUI = FindObjectOfType<IngameFeverUI>();
	}

	void InitFever()
	{
		_currentFeverTime = 0.0f;
        _currentFeverAttackTime = 0.0f;
        _feverUI.gameObject.SetActive(false);
	}

	void InitCombo()
	{
		_currentComboCount = 0;
		_currentComboTime = 0.0f;

		_comboUI.Init();
        _comboUI.gameObject.SetActive(false);
	}

    void Attack()
    {
        Player player = ObjectManager.Instance.GetPlayerScript();
        player.Tab(false);
    }

    IEnumerator UpdateFever()
    {
        while (_currentFeverTime > 0.0f) {
            yield return null;
        }
    }

    void Update()
    {
        if (_currentFeverTime > 0.0f)
        {
            _currentFeverTime -= Time.deltaTime;
            _currentFeverAttackTime += Time.deltaTime;

            // On overshoot the negative remainder comes off the attack clock, so only time inside
            // the fever earns taps: with 0.05 s left, a 0.1 s frame adds a net 0.05 s.
            if (_currentFeverTime < 0.0f)
            {
                _currentFeverAttackTime += _currentFeverTime;
                _currentFeverTime = 0.0f;

                if (_feverUI != null)
                    _feverUI.gameObject.SetActive(false);
            }

            // Catches up on long frames: a 0.5 s frame fires two taps and keeps 0.1 s for the next
            // frame.
            while (_currentFeverAttackTime > _maxFeverAttackTime)
            {
                Attack();
                _currentFeverAttackTime -= _maxFeverAttackTime;
            }

            if (_feverUI != null)
            {
                float rate = _currentFeverTime / _maxFeverTime;
                _feverUI.SetFeverTimeRate(rate);
            }
        }
        else
        {
            if (_feverUI != null)
                _feverUI.gameObject.SetActive(false);
        }

        if (_currentComboCount > 0)
		{
            _currentComboTime += Time.deltaTime;

            // Five seconds without a tap resets the combo; otherwise the bar shows the time left,
            // e.g. 2 s elapsed gives 1 - 2/5 = 0.6.
            if (_currentComboTime >= _maxComboTime)
			{
                _currentComboTime = 0.0f;
                _currentComboCount = 0;

                _comboUI.SetComboTimeRate(0.0f);
                _comboUI.SetComboCount(0);
                _comboUI.gameObject.SetActive(false);
            }
			else
			{
				if (_comboUI != null)
				{
                    float rate = 1.0f - (_currentComboTime / _maxComboTime);
					_comboUI.SetComboTimeRate(rate);

					if (_changed) {
						_changed = false;
						_comboUI.SetComboCount(_currentComboCount);
					}
				}
			}
		}
        else
        {
            if (_comboUI != null)
                _comboUI.gameObject.SetActive(false);
        }
    }

	public void TabEvent()
	{
		if (GameManager.LEAK)
            return;

        if (_currentComboCount == 0 )
        {
            _comboUI.Init();
        }
            
        _comboUI.gameObject.SetActive(true);

		_changed = true;
		_currentComboCount += 1;
        _currentComboTime = 0.0f;
        Singleton<SystemManager>.Instance.BigCombo(_currentComboCount);

        if (_currentComboCount % _labelComboCount == 0)
        {
            // Count 300 gives index 2. Past the end of the name list the index wraps, so with ten
            // names count 1100 gives 10 % 10 = 0, and index 10 can only occur when there are more
            // than ten names.
            int index = (_currentComboCount / _labelComboCount) - 1; 

            if (index >= _comboUI.GetComboNameCount())
            {
                index %= _comboUI.GetComboNameCount();
            }

            if (index == 10)
            {
                AchievementManager.Instance.Add(Achievement.Type.TabGod, 1);
            }
            
            _comboUI.SetComboLabel(index);
        }

        // Reaching a multiple of 500 while a fever is still running starts nothing and does not
        // extend the fever.
        if (_currentComboCount % _feverComboCount == 0 && _currentFeverTime == 0.0f)
		{
			SetFeverEvent();

            _currentFeverTime = _maxFeverTime;
            _feverUI.gameObject.SetActive(true);
		}

        if (IsFever())
        {
            Player player = ObjectManager.Instance.GetPlayerScript();
            // Fever taps drop gold worth power/100, at least 1: power 250 gives 2, and power 50
            // gives 1.
            BigInteger dps = player._power / _labelComboCount;
            
            if (dps <= 0)
            {
                dps = 1;
            }
                        
            ObjectManager.Instance.CreateCoin(Money.Type.Gold, dps);
        }

        if (_currentComboCount != 0)
        {
            if (_currentComboCount % _feverComboCount == 0)
            {
                AchievementManager.Instance.Add(Achievement.Type.ComboEvent, 1);
            }
            else if (_currentComboCount % 1000 == 0)
            {
                AchievementManager.Instance.Add(Achievement.Type.TabGod, 1);
            }
        }
	}

	/// <summary>
	/// The drop bonus is 20 raised by feverDPS percent and the gold bonus is 1 raised by feverGold
	/// percent, both with integer division: feverDPS 50 gives 20 + 1000/100 = 30, and feverGold 50
	/// gives 1 + 0 = 1.
	/// </summary>
	void SetFeverEvent()
	{
        NoticeManager.Instance.AddNotice(StringManager.Instance.GetString("notice_fever"), StringManager.Instance.GetString("notice_fever_info"));
        
		var additionDamage = new BigInteger(_increaseDPS);
        var additionDrop = new BigInteger(_increaseDPS);
        var additionGold = new BigInteger(_increaseGold);
        
        BigInteger feverDPS = ObjectManager.Instance.GetBuffSum(Attribute.Type.FeverADUP);
        if (feverDPS > 0)
		{
            additionDrop = additionDrop + (additionDrop * feverDPS / _labelComboCount);
		}

        BigInteger feverGold = ObjectManager.Instance.GetBuffSum(Attribute.Type.FeverGold);
        if (feverGold > 0)
        {
            additionGold = additionGold + (additionGold * feverGold / _labelComboCount);
        }

        Player player = ObjectManager.Instance.GetPlayerScript();

        // All three buffs receive the fixed damage value of 20; only the drop and gold amounts
        // include the fever bonuses.
        player.AddBuff(name, name, null, Attribute.Type.ADUP, new BigInteger(), additionDrop, additionDamage, new BigInteger(0), true, false);
        player.AddBuff(name, name, null, Attribute.Type.TabThief, new BigInteger(), additionGold, additionDamage, new BigInteger(0), true, false);
        ObjectManager.Instance.AddSlotBuffs(name, name, null, Attribute.Type.ADUP, new BigInteger(), additionDrop, additionDamage);
	}

	public bool IsFever()
	{
		return _currentFeverTime > 0.0f;
	}
}
