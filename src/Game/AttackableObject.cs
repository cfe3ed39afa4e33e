/*
 * Gives a combat unit its anchor points, a power value and a list of timed buffs, and lets it fire
 * its default skill's weapon at the boss. Awake looks up the attack, damage and info anchors from
 * named children once. Update runs UpdateBuff every frame, which counts each timed buff up in
 * whole seconds and drops it when it reaches its limit. AddBuff creates or refreshes a buff keyed
 * by name, skill name and type, and many types chain a derived buff onto this unit, the player
 * script or the slot units through ObjectManager. Adding and removing buffs calls ResetUnitValue
 * so subclasses can recompute their values from the list.
 */
using System;
using System.Numerics;
using UnityEngine;
using System.Collections.Generic;

public class AttackableObject : BaseObject
{
	/// <summary>
	/// A buff whose max time is this value is never timed out by UpdateBuff, which only counts
	/// buffs with a positive max time.
	/// </summary>
	public const int _passiveTime = -1;
	/// <summary>
	/// Child object names that Awake searches for. A missing child leaves the matching getter
	/// returning null.
	/// </summary>
	private const string _damageTransformName = "dum_damage";
	private const string _infoTransformName = "dum_info";
	public enum ObjectType
	{
		Null,
		Hero,
		Minion,
		Enemy,
		EnemyBoss,
		Auto
	}
	public AttackableObject.ObjectType _objectType;
	public GameData.Unit.Data _unitData;
	public Transform _attackTransform;
	private Transform _damageTransform;
	private Transform _infoTransform;
	/// <summary>
	/// Name given to every derived buff that AddBuff chains from another buff. RemoveBuff(name)
	/// with this tag removes all of them at once, whatever their skill.
	/// </summary>
	public string _buffTag = string.Empty;
	public BigInteger _level = 0;
	public BigInteger _power = 0;
	/// <summary>
	/// Entries may be null. ReleaseAllBuff and UpdateBuff skip null entries, but the type scans in
	/// AddBuff and GetSumBuffValue read every entry.
	/// </summary>
	public List<ObjectManager.ObjectBuff> _buffList = new List<ObjectManager.ObjectBuff>();
	
	public BigInteger GetCurrentPower()
	{
		return _power;
	}
	
	public Transform GetDamageTransform()
	{
		return _damageTransform;
	}
	
	public Transform GetInfoTransform()
	{
		return _infoTransform;
	}
	
	/// <summary>
	/// The unit's own root transform, not a named child.
	/// </summary>
	public Transform GetGroundTransform()
	{
		return base.transform;
	}
	
	public virtual Transform GetAttackTransform()
	{
		return _attackTransform;
	}
	
	public void SetAttackTransform(Transform attackTransform)
	{
		_attackTransform = attackTransform;
	}
	
	public override void Awake()
	{
		base.Awake();

		// Defaults the attack anchor to the root so it is set even when no dum_attack child
		// exists. A found child then overrides it.
		SetAttackTransform(base.gameObject.transform);
		
		GameObject childObject = FindChildObject(base.gameObject, "dum_attack");
		if(childObject != null)
		{
			_attackTransform = childObject.transform;
		}

		childObject = FindChildObject(base.gameObject, _damageTransformName);
		if(childObject != null)
		{
			_damageTransform = childObject.transform;
		}
		
		childObject = FindChildObject(base.gameObject, _infoTransformName);
		if(childObject != null)
		{
			_infoTransform = childObject.transform;
		}
	}

	public void SetUnitData(GameData.Unit.Data data)
	{
		_unitData = data;
	}
	
	public BigInteger GetDPS()
	{
		return _power;
	}
	
	public virtual void Update()
	{
		UpdateBuff();
	}
	
	public virtual void SetLevel(BigInteger level)
	{
		this._level = level;
	}
	
	public virtual void ResetDefaultUnitValue()
	{
		_power = 0;
	}
	
