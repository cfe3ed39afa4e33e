/*
 * Plays one weapon attack against a boss. Initialize places the object at the attacker's attack
 * transform and clears earlier state. It then picks anchor points on the target and branches on
 * weapon type. A Body weapon spawns its damage effect and applies damage at once. A Bullet weapon
 * spawns a bullet effect that the UpdateBullet coroutine moves toward the target, and on arrival
 * it spawns an end effect, then a damage effect, then applies damage. UpdateWeapon then
 * deactivates the object, and OnDisable clears every reference so a later Initialize starts from
 * nothing.
 */
using GameData;
using System.Collections;
using UnityEngine;

public class Weapon : MonoBehaviour {
	/// <summary>
	/// Radius of the random jitter added to damage positions. It is applied once in Initialize and
	/// again in ResetTarget, so a hit can land up to 0.5 units from the target's damage anchor.
	/// </summary>
	private const float _targetPositionRange = 0.25f;
	private const string _damageTransformName = "dum_damage";
	private const string _infoTransformName = "dum_info";

    public static Transform _defaultTransform = null;

    private GameEffect _startEffect = null;
	private GameEffect _bulletEffect = null;
	private GameEffect _endEffect = null;
	private GameEffect _damageEffect = null;

	/// <summary>
	/// Makes ResetTarget pick the jittered damage point only once per Initialize, so later
	/// Damage-target effects reuse that point.
	/// </summary>
	private bool _initPosition = false;

	private GameData.Effect.Data? _currentEffect = null;
	private GameData.Weapon.Data? _weapon = null;


	private Vector3 _targetDamagePosition = Vector3.zero;
	private Quaternion _targetDamageRotation = Quaternion.identity;

	private Vector3 _targetGroundPosition = Vector3.zero;
	private Quaternion _targetGroundRotation = Quaternion.identity;

	private Vector3 _targetInfoPosition = Vector3.zero;
	private Quaternion _targetInfoRotation = Quaternion.identity;

	private Vector3 _targetDefaultPosition = Vector3.zero;
	private Quaternion _targetDefaultRotation = Quaternion.identity;

	private Vector3 _targetPosition = Vector3.zero;
	private Quaternion _targetRotation = Quaternion.identity;

	/// <summary>
	/// Landing point saved when the bullet starts, so the damage effect can return to it after the
	/// end effect moved _targetPosition.
	/// </summary>
	private Vector3 _bulletTargetPosition = Vector3.zero;
	private Quaternion _bulletTargetRoation = Quaternion.identity;

	private Vector3 _startPosition = Vector3.zero;
	private Quaternion _startRotation = Quaternion.identity;
	private Vector3 _movePosition = Vector3.zero;

	private AttackableObject _parent = null;
	private Boss _target = null;

	private System.Numerics.BigInteger _power = new System.Numerics.BigInteger(0);
    private bool _critical = false;
    private float _bulletTimer = 0.0f;

    /// <summary>
    /// Looks up the scene object once and caches it in the static field. If no object named
    /// "WeaponTransform" exists, Find returns null and the GetComponent call throws.
    /// </summary>
    public static Transform GetDefaultTransform() {
        if (null == _defaultTransform) {
            _defaultTransform = GameObject.Find("WeaponTransform").GetComponent<Transform>();
        }
        return _defaultTransform;
    }

    /// <summary>
    /// Context is stored before the private overload runs, because that overload reads _parent and
    /// _target to place the weapon and its target points.
    /// </summary>
    public void Initialize(GameData.Weapon.Data? weapon, AttackableObject parent, Boss target, System.Numerics.BigInteger power, bool critical) {
        _parent = parent;
        _target = target;
		_power = power;
        _critical = critical;

		Initialize(weapon);
    }

