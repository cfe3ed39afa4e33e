/*
 * Base MonoBehaviour that tracks a State value, drives a legacy Animation found among its
 * children, and can own a shadow object. ChangeState records the state and plays the clip that
 * matches it, while SetCurrentState only records it. Derived classes override ChangeState and poll
 * CheckAnimationPlaying to move on when a clip ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseObject : MonoBehaviour
{
	public enum State
	{
		Idle,
		Attack,
		AttackIdle,
		FeverIdle,
		AttackEnd,
		Skill,
		SkillEnd,
		Damage,
		Die,
	}
	private State _currentState;
	private Animation _animation;
	private GameObject _shadow;

	public virtual void Awake()
	{
		// Takes the first Animation on this object or its children. When there is none,
		// ChangeState only records the state and CheckAnimationPlaying reports false.
		_animation = gameObject.GetComponentInChildren<Animation>();
	}

	/// <summary>
	/// Replaces any existing shadow with an instance of the Resources prefab
	/// Objects/Prefabs/Shadow/shadow_&lt;name&gt;, placed under this object's parent as a sibling
	/// with local coordinates kept. If the prefab is missing, no shadow remains.
	/// </summary>
	public void CreateShadow(string name)
	{
		if (_shadow!=null)
		{
			Destroy(_shadow);
			_shadow = null;
		}
		var prefab = Resources.Load("Objects/Prefabs/Shadow/shadow_"+name ) as GameObject;
		if (prefab!=null)
		{
			_shadow = Instantiate(prefab);
			_shadow.name = "shadow";
			_shadow.transform.SetParent(transform.parent,false);
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("can not found prefab(Objects/Prefabs/Shadow/shadow_"+name+")");
		}
	}

	/// <summary>
	/// Only the shadow's world position is set here.
	/// </summary>
	public void SetShadowPosition(Vector3 pos,Quaternion rot)
	{
		if(_shadow!=null)
		{
			_shadow.transform.position = pos;
		}
	}

	/// <summary>
	/// The shadow sits outside this object's hierarchy, so its visibility is made to follow this
	/// object's enable state by hand.
	/// </summary>
	public virtual void OnEnable()
	{
		if (_shadow!=null)
		{
			_shadow.SetActive(true);
		}
	}

	public virtual void OnDisable()
	{
		if (_shadow != null)
		{
			_shadow.SetActive(false);
		}
	}

	public virtual void OnDestroy()
	{
	}

	public void SetCurrentState(State state)
	{
		_currentState = state;
	}

	public State GetCurrentState()
	{
		return _currentState;
	}

	public virtual void ChangeState(State state)
	{
		_currentState = state;
		if (_animation == null)
		{
			return;
		}
		// Stopping first means that a state with no matching branch or clip, such as FeverIdle,
		// leaves no clip playing.
		_animation.Stop();
		if (state == State.Idle)
		{
			// Range with int arguments excludes the upper bound, so this picks 1 or 2 (idle01 or
			// idle02), falling back to idle01 if the chosen clip is missing.
			var idleNumber = UnityEngine.Random.Range(1,3);
			if (_animation.GetClip("idle0"+Convert.ToString(idleNumber)) != null)
			{
				_animation.Play("idle0"+Convert.ToString(idleNumber));
			}
			else if (_animation.GetClip("idle01") != null)
			{
				_animation.Play("idle01");
			}
		}
		else if (state == State.Attack)
		{
			if (_animation.GetClip("attack_start") != null)
			{
				_animation.Play("attack_start");
			}
			else if (_animation.GetClip("attack") != null)
			{
				_animation.Play("attack");
			}
		}
		else if (state == State.AttackIdle)
		{
			if (_animation.GetClip("attack_idle") != null)
			{
				_animation.Play("attack_idle");
			}
		}
		else if (state == State.AttackEnd)
		{
			if (_animation.GetClip("attack_end") != null)
			{
				_animation.Play("attack_end");
			}
		}
		else if (state == State.Skill)
		{
			if (_animation.GetClip("skill") != null)
			{
				_animation.Play("skill");
			}
		}
		else if (state == State.SkillEnd)
		{
			if (_animation.GetClip("skill_end") != null)
			{
				_animation.Play("skill_end");
			}
		}
		else if (state == State.Damage)
		{
			if (_animation.GetClip("damage") != null)
			{
				_animation.Play("damage");
			}
		}
		else if (state == State.Die)
		{
			if (_animation.GetClip("die") != null)
			{
				_animation.Play("die");
			}
		}
	}

	public Animation GetAnimationComponent()
	{
		return _animation;
	}

	public bool CheckAnimationPlaying()
	{
		if (_animation!=null)
		{
			return _animation.isPlaying;
		}
		return false;
	}
}