	public virtual void ResetUnitValue()
	{
		ResetDefaultUnitValue();
	}
	
	public override void ChangeState(BaseObject.State state)
	{
		base.ChangeState(state);
	}
	
	public void ReleaseAllBuff()
	{
		ObjectManager.ObjectBuff objectBuff = null;
		// Walks backwards and releases each buff's effects before the list is cleared. No
		// ResetUnitValue follows, so the caller must recompute values if needed.
		for(int i = _buffList.Count - 1; 0 <= i; i--)
		{
			objectBuff = _buffList[i];
			if(objectBuff != null)
			{
				ReleaseBuffEffect(objectBuff);
			}
		}
		_buffList.Clear();
	}
	
	public virtual void UnitValueLog()
	{
		if(GameManager.DEBUG == true)
		{
			Debug.Log("Reset Value(" + _unitData._name + ") : " + _power.ToString());
		}
	}

	public void BuffLog(ObjectManager.ObjectBuff buff)
	{
		if(buff != null)
		{
			if(buff._parent != null && buff._parent._unitData != null)
			{
				if(GameManager.DEBUG == true)
				{
					Debug.Log("Add Buff(" + _unitData._name + ") : " + buff._parent._unitData._name + "(" + buff._name + ") / " + buff._skillName + "(" + buff._type.ToString() + "/" + buff._value + ")");
				}
			}
			else
			{
				if(GameManager.DEBUG == true)
				{
					Debug.Log("Add Buff(" + _unitData._name + ") : Null(" + buff._name + ") / " + buff._skillName + "(" + buff._type.ToString() + "/" + buff._value + ")");
				}
			}
		}
	}