	/// <summary>
	/// weapon must have a value, since weapon.Value is read directly and a null nullable throws
	/// InvalidOperationException.
	/// </summary>
	private void Initialize(GameData.Weapon.Data? weapon) {
		if (true == GameManager.DEBUG) {
			Debug.Log("Create weapon " + weapon.Value._name);
		}

		// Zeroes the local pose first. A parent with no attack transform leaves the weapon at its
		// parent's origin.
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;

		if (null != _parent) {
            var attackTransform = _parent.GetAttackTransform();
            if (null != attackTransform) {
                gameObject.transform.position = attackTransform.position;
                gameObject.transform.rotation = attackTransform.rotation;
            }
		}
				
		// Every effect reference and target point is cleared so nothing from a previous attack
		// leaks into this one.
		_currentEffect = null;
		_startEffect = null;
		_bulletEffect = null;
		_endEffect = null;
		_damageEffect = null;
		_weapon = null;

		_startPosition = Vector3.zero;
		_startRotation = Quaternion.identity;
		_bulletTargetPosition = Vector3.zero;
		_bulletTargetRoation = Quaternion.identity;
		_targetDefaultPosition = Vector3.zero;
		_targetDefaultRotation = Quaternion.identity;
		_targetDamagePosition = Vector3.zero;
		_targetDamageRotation = Quaternion.identity;
		_targetGroundPosition = Vector3.zero;
		_targetGroundRotation = Quaternion.identity;
		_targetInfoPosition = Vector3.zero;
		_targetInfoRotation = Quaternion.identity;

		_initPosition = false;

		_bulletTimer = 0.0f;

		_weapon = weapon;
		// Each anchor (damage, info, ground) falls back to the target's root pose when the boss
		// returns no transform for it. With no target at all, every anchor stays at the zero
		// vector.
		if (null != _target) {
			_targetDefaultPosition = _target.transform.position;
			_targetDefaultRotation = _target.transform.rotation;

			Transform damageTransform = _target.GetDamageTransform();
			if (null != damageTransform) {
				_targetDamagePosition = Random.insideUnitSphere * _targetPositionRange + damageTransform.position;
				_targetDamageRotation = damageTransform.rotation;
			}
			else {
				_targetDamagePosition = Random.insideUnitSphere * _targetPositionRange + _targetDefaultPosition;
				_targetDamageRotation = _targetDefaultRotation;
			}

			Transform infoTransform = _target.GetInfoTransform();
			if (null != infoTransform) {
				_targetInfoPosition = infoTransform.position;
				_targetInfoRotation = infoTransform.rotation;
			}
			else {
				_targetInfoPosition = _targetDefaultPosition;
				_targetInfoRotation = _targetDefaultRotation;
			}

			Transform groundTransform = _target.GetGroundTransform();
			if (null != groundTransform) {
				_targetGroundPosition = groundTransform.position;
				_targetGroundRotation = groundTransform.rotation;
			}
			else {
				_targetGroundPosition = _targetDefaultPosition;
				_targetGroundRotation = _targetDefaultRotation;
			}
		}
		
		// A Body weapon hits immediately, and Damage runs only if a damage effect was found. The
		// else-if leaves other types with no effect and no damage.
		if(GameData.Weapon.Type.Body == _weapon.Value._type) {
			_currentEffect = GetDamageEffect();

			if (null != _currentEffect) {
				ResetTarget(_currentEffect);
				_damageEffect = Singleton<ObjectManager>.Instance.CreateGameEffect(_currentEffect, _targetPosition, _targetRotation);

				Damage();
			}
		}
		else if (GameData.Weapon.Type.Bullet == _weapon.Value._type) {
			_currentEffect = GetBulletEffect();
			if (null != _currentEffect) {
				ResetTarget(_currentEffect);

				_startPosition = transform.position;
				// Faces from the target back toward the start, the same convention UpdateBullet
				// uses when it turns the bullet each frame.
				_startRotation = Quaternion.LookRotation(_startPosition - _targetPosition);

				_bulletTargetPosition = _targetPosition;
				_bulletTargetRoation = _targetRotation;

				_bulletEffect = Singleton<ObjectManager>.Instance.CreateGameEffect(_currentEffect, _startPosition, _startRotation);
			}
		}

		// Only a non-empty sound name is played.
		if(0 < _weapon.Value._startSound.Length) {
			Singleton<SoundManager>.Instance.Play(_weapon.Value._startSound);
		}

		// Started by name. For Body weapons, UpdateWeapon reaches SetActive(false) within this
		// call, so the object is already inactive when Initialize returns.
		StartCoroutine("UpdateWeapon");
	}

