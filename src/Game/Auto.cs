/*
 * Drives a helper unit that, once armed with SetAuto, attacks the boss a set number of times.
 * Initialize must run first: it loads an effect prefab named after the unit and attaches it, and
 * SetAuto plays that effect. Update cycles Idle, Attack and AttackEnd, waits for each animation to
 * finish, and fires one weapon hit per finished attack animation.
 */
using System;
using System.Numerics;
using UnityEngine;

public class Auto : AttackableObject
{
	private string _elementString = string.Empty;
	private BigInteger _maxCount = 0;
	private BigInteger _currentCount;
	private GameObject _startEffect;
	
	public void Initialize(GameData.Unit.Data unitData)
	{
		_objectType = AttackableObject.ObjectType.Auto;
		_unitData = unitData;

		GameObject prefab = Resources.Load("Effect/Prefabs/" + _unitData._name + "_effect") as GameObject;
		_startEffect = UnityEngine.Object.Instantiate(prefab);

		_startEffect.transform.SetParent(base.gameObject.transform);
		_startEffect.transform.position = base.gameObject.transform.position;
		_startEffect.transform.rotation = base.gameObject.transform.rotation;
		_startEffect.transform.localScale = base.gameObject.transform.localScale;
	}
	
	/// <summary>
	/// For example, a count of 3 gives three Attack calls before the unit stops.
	/// </summary>
	public void SetAuto(BigInteger power, BigInteger count)
	{
		_power = power;
		_maxCount = count;
		_currentCount = 0;

		Animator anim = _startEffect.GetComponent<Animator>();
		anim.Play("lvup");

		ChangeState(BaseObject.State.Idle);
	}
	
	/// <summary>
	/// Replaces the base behaviour with no base call, and picks the animation clip for each state.
	/// </summary>
	public override void ChangeState(BaseObject.State state)
	{
		SetCurrentState(state);
		if(GetCurrentState() == BaseObject.State.Idle)
		{
			GetAnimationComponent().Play("idle01");
		}
		else if(GetCurrentState() == BaseObject.State.Attack)
		{
			// The integer overload excludes the upper bound, so the value is 1 to 3. It is kept so
			// the end clip matches the start clip.
			int rVal = UnityEngine.Random.Range(1, 4);
			_elementString = Convert.ToString(rVal);
			GetAnimationComponent().Play("attack_start_" + _elementString);
		}
		else if(GetCurrentState() == BaseObject.State.AttackEnd)
		{
			GetAnimationComponent().Play("attack_end_" + _elementString);
		}
	}
	
	public BigInteger GetCurrentCount()
	{
		return _currentCount;
	}
	
	public override void Update()
	{
		if(GetCurrentState() == BaseObject.State.Idle)
		{
			Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
			if(boss != null && boss.CheckAttackableState() == true)
			{
				ChangeState(BaseObject.State.Attack);
			}
		}
		else if(GetCurrentState() == BaseObject.State.Attack)
		{
			if(CheckAnimationPlaying() == false)
			{
				_currentCount++;
				Attack();
				ChangeState(BaseObject.State.AttackEnd);
			}
		}
		else if(GetCurrentState() == BaseObject.State.AttackEnd && CheckAnimationPlaying() == false)
		{
			// After the last hit the unit stays in AttackEnd until SetAuto is called again.
			if(_currentCount < _maxCount)
			{
				Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
				if(boss != null && boss.CheckAttackableState() == true)
				{
					ChangeState(BaseObject.State.Attack);
				}
				else
				{
					ChangeState(BaseObject.State.Idle);
				}
			}
		}
	}
	
	public override void Attack()
	{
		Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
		if(boss != null && _unitData != null && _unitData._defaultSkill != null)
		{
			if(_unitData._defaultSkill.Value._weapon != null)
			{
				Singleton<ObjectManager>.Instance.CreateWeapon(_unitData._defaultSkill.Value._weapon, this, boss, _power, false);
			}
		}
	}
}