	/// <summary>
	/// Refreshes a matching buff or adds a new one, then chains derived buffs for composite types.
	/// currentTime is the number of seconds already elapsed, so with maxTime 10 and currentTime 4
	/// the buff expires after about 6 more seconds.
	/// </summary>
	public void AddBuff(string name, string skillName, AttackableObject parent, GameData.Attribute.Type type, BigInteger power, BigInteger value, BigInteger maxTime, BigInteger currentTime = default, bool resetValue = true, bool sound = false)
	{
		// Dead units take no buffs, and that includes chained ones.
		if(GetCurrentState() == BaseObject.State.Die)
		{
			return;
		}
		
		bool bAura = false;
		ObjectManager.ObjectBuff objectBuff = null;
		for(int i = 0; i < _buffList.Count; i++)
		{
			// Set when any ReinforceAuraEffect is already on the unit, even one under another
			// name. This keeps a second aura from stacking another visual.
			if(type == GameData.Attribute.Type.ReinforceAuraEffect && _buffList[i]._type == GameData.Attribute.Type.ReinforceAuraEffect)
			{
				bAura = true;
			}

			// When several entries match, the last one in the list is the one that gets refreshed.
			if(_buffList[i].Equal(name, skillName, type) == true)
			{
				objectBuff = _buffList[i];
			}
		}

		if(objectBuff == null)
		{
			objectBuff = new ObjectManager.ObjectBuff();
			objectBuff._name = name;
			objectBuff._skillName = skillName;
			objectBuff._type = type;
			objectBuff._parent = parent;
			
			if(bAura == false)
			{
				if(objectBuff._type == GameData.Attribute.Type.Berserker)
				{
					GameEffect gameEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("berserker", this.transform.position, this.transform.rotation);
					if(gameEffect != null)
					{
						objectBuff._effect.Add(gameEffect);
					}
				}
				else if(objectBuff._type == GameData.Attribute.Type.Boost)
				{
					GameEffect gameEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("boost", this.transform.position, this.transform.rotation);
					if(gameEffect != null)
					{
						objectBuff._effect.Add(gameEffect);
					}
				}
				else if(objectBuff._type == GameData.Attribute.Type.ReinforceAuraEffect)
				{
					// Unlike the other two visuals, this one is created against the info anchor
					// rather than at the unit's position.
					GameEffect gameEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("reinforceaura", GetInfoTransform());
					if(gameEffect != null)
					{
						objectBuff._effect.Add(gameEffect);
					}
				}
			}
			
			_buffList.Add(objectBuff);
		}
		
		// Refreshing an existing buff overwrites its values and restarts its timers, so re-adding
		// extends the duration instead of stacking it.
		objectBuff._power = power;
		objectBuff._value = value;
		objectBuff._maxTime = maxTime;
		objectBuff._currentTimer = 0.0f;
		objectBuff._saveTimer = currentTime;
		objectBuff._effectTime = 0;
		
		// Composite types add a plain stat buff under _buffTag with the same skill name and
		// duration. For example, Berserker adds ADUP to this unit. The derived types have no
		// branch here, so the recursion stops after one level.
		if(objectBuff._type == GameData.Attribute.Type.Berserker)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, power, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.Boost)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.DOUBLE_RATE, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.ReinforceAura)
		{
			// ReinforceAura spreads ReinforceAuraEffect to the player and the slot units. On each
			// receiver that effect reaches the branch below and adds ADUP there.
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ReinforceAuraEffect, 0, value, maxTime, 0, true, false);
			Singleton<ObjectManager>.Instance.AddSlotBuffs(_buffTag, skillName, parent, GameData.Attribute.Type.ReinforceAuraEffect, 0, value, maxTime);
		}
		else if(objectBuff._type == GameData.Attribute.Type.ReinforceAuraEffect)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.Spirite)
		{
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.Union)
		{
			Singleton<ObjectManager>.Instance.AddSlotBuffs(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime);
		}
		else if(objectBuff._type == GameData.Attribute.Type.BountyHunter)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.BOSS_GOLD, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.CriticalValue)
		{
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.CRITICAL_VALUE, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.Collaboration)
		{
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime, 0, true, false);
			Singleton<ObjectManager>.Instance.AddSlotBuffs(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime);
		}
		else if(objectBuff._type == GameData.Attribute.Type.Strong)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.ADUP, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.CriticalRate)
		{
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.CRITICAL_RATE, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.DoubleRate)
		{
			Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.DOUBLE_RATE, 0, value, maxTime, 0, true, false);
		}
		else if(objectBuff._type == GameData.Attribute.Type.TreaureHunter)
		{
			AddBuff(_buffTag, skillName, parent, GameData.Attribute.Type.BOSS_LEAF, 0, value, maxTime, 0, true, false);
		}

		if(sound == true)
		{
		}
		// Nested calls also pass true, so one composite buff can trigger several ResetUnitValue
		// calls.
		if(resetValue == true)
		{
			ResetUnitValue();
		}
	}
	
	/// <summary>
	/// Removes every buff with this name whatever its skill or type, without recomputing unit
	/// values.
	/// </summary>
	public void RemoveBuff(string name)
	{
		ObjectManager.ObjectBuff objectBuff = null;
		for(int i = _buffList.Count - 1; 0 <= i; i--)
		{
			objectBuff = _buffList[i];
			if(objectBuff._name == name)
			{
				ReleaseBuffEffect(objectBuff);
				_buffList.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Removes only buffs that match both name and skill name. Recomputing values is optional, so a
	/// caller can batch several removals.
	/// </summary>
	public void RemoveBuff(string name, string skillName, bool resetValue)
	{
		ObjectManager.ObjectBuff objectBuff = null;
		for(int i = _buffList.Count - 1; 0 <= i; i--)
		{
			objectBuff = _buffList[i];
			if(objectBuff._name == name && objectBuff._skillName == skillName)
			{
				ReleaseBuffEffect(objectBuff);
				_buffList[i] = null;
				_buffList.RemoveAt(i);
			}
		}
		if(resetValue == true)
		{
			ResetUnitValue();
		}
	}
	
	/// <summary>
	/// Sums the values of live buffs of one type. For example, ADUP buffs of 20 and 30 give 50, and
	/// no match gives 0. Expired buffs are already gone because UpdateBuff removes them.
	/// </summary>
	public BigInteger GetSumBuffValue(GameData.Attribute.Type type)
	{
	    BigInteger sum = 0;
	    foreach(ObjectManager.ObjectBuff item in _buffList)
	    {
	        if(item._type == type) sum += item._value;
	    }
	    return sum;
	}
	
	/// <summary>
	/// Called every frame for each running timed buff, so Boost keeps every animation state at
	/// double speed while it lasts.
	/// </summary>
	public void SetBuffEffect(ObjectManager.ObjectBuff buff)
	{
		if(buff != null)
		{
			if(buff._type == GameData.Attribute.Type.Boost)
			{
				Animation animation = GetAnimationComponent();
				if(animation != null)
				{
					foreach(AnimationState state in animation)
					{
						state.speed = 2.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Restores normal animation speed for Boost and deactivates, rather than destroys, the buff's
	/// effect objects. The effect list is cleared, so a second release leaves no effects to touch.
	/// </summary>
	public void ReleaseBuffEffect(ObjectManager.ObjectBuff buff)
	{
		if(buff != null)
		{
			if(buff._type == GameData.Attribute.Type.Boost)
			{
				Animation animation = GetAnimationComponent();
				if(animation != null)
				{
					foreach(AnimationState state in animation)
					{
						state.speed = 1.0f;
					}
				}
			}

			for(int i = 0; i < buff._effect.Count; i++)
			{
				if(buff._effect[i] != null)
				{
					buff._effect[i].gameObject.SetActive(false);
				}
			}
			buff._effect.Clear();
		}
	}
	
	/// <summary>
	/// Iterates backwards because expired buffs are removed while looping.
	/// </summary>
	public void UpdateBuff()
	{
		bool bReset = false;
		ObjectManager.ObjectBuff objectBuff = null;
		for(int i = _buffList.Count - 1; 0 <= i; i--)
		{
			objectBuff = _buffList[i];
			if(objectBuff != null)
			{
				// Buffs with zero or negative max time never expire here and keep their effects
				// until they are removed explicitly.
				if(objectBuff._maxTime > 0)
				{
					if(objectBuff._saveTimer >= objectBuff._maxTime)
					{
						ReleaseBuffEffect(objectBuff);
						bReset = true;
						_buffList.Remove(objectBuff);
					}
					else
					{
						SetBuffEffect(objectBuff);
						// Accumulates frame time and moves at most one whole second into
						// _saveTimer per frame. For example, 0.95 + 0.1 = 1.05 leaves 0.05 and
						// adds 1 to _saveTimer.
						objectBuff._currentTimer += Time.deltaTime;
						if(objectBuff._currentTimer >= 1)
						{
							objectBuff._currentTimer -= 1;
							objectBuff._saveTimer += 1;
						}
					}
				}
			}
		}
		// Values are recomputed only once per frame, however many buffs expired.
		if(bReset)
		{
			ResetUnitValue();
		}
	}
	
	/// <summary>
	/// Fires the default skill's weapon at the current boss with _power as the damage. Nothing
	/// happens when no boss exists or the skill has no weapon.
	/// </summary>
	public virtual void Attack()
	{
		Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
		if(boss != null)
		{
			if(_unitData._defaultSkill.Value._weapon != null)
			{
				Singleton<ObjectManager>.Instance.CreateWeapon(_unitData._defaultSkill.Value._weapon, this, boss, _power, false);
			}
		}
	}

	/// <summary>
	/// Searches the parent itself and its active descendants and returns the first transform with
	/// this exact name.
	/// </summary>
	protected GameObject FindChildObject(GameObject parent, string name)
    {
        Transform[] trs = parent.GetComponentsInChildren<Transform>();
        foreach (Transform tr in trs)
        {
            if (tr.name == name)
            { 
                return tr.gameObject;
            }
        }
        return null;    // 발견하지 못했을 경우        
    }
}