	/// <summary>
	/// Each Get*Effect method picks one entry uniformly at random. Random.Range with integer bounds
	/// excludes the maximum, so a list of 3 yields index 0, 1 or 2. It returns null when there is
	/// no weapon data or the list is empty.
	/// </summary>
	private GameData.Effect.Data? GetStartEffect() {
		if (null != _weapon) {
			int count = _weapon.Value._startEffect.Count;
			if (0 < count) {
				int ran = Random.Range(0, count);
				if (true == GameManager.DEBUG) {
					Debug.Log("Create " + _weapon.Value._startEffect[ran] + " effect by " + _weapon.Value._name + " weapon");
				}
				return Singleton<DataManager>.Instance.GetEffectData(_weapon.Value._startEffect[ran]);
			}
		}
		return null;
	}

	private GameData.Effect.Data? GetBulletEffect() {
		if (null != _weapon) {
			int count = _weapon.Value._bulletEffect.Count;
			if (0 < count) {
				int ran = Random.Range(0, count);
				if (true == GameManager.DEBUG) {
					Debug.Log("Create " + _weapon.Value._bulletEffect[ran] + " effect by " + _weapon.Value._name + " weapon");
				}
				return Singleton<DataManager>.Instance.GetEffectData(_weapon.Value._bulletEffect[ran]);
			}
		}
		return null;
	}

	private GameData.Effect.Data? GetEndEffect() {
		if (null != _weapon) {
			int count = _weapon.Value._endEffect.Count;
			if (0 < count) {
				int ran = Random.Range(0, count);
				if (true == GameManager.DEBUG) {
					Debug.Log("Create " + _weapon.Value._endEffect[ran] + " effect by " + _weapon.Value._name + " weapon");
				}
				return Singleton<DataManager>.Instance.GetEffectData(_weapon.Value._endEffect[ran]);
			}
		}
		return null;
	}

	private GameData.Effect.Data? GetDamageEffect() {
		if (null != _weapon) {
			int count = _weapon.Value._damageEffect.Count;
			if (0 < count) {
				int ran = Random.Range(0, count);
				if (true == GameManager.DEBUG) {
					Debug.Log("Create " + _weapon.Value._damageEffect[ran] + " effect by " + _weapon.Value._name + " weapon");
				}
				return Singleton<DataManager>.Instance.GetEffectData(_weapon.Value._damageEffect[ran]);
			}
		}
		return null;
	}

	/// <summary>
	/// Runs when the bullet arrives. The end effect is optional, but CreateDamageEffect, and with
	/// it Damage, always follows.
	/// </summary>
	private void CreateEndEffect() {
		_currentEffect = GetEndEffect();
		if (null != _currentEffect) {
			ResetTarget(_currentEffect);
			_endEffect = Singleton<ObjectManager>.Instance.CreateGameEffect(_currentEffect, _targetPosition, _targetRotation);
		}

		CreateDamageEffect();
	}

	private void CreateDamageEffect() {
		_currentEffect = GetDamageEffect();
		if (null != _currentEffect) {
			if(null != _weapon) {
				// Restores the saved landing point, because ResetTarget for the end effect may
				// have moved _targetPosition to the ground or info anchor.
				if (GameData.Weapon.Type.Bullet == _weapon.Value._type) {
					_targetPosition = _bulletTargetPosition;
					_targetRotation = _bulletTargetRoation;
				}
			}
			_damageEffect = Singleton<ObjectManager>.Instance.CreateGameEffect(_currentEffect, _targetPosition, _targetRotation);
		}

		// Damage is applied even when no damage effect exists.
		Damage();
	}

	/// <summary>
	/// A null effect, or a target kind not listed, uses the target's root pose. Damage targets keep
	/// the first jittered point chosen after Initialize.
	/// </summary>
	private void ResetTarget(GameData.Effect.Data? data) {
		if (null == data) {
			_targetPosition = _targetDefaultPosition;
			_targetRotation = _targetDefaultRotation;

			return;
		}
		
		if (GameData.Effect.Target.Damage == data.Value._target) {
			if (false == _initPosition) {
				_initPosition = true;

				_targetPosition = Random.insideUnitSphere * _targetPositionRange + _targetDamagePosition;
				_targetRotation = _targetDamageRotation;
			}
		}
		else if (GameData.Effect.Target.Ground == data.Value._target) {
			_targetPosition = _targetGroundPosition;
			_targetRotation = _targetGroundRotation;
		}
		else if (GameData.Effect.Target.Info == data.Value._target) {
			_targetPosition = _targetInfoPosition;
			_targetRotation = _targetInfoRotation;
		}
		else {
			_targetPosition = _targetDefaultPosition;
			_targetRotation = _targetDefaultRotation;
		}
	}

	/// <summary>
	/// _bulletTimer runs from 0 to 1 at _speed per second, so a speed of 2 arrives in about 0.5
	/// seconds. The position is lerped from start to target, and the rotation faces back along the
	/// step just taken. The loop also ends early if _bulletEffect is cleared.
	/// </summary>
	private IEnumerator UpdateBullet() {
		while (null != _bulletEffect && _bulletTimer < 1.0f) {
            _movePosition = Vector3.Lerp(_startPosition, _targetPosition, _bulletTimer);
            if(_bulletEffect.transform.position != _movePosition) {
                _bulletEffect.transform.rotation = Quaternion.LookRotation(_bulletEffect.transform.position - _movePosition);
                _bulletEffect.transform.position = _movePosition;
            }
			_bulletTimer += _weapon.Value._speed * Time.deltaTime;
			yield return null;
		}

		if(null != _bulletEffect) {
			_bulletEffect.gameObject.SetActive(false);
		}
        // Cleared before CreateEndEffect, so Destroy will not deactivate the bullet again.
        _bulletEffect = null;

		CreateEndEffect();
	}
	
	private IEnumerator UpdateWeapon() {
		// The Bullet path waits for the flight, end effect and damage to finish before
		// deactivating. All other types deactivate at once.
		if(GameData.Weapon.Type.Bullet == _weapon.Value._type) {
			yield return StartCoroutine(UpdateBullet());
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Start and bullet effects are deactivated if still active. End and damage effects are only
	/// dereferenced and keep playing on their own.
	/// </summary>
	private void Destroy() {
		if(null != _startEffect) {
			if(true == _startEffect.gameObject.activeSelf) {
				_startEffect.gameObject.SetActive(false);
			}
			_startEffect = null;
		}

		if(null != _bulletEffect) {
			if (true == _bulletEffect.gameObject.activeSelf) {
				_bulletEffect.gameObject.SetActive(false);
			}
			_bulletEffect = null;
		}

		if(null != _endEffect) {
			_endEffect = null;
		}
		if(null != _damageEffect) {
			_damageEffect = null;
		}

		_currentEffect = null;
		_weapon = null;

		_parent = null;
		_target = null;
	}

	/// <summary>
	/// Deactivating the GameObject also stops its coroutines. A bullet disabled mid-flight is
	/// hidden here and never reaches CreateEndEffect or Damage.
	/// </summary>
	private void OnDisable() {
		Destroy();
	}
	
	/// <summary>
	/// Damage goes to the boss script held by ObjectManager, and only while that boss is active.
	/// The stored _target is not used for this.
	/// </summary>
	public void Damage() {
		if (0 < _weapon.Value._endSound.Length) {
			Singleton<SoundManager>.Instance.Play(_weapon.Value._endSound);
		}
		var boss = Singleton<ObjectManager>.Instance.GetBossScript();
		if (null != boss && true == boss.gameObject.activeSelf) {
			boss.Damage(_weapon.Value._name, _parent, _power, _critical);
		}
	}

	private void InitBezier(Vector3 start, Vector3 end) {
		var center = (start - end) * 0.5f;
		var p1 = Random.insideUnitSphere * 0.5f + center;
		var p2 = Random.insideUnitSphere * 0.5f + center;
	}
}
