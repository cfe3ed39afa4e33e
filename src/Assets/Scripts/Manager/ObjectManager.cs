/*
 * Pools and owns the gameplay objects for a battle. These are the player, a grid of minion
 * variants per slot and level, one instance per enemy unit name, fixed arrays of effects, weapons
 * and coins, and the Auto unit. Initialize builds all of them once as inactive children of this
 * object. InitTransform then moves them to named scene anchors and finds the scene's Fairy and
 * DamageValueUI. Load and Reload activate the player and, for each slot, the minion variant that
 * matches that slot's current level. The Create methods hand out the first inactive pooled
 * instance; when a pool is full they apply the result directly or return null. Slot buffs are
 * stored here, pushed to every active minion, and aged once per second in Update.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

/// <summary>
/// Every pooled object is parented under this singleton's GameObject, so disabling or moving the
/// manager affects all of them.
/// </summary>
public class ObjectManager : Singleton<ObjectManager>
{
	/// <summary>
	/// A timed buff record. Its identity is the triple name, skill name and attribute type; the
	/// remaining fields hold amounts and timers that callers overwrite when the same buff is
	/// applied again.
	/// </summary>
	public class ObjectBuff
	{
		public string _name;

		public string _skillName;

		public AttackableObject _parent;

		/// <summary>
		/// Attribute the buff changes; GetBuffSum groups buff values by this type.
		/// </summary>
		public GameData.Attribute.Type _type;

		/// <summary>
		/// Fractional seconds gathered since the last whole second; Update moves each full second
		/// from here into _saveTimer.
		/// </summary>
		public float _currentTimer;

		public List<GameEffect> _effect = new List<GameEffect>();

		public BigInteger _value = new BigInteger(0L);

		public BigInteger _power = new BigInteger(0L);

		public BigInteger _effectTime = new BigInteger(0L);

		/// <summary>
		/// Whole seconds the buff has run. Update drops the buff once this reaches _maxTime.
		/// </summary>
		public BigInteger _saveTimer = new BigInteger(0L);

		/// <summary>
		/// Lifetime in whole seconds. Zero or less means Update never ages or removes the buff.
		/// </summary>
		public BigInteger _maxTime = new BigInteger(0L);

		/// <summary>
		/// Puts every field into a neutral state: empty names, Null type, zero amounts and an empty
		/// effect list, so a new buff matches nothing until AddSlotBuffs fills it in.
		/// </summary>
		public ObjectBuff()
		{
			_name = string.Empty;
			_skillName = string.Empty;
			_type = GameData.Attribute.Type.Null;
			_parent = null;
			_value = 0;
			_power = 0;
			_effectTime = 0;
			_currentTimer = 0f;
			_saveTimer = 0;
			_maxTime = 0;
			_effect.Clear();
		}

		~ObjectBuff()
		{
			_name = string.Empty;
			_skillName = string.Empty;
			_type = GameData.Attribute.Type.Null;
			_parent = null;
			_value = 0;
			_power = 0;
			_effectTime = 0;
			_currentTimer = 0f;
			_saveTimer = 0;
			_maxTime = 0;
			for (int i = 0; i < _effect.Count; i++)
			{
				if (_effect[i])
				{
					_effect[i] = null;
				}
			}
			_effect.Clear();
		}

		/// <summary>
		/// Compares only the identity triple of another buff; a null argument gives false instead
		/// of throwing.
		/// </summary>
		public bool Equal(ObjectBuff buff)
		{
			if (buff == null)
			{
				return false;
			}
			return Equal(buff._name, buff._skillName, buff._type);
		}

		/// <summary>
		/// Matches on name, then skill name, then type with ordinal string equality. Value, power
		/// and timers are ignored, so two buffs with different strengths still count as the same
		/// buff.
		/// </summary>
		public bool Equal(string name, string skillName, GameData.Attribute.Type type)
		{
			if (_name != name)
			{
				return false;
			}
			if (_skillName != skillName)
			{
				return false;
			}
			if (_type != type)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Pairs a pooled instance with its Player component so both can be destroyed or reached
	/// together.
	/// </summary>
	private class PlayerObject
	{
		public GameObject _instant;

		public Player _script;
	}

	private class BossObject
	{
		public GameObject _instant;

		public Boss _script;
	}

	private class MinionObject
	{
		public GameObject _instant;

		public Minion _script;
	}

	/// <summary>
	/// Component lists gathered once per pooled effect instance. The struct is copied on return,
	/// but the lists inside are shared references, so changing them changes the cached entry.
	/// </summary>
	public struct EffectInfo
	{
		public List<Animator> _animatorList;

		public List<Animation> _animationList;

		public List<ParticleSystem> _particleSystemList;
	}

	private Boss _bossScript;

	private Auto _autoScript;

	private Player _playerScript;

	private GameObject _player;

	private GameObject _boss;

	private GameObject _auto;

	private GameObject _goldPrefab;

	private GameObject _leafPrefab;

	private Fairy _fairyScript;

	private DamageValueUI _damageValueUI;

	/// <summary>
	/// Keyed by the pooled effect GameObject itself; filled in InitPool and read through
	/// GetEffectInfo.
	/// </summary>
	private Dictionary<GameObject, EffectInfo> _effectInfoDic = new Dictionary<GameObject, EffectInfo>();

	/// <summary>
	/// Holds at most one currently shown minion per slot index, or null. It is rebuilt by
	/// LoadMinion, Reload and CreateMinion, and its entries are summed by GetCurrentMinionDps.
	/// </summary>
	private Minion[] _activeMinionArray = new Minion[Define.UNIT_SLOT_MAX];

	/// <summary>
	/// One pooled enemy per unit name. Names already present are skipped, so the first unit data
	/// seen for a name wins.
	/// </summary>
	private Dictionary<string, BossObject> _bossDic = new Dictionary<string, BossObject>();

	/// <summary>
	/// Rows are slot indexes and columns are level variants. A column is chosen as detail._id - 1,
	/// so detail id 1 uses column 0 and detail id 3 uses column 2.
	/// </summary>
	private MinionObject[,] _minionArray = new MinionObject[Define.UNIT_SLOT_MAX, Define.UNIT_LEVEL_MAX];

	/// <summary>
	/// Spawn point for CreateCoin without a position. It is set only by InitTransform, so that
	/// overload needs InitTransform to have found CoinCreateTransform.
	/// </summary>
	private Transform _coinTransform;

	private Coin[] _coinArray = new Coin[Define.COIN_MAX];

	private Weapon[] _weaponArray = new Weapon[Define.WEAPON_MAX];

	/// <summary>
	/// Fixed pool. A slot counts as free when its GameObject is inactive, so handing one out means
	/// activating it and returning it means deactivating it.
	/// </summary>
	private GameEffect[] _effectArray = new GameEffect[Define.EFFECT_MAX];

	/// <summary>
	/// Buffs that apply to every minion slot, aged by Update and refreshed in place by
	/// AddSlotBuffs.
	/// </summary>
	private List<ObjectBuff> _slotBuffs = new List<ObjectBuff>();

	/// <summary>
	/// Reused by CreateDamageUI so each damage number does not allocate a new builder.
	/// </summary>
	private StringBuilder _stringBuilder = new StringBuilder();

	/// <summary>
	/// Keeps the manager, and so every pooled child under it, alive across scene loads.
	/// </summary>
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void Initialize()
	{
		InitPool();
	}

	/// <summary>
	/// Tears down and rebuilds each pool. It is safe to call again because every existing instance
	/// is destroyed before its replacement is made. Instances are created inactive, and the Load or
	/// Create methods turn them on later.
	/// </summary>
	private void InitPool()
	{
		// Component first, then GameObject; both are then nulled so later checks against null see
		// the fresh state.
		if (_playerScript != null)
		{
			UnityEngine.Object.DestroyImmediate(_playerScript);
			_playerScript = null;
		}
		if (_player != null)
		{
			UnityEngine.Object.DestroyImmediate(_player);
			_player = null;
		}
		// The player is built from the "mage" unit data. If that lookup fails, _player stays null
		// and later calls that touch _player directly, such as ReleasePlayer, need it to exist.
		if (Singleton<DataManager>.Instance.GetUnitData("mage") is GameData.Unit.Data data)
		{
			_player = UnityEngine.Object.Instantiate(data._gameObject);
			_player.name = "Player";
			_player.tag = "Player";
			_player.layer = LayerMask.NameToLayer("Player");
			_player.SetActive(false);
			_player.transform.SetParent(base.gameObject.transform);
			_playerScript = _player.GetComponent<Player>();
			if (_playerScript == null)
			{
				_playerScript = _player.AddComponent<Player>();
			}
			_playerScript.SetUnitData(data);
			_playerScript.CreateShadow(data._name);
		}
		// For each slot row, one instance is created per level column from the slot's detail list,
		// so the detail list must hold at least UNIT_LEVEL_MAX entries.
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			// Slot numbers here are the row index plus one: row 0 reads slot 1.
			GameData.UnitSlot.Data unitSlotData = Singleton<DataManager>.Instance.GetUnitSlotData(i + 1);
			if (unitSlotData == null)
			{
				continue;
			}
			// A missing unit or prefab leaves that cell as it was and only logs in debug builds,
			// so later code that indexes a cell directly expects it to be filled.
			for (int j = 0; j < _minionArray.GetLength(1); j++)
			{
				data = Singleton<DataManager>.Instance.GetUnitData(unitSlotData._detailList[j]._unitName);
				if (data != null && data._gameObject != null)
				{
					if (_minionArray[i, j] != null)
					{
						if (_minionArray[i, j]._script != null)
						{
							UnityEngine.Object.DestroyImmediate(_minionArray[i, j]._script);
						}
						if (_minionArray[i, j]._instant != null)
						{
							UnityEngine.Object.DestroyImmediate(_minionArray[i, j]._instant);
						}
						_minionArray[i, j]._instant = null;
						_minionArray[i, j]._script = null;
						_minionArray[i, j] = null;
					}
					_minionArray[i, j] = new MinionObject();
					_minionArray[i, j]._instant = UnityEngine.Object.Instantiate(data._gameObject);
					_minionArray[i, j]._instant.name = data._name;
					_minionArray[i, j]._instant.tag = "Minion";
					_minionArray[i, j]._instant.layer = LayerMask.NameToLayer("Minion");
					// With worldPositionStays false, the prefab's own local position is kept
					// relative to the manager instead of being changed to hold its world position.
					_minionArray[i, j]._instant.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
					_minionArray[i, j]._script = _minionArray[i, j]._instant.GetComponent<Minion>();
					if (_minionArray[i, j]._script == null)
					{
						_minionArray[i, j]._script = _minionArray[i, j]._instant.AddComponent<Minion>();
					}
					_minionArray[i, j]._script.SetSlot(unitSlotData._id);
					_minionArray[i, j]._script.CreateShadow(data._name);
					_minionArray[i, j]._script.SetUnitData(data);
					_minionArray[i, j]._script.SetDetail(unitSlotData._detailList[j]);
					// Deactivated last, after slot, shadow, unit data and detail are set on the
					// script.
					_minionArray[i, j]._instant.SetActive(false);
				}
				else if (data == null)
				{
					if (GameManager.DEBUG)
					{
						Debug.LogError("Can not found unit data : " + unitSlotData._detailList[j]._unitName);
					}
				}
				else if (data._gameObject == null && GameManager.DEBUG)
				{
					Debug.LogError("Can not found prefab : " + unitSlotData._detailList[j]._unitName);
				}
			}
		}
		// Enemy, EnemyBoss and Special units share one dictionary. They are added in that order,
		// so a name used in more than one list keeps the Enemy entry.
		GameData.Unit.Data[] enemyArray = Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.Enemy);
		GameData.Unit.Data[] enemyBossArray = Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.EnemyBoss);
		GameData.Unit.Data[] specialArray = Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.Special);
		GameObject gameObject = null;
		// Old enemy instances are destroyed before the dictionary is cleared; clearing alone would
		// leave them in the scene.
		foreach (KeyValuePair<string, BossObject> item in _bossDic)
		{
			if (item.Value != null)
			{
				if (item.Value._script != null)
				{
					UnityEngine.Object.DestroyImmediate(item.Value._script);
				}
				if (item.Value._instant != null)
				{
					UnityEngine.Object.DestroyImmediate(item.Value._instant);
				}
				item.Value._instant = null;
				item.Value._script = null;
			}
		}
		_bossDic.Clear();
		for (int k = 0; k < enemyArray.Length; k++)
		{
			data = enemyArray[k];
			// Skipping names already present keeps Add from throwing on duplicate keys.
			if (data != null && data._gameObject != null && !_bossDic.ContainsKey(data._name))
			{
				BossObject bossObject = new BossObject();
				bossObject._instant = UnityEngine.Object.Instantiate(data._gameObject);
				bossObject._instant.name = data._name;
				bossObject._instant.tag = "Enemy";
				bossObject._instant.layer = LayerMask.NameToLayer("GameObject");
				bossObject._instant.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
				bossObject._script = bossObject._instant.GetComponent<Boss>();
				if (bossObject._script == null)
				{
					bossObject._script = bossObject._instant.AddComponent<Boss>();
				}
				bossObject._script.CreateShadow(data._name);
				_bossDic.Add(data._name, bossObject);
			}
		}
		for (int l = 0; l < enemyBossArray.Length; l++)
		{
			data = enemyBossArray[l];
			if (data != null && data._gameObject != null && !_bossDic.ContainsKey(data._name))
			{
				BossObject bossObject = new BossObject();
				bossObject._instant = UnityEngine.Object.Instantiate(data._gameObject);
				bossObject._instant.name = data._name;
				bossObject._instant.tag = "Enemy";
				bossObject._instant.layer = LayerMask.NameToLayer("GameObject");
				bossObject._instant.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
				bossObject._script = bossObject._instant.GetComponent<Boss>();
				if (bossObject._script == null)
				{
					bossObject._script = bossObject._instant.AddComponent<Boss>();
				}
				bossObject._script.CreateShadow(data._name);
				_bossDic.Add(data._name, bossObject);
			}
		}
		for (int m = 0; m < specialArray.Length; m++)
		{
			data = specialArray[m];
			if (data != null && data._gameObject != null && !_bossDic.ContainsKey(data._name))
			{
				BossObject bossObject = new BossObject();
				bossObject._instant = UnityEngine.Object.Instantiate(data._gameObject);
				bossObject._instant.name = data._name;
				bossObject._instant.tag = "Enemy";
				bossObject._instant.layer = LayerMask.NameToLayer("GameObject");
				bossObject._instant.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
				bossObject._script = bossObject._instant.GetComponent<Boss>();
				if (bossObject._script == null)
				{
					bossObject._script = bossObject._instant.AddComponent<Boss>();
				}
				bossObject._script.CreateShadow(data._name);
				_bossDic.Add(data._name, bossObject);
			}
		}
		// Effect prefabs live in PoolManager. Here each pooled instance is spawned once so its
		// animators, animations and particle systems can be cached by instance. The instances are
		// then released back to the pool.
		_effectInfoDic.Clear();
		GameData.Effect.Data[] effectArry = Singleton<DataManager>.Instance.GetEffectArry();
		List<GameObject> list = new List<GameObject>();
		int pooledCount = 0;
		for (int n = 0; n < effectArry.Length; n++)
		{
			// Tops the pool up to the configured count. For example, 2 pooled with _count 5 warms
			// 3 more.
			pooledCount = PoolManager.CountObject(effectArry[n]._prefab);
			if (pooledCount != effectArry[n]._count)
			{
				PoolManager.WarmPool(effectArry[n]._prefab, effectArry[n]._count - pooledCount);
				list.Clear();
			}
			// Spawns _count instances so that each pooled copy of this prefab gets its own
			// EffectInfo entry before any are released.
			for (int j = 0; j < effectArry[n]._count; j++)
			{
				gameObject = PoolManager.SpawnObject(effectArry[n]._prefab);
				list.Add(gameObject);
				if (gameObject == null)
				{
					continue;
				}
				// An instance seen before has its old entry replaced, so the dictionary holds
				// exactly one EffectInfo per instance.
				if (_effectInfoDic.ContainsKey(gameObject))
				{
					_effectInfoDic.Remove(gameObject);
				}
				EffectInfo effectInfo = default(EffectInfo);
				effectInfo._animatorList = new List<Animator>();
				effectInfo._animationList = new List<Animation>();
				effectInfo._particleSystemList = new List<ParticleSystem>();
				// Both billboard types go on the BillboardEffect layer; every other effect type
				// uses GameEffect.
				if (effectArry[n]._type == GameData.Effect.Type.Billboard)
				{
					gameObject.layer = LayerMask.NameToLayer("BillboardEffect");
				}
				else if (effectArry[n]._type == GameData.Effect.Type.Billbaord_2D)
				{
					gameObject.layer = LayerMask.NameToLayer("BillboardEffect");
				}
				else
				{
					gameObject.layer = LayerMask.NameToLayer("GameEffect");
				}
				Animator animator = gameObject.GetComponent<Animator>();
				if (animator != null)
				{
					effectInfo._animatorList.Add(animator);
				}
				Animator[] childAnimators = gameObject.GetComponentsInChildren<Animator>();
				for (int k = 0; k < childAnimators.Length; k++)
				{
					if (childAnimators[k] != null)
					{
						effectInfo._animatorList.Add(childAnimators[k]);
					}
				}
				Animation animation = gameObject.GetComponent<Animation>();
				if (animation != null)
				{
					effectInfo._animationList.Add(animation);
				}
				Animation[] childAnimations = gameObject.GetComponentsInChildren<Animation>();
				for (int k = 0; k < childAnimations.Length; k++)
				{
					if (childAnimations[k] != null)
					{
						effectInfo._animationList.Add(childAnimations[k]);
					}
				}
				ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					effectInfo._particleSystemList.Add(particleSystem);
				}
				ParticleSystem[] childParticleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
				for (int k = 0; k < childParticleSystems.Length; k++)
				{
					if (childParticleSystems[k] != null)
					{
						effectInfo._particleSystemList.Add(childParticleSystems[k]);
					}
				}
				_effectInfoDic.Add(gameObject, effectInfo);
			}
			// All spawned instances go back to PoolManager, so the effects are idle again after
			// setup.
			for (int j = 0; j < list.Count; j++)
			{
				if (list[j] != null)
				{
					PoolManager.ReleaseObject(list[j]);
				}
			}
		}
		// Makes EFFECT_MAX empty GameEffect hosts at the manager's origin. The effect data is
		// applied later by Initialize in CreateGameEffect.
		for (int i = 0; i < _effectArray.Length; i++)
		{
			if (_effectArray[i] != null)
			{
				if (_effectArray[i].gameObject != null)
				{
					UnityEngine.Object.DestroyImmediate(_effectArray[i].gameObject);
				}
				_effectArray[i] = null;
			}
			gameObject = new GameObject();
			gameObject.name = "GameEffect";
			gameObject.tag = "GameEffect";
			gameObject.layer = LayerMask.NameToLayer("GameEffect");
			gameObject.transform.SetParent(base.gameObject.transform);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			_effectArray[i] = gameObject.AddComponent<GameEffect>();
			_effectArray[i].gameObject.SetActive(value: false);
		}
		// Same layout as the effect hosts, for weapon projectiles handed out by CreateWeapon.
		for (int i = 0; i < _weaponArray.Length; i++)
		{
			if (_weaponArray[i] != null)
			{
				if (_weaponArray[i].gameObject != null)
				{
					// Destroy is deferred to the end of the frame, so the old weapon object still
					// exists while its replacement is being created.
					UnityEngine.Object.Destroy(_weaponArray[i].gameObject);
				}
				_weaponArray[i] = null;
			}
			gameObject = new GameObject();
			gameObject.name = "Weapon";
			gameObject.tag = "Weapon";
			gameObject.layer = LayerMask.NameToLayer("GameEffect");
			gameObject.transform.SetParent(base.gameObject.transform);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			_weaponArray[i] = gameObject.AddComponent<Weapon>();
			_weaponArray[i].gameObject.SetActive(value: false);
		}
		// The Auto unit comes from the "gar" unit data. If that lookup fails, _auto keeps its
		// previous value, which may be null.
		if (Singleton<DataManager>.Instance.GetUnitData("gar") is GameData.Unit.Data autoData)
		{
			if (_auto != null)
			{
				UnityEngine.Object.Destroy(_auto);
				_auto = null;
			}
			_auto = UnityEngine.Object.Instantiate(autoData._gameObject);
			_auto.name = "Auto";
			_auto.tag = "Auto";
			_auto.layer = LayerMask.NameToLayer("Auto");
			_auto.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
			_autoScript = _auto.GetComponent<Auto>();
			if (_autoScript == null)
			{
				_autoScript = _auto.AddComponent<Auto>();
			}
			_autoScript.Initialize(autoData);
			_auto.SetActive(value: false);
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("Can not found prefab : gar");
		}
		// Gold and leaf prefabs are loaded from Resources. Each is warmed with COIN_MAX copies
		// only if the pool is empty, so repeated InitPool calls do not grow it.
		_goldPrefab = Resources.Load("Etc/Prefabs/gold") as GameObject;
		if (_goldPrefab != null && PoolManager.CountObject(_goldPrefab) == 0)
		{
			PoolManager.WarmPool(_goldPrefab, Define.COIN_MAX);
		}
		_leafPrefab = Resources.Load("Etc/Prefabs/leaf") as GameObject;
		if (_leafPrefab != null && PoolManager.CountObject(_leafPrefab) == 0)
		{
			PoolManager.WarmPool(_leafPrefab, Define.COIN_MAX);
		}
		// Every Coin host gets both prefabs, so one coin can show either currency.
		Coin coin = null;
		for (int i = 0; i < _coinArray.Length; i++)
		{
			if (_coinArray[i] != null)
			{
				if (_coinArray[i].gameObject != null)
				{
					UnityEngine.Object.DestroyImmediate(_coinArray[i].gameObject);
				}
				_coinArray[i] = null;
			}
			gameObject = new GameObject();
			gameObject.name = "Coin";
			gameObject.layer = LayerMask.NameToLayer("GameObject");
			gameObject.transform.SetParent(base.gameObject.transform);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			coin = gameObject.AddComponent<Coin>();
			coin.Initialize(_goldPrefab, _leafPrefab);
			_coinArray[i] = coin;
		}
	}

	/// <summary>
	/// Only deactivates enemies and leaves them pooled; _bossScript is not cleared here.
	/// </summary>
	private void ReleaseAllEnemy()
	{
		foreach (KeyValuePair<string, BossObject> item in _bossDic)
		{
			if (item.Value != null && item.Value._instant != null)
			{
				item.Value._instant.SetActive(value: false);
			}
		}
	}

	private void ReleaseAllBuff()
	{
		for (int i = 0; i < _slotBuffs.Count; i++)
		{
			if (_slotBuffs[i] != null)
			{
				_slotBuffs[i] = null;
			}
		}
		_slotBuffs.Clear();
	}

	private void ReleaseAllEffect()
	{
		for (int i = 0; i < _effectArray.Length; i++)
		{
			if (_effectArray[i] != null && _effectArray[i].gameObject.activeSelf)
			{
				_effectArray[i].gameObject.SetActive(value: false);
			}
		}
	}

	private void ReleaseAllWeapon()
	{
		for (int i = 0; i < _weaponArray.Length; i++)
		{
			if (_weaponArray[i] != null && _weaponArray[i].gameObject.activeSelf)
			{
				_weaponArray[i].gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Only Gold coins are recalled; active coins of other money types keep playing.
	/// </summary>
	private void ReleaseAllCoin()
	{
		for (int i = 0; i < _coinArray.Length; i++)
		{
			if (_coinArray[i] != null && _coinArray[i].gameObject.activeSelf && _coinArray[i].GetCurrentType() == GameData.Money.Type.Gold)
			{
				_coinArray[i].gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Needs InitPool to have created _auto.
	/// </summary>
	private void ReleaseAuto()
	{
		_auto.SetActive(value: false);
	}

	private void ReleaseFairy()
	{
		if (_fairyScript != null)
		{
			_fairyScript.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Drops the active-slot references and hides every variant, without calling Release on the
	/// minion scripts.
	/// </summary>
	private void ReleaseAllMinion()
	{
		for (int i = 0; i < _activeMinionArray.Length; i++)
		{
			if (_activeMinionArray[i] != null)
			{
				_activeMinionArray[i] = null;
			}
		}
		for (int j = 0; j < _minionArray.GetLength(0); j++)
		{
			for (int k = 0; k < _minionArray.GetLength(1); k++)
			{
				if (_minionArray[j, k] != null)
				{
					_minionArray[j, k]._instant.SetActive(value: false);
				}
			}
		}
	}

	private void ReleasePlayer()
	{
		_player.SetActive(value: false);
	}

	/// <summary>
	/// Deactivates everything the manager hands out except slot buffs, which Reload clears
	/// separately.
	/// </summary>
	private void ReleaseAll()
	{
		ReleaseAllWeapon();
		ReleaseAllEffect();
		ReleasePlayer();
		ReleaseAllMinion();
		ReleaseAllEnemy();
		ReleaseAllCoin();
		ReleaseAuto();
		ReleaseFairy();
	}

	/// <summary>
	/// Finds scene anchors by object name and moves the pooled objects onto them, so InitPool must
	/// run first. A missing anchor leaves that group where it was and only logs in debug builds.
	/// </summary>
	public void InitTransform()
	{
		Transform transform = null;
		// The player's shadow is moved along with the body, since the shadow is positioned
		// separately from the body.
		transform = GameObject.Find("PlayerHeroTransform")?.GetComponent<Transform>();
		if (transform != null)
		{
			if (_player != null)
			{
				_player.transform.position = transform.position;
				_player.transform.rotation = transform.rotation;
			}
			if (_playerScript != null)
			{
				_playerScript.SetShadowPosition(transform.position, transform.rotation);
			}
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("can not found target transform");
		}
		if (_playerScript != null)
		{
			transform = GameObject.Find("WeaponTransform")?.GetComponent<Transform>();
			if (transform != null)
			{
				_playerScript.SetWeaponTransform(transform);
			}
			else if (GameManager.DEBUG)
			{
				Debug.LogError("can not found weapon transform");
			}
		}
		// Anchors are named "Slot_1", "Slot_2" and so on. Every level variant in a row goes to the
		// same anchor, so swapping variants keeps the position.
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			transform = GameObject.Find("Slot_" + Convert.ToString(i + 1))?.GetComponent<Transform>();
			if (transform != null)
			{
				for (int j = 0; j < _minionArray.GetLength(1); j++)
				{
					if (_minionArray[i, j] != null)
					{
						if (_minionArray[i, j]._instant != null)
						{
							_minionArray[i, j]._instant.transform.position = transform.position;
							_minionArray[i, j]._instant.transform.rotation = transform.rotation;
						}
						if (_minionArray[i, j]._script != null)
						{
							_minionArray[i, j]._script.SetShadowPosition(transform.position, transform.rotation);
						}
					}
				}
			}
			else if (GameManager.DEBUG)
			{
				Debug.LogError("can not found slot " + Convert.ToString(i + 1) + " transform");
			}
		}
		// Every enemy shares one ground anchor, and each Boss script also keeps the transform as
		// its ground reference.
		transform = GameObject.Find("EnemyHeroTransform")?.GetComponent<Transform>();
		if (transform != null)
		{
			foreach (KeyValuePair<string, BossObject> item in _bossDic)
			{
				if (item.Value != null)
				{
					if (item.Value._instant != null)
					{
						item.Value._instant.transform.position = transform.position;
						item.Value._instant.transform.rotation = transform.rotation;
					}
					if (item.Value._script != null)
					{
						item.Value._script.SetGroundTransform(transform);
						item.Value._script.SetShadowPosition(transform.position, transform.rotation);
					}
				}
			}
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("can not found enemy hero transform");
		}
		if (_auto != null)
		{
			transform = GameObject.Find("AutoTransform")?.GetComponent<Transform>();
			if (transform != null)
			{
				_auto.transform.position = transform.position;
				_auto.transform.rotation = transform.rotation;
			}
		}
		// The anchor is kept for CreateCoin's default spawn point, and all idle coins are also
		// moved onto it.
		transform = GameObject.Find("CoinCreateTransform")?.GetComponent<Transform>();
		if (transform != null)
		{
			_coinTransform = transform;
			for (int k = 0; k < _coinArray.Length; k++)
			{
				if (_coinArray[k] != null && _coinArray[k].gameObject != null)
				{
					_coinArray[k].gameObject.transform.position = transform.position;
					_coinArray[k].gameObject.transform.rotation = transform.rotation;
				}
			}
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("can not found coin create transfrom");
		}
		// The scene's Fairy is found once and hidden. CreateFairy shows it later.
		_fairyScript = UnityEngine.Object.FindObjectOfType(typeof(Fairy)) as Fairy;
		if (_fairyScript != null)
		{
			_fairyScript.gameObject.SetActive(value: false);
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("Can not find fairy object");
		}
		_damageValueUI = UnityEngine.Object.FindObjectOfType(typeof(DamageValueUI)) as DamageValueUI;
	}

	/// <summary>
	/// Resets all pools to inactive, then turns on the player and the minion variants for the
	/// current slot levels.
	/// </summary>
	public void Load()
	{
		ReleaseAll();
		LoadPlayer();
		LoadMinion();
	}

	/// <summary>
	/// Releases and then reactivates, so Initilize always runs on an active player object.
	/// </summary>
	private void LoadPlayer()
	{
		ReleasePlayer();
		if (_player != null)
		{
			_player.SetActive(value: true);
		}
		if (_playerScript != null)
		{
			_playerScript.Initilize();
		}
	}

	/// <summary>
	/// Slots with no slot data or level 0 or below stay empty in _activeMinionArray.
	/// </summary>
	private void LoadMinion()
	{
		ReleaseAllMinion();
		int slot = 0;
		BigInteger level = new BigInteger(0L);
		Minion minion = null;
		GameData.UnitSlot.Data unitSlotData = null;
		GameData.UnitSlot.Data.Detail detail = null;
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			slot = MinionManager.IndexToSlot(i);
			unitSlotData = Singleton<DataManager>.Instance.GetUnitSlotData(slot);
			if (unitSlotData == null)
			{
				continue;
			}
			// The level is a BigInteger and is mapped to a detail entry by the slot data. The
			// detail's _id picks the prefab column.
			level = Singleton<MinionManager>.Instance.GetLevel(slot);
			if (level <= 0)
			{
				continue;
			}
			detail = unitSlotData.GetDetail(level);
			if (detail != null)
			{
				_minionArray[i, detail._id - 1]._instant.SetActive(value: true);
				minion = _minionArray[i, detail._id - 1]._script;
				minion.ResetUnitValue();
				_activeMinionArray[i] = minion;
			}
		}
	}

	/// <summary>
	/// A lighter reset than Load. It recalls gold coins and weapons, clears slot buffs, hides Auto,
	/// reinitialises the player and reselects minion variants. Enemies, effects and the fairy are
	/// left as they are.
	/// </summary>
	public void Reload()
	{
		for (int i = 0; i < _coinArray.Length; i++)
		{
			if (_coinArray[i] != null && _coinArray[i].gameObject.activeSelf && _coinArray[i].GetCurrentType() == GameData.Money.Type.Gold)
			{
				_coinArray[i].gameObject.SetActive(value: false);
			}
		}
		for (int j = 0; j < _weaponArray.Length; j++)
		{
			if (_weaponArray[j] != null && _weaponArray[j].gameObject.activeSelf)
			{
				_weaponArray[j].gameObject.SetActive(value: false);
			}
		}
		for (int k = 0; k < _slotBuffs.Count; k++)
		{
			if (_slotBuffs[k] != null)
			{
				_slotBuffs[k] = null;
			}
		}
		_slotBuffs.Clear();
		_auto.SetActive(value: false);
		// The player is reinitialised in place without toggling its active state, so _playerScript
		// must exist.
		_playerScript.Initilize();
		for (int l = 0; l < _activeMinionArray.Length; l++)
		{
			if (_activeMinionArray[l] != null)
			{
				_activeMinionArray[l] = null;
			}
		}
		// Each row is hidden first, and then at most one variant is turned on for the slot's
		// current level, matching LoadMinion.
		for (int m = 0; m < _minionArray.GetLength(0); m++)
		{
			int slot = MinionManager.IndexToSlot(m);
			for (int n = 0; n < _minionArray.GetLength(1); n++)
			{
				if (_minionArray[m, n] != null)
				{
					_minionArray[m, n]._instant.SetActive(value: false);
				}
			}
			GameData.UnitSlot.Data unitSlotData = Singleton<DataManager>.Instance.GetUnitSlotData(slot);
			if (unitSlotData == null)
			{
				continue;
			}
			BigInteger level = Singleton<MinionManager>.Instance.GetLevel(slot);
			if (level <= 0)
			{
				continue;
			}
			GameData.UnitSlot.Data.Detail detail = unitSlotData.GetDetail(level);
			if (detail != null)
			{
				_minionArray[m, detail._id - 1]._instant.SetActive(value: true);
				Minion minion = _minionArray[m, detail._id - 1]._script;
				minion.ResetUnitValue();
				_activeMinionArray[m] = minion;
			}
		}
	}

	/// <summary>
	/// Returns null for objects that InitPool did not spawn from the effect pool.
	/// </summary>
	public EffectInfo? GetEffectInfo(GameObject instant)
	{
		if (_effectInfoDic.ContainsKey(instant))
		{
			return _effectInfoDic[instant];
		}
		return null;
	}

	public Auto GetAutoScript()
	{
		return _autoScript;
	}

	public GameObject GetPlayer()
	{
		return _player;
	}

	public Player GetPlayerScript()
	{
		return _playerScript;
	}

	/// <summary>
	/// Holds the boss most recently shown by CreateBoss, or null if that call found no matching
	/// unit.
	/// </summary>
	public Boss GetBossScript()
	{
		return _bossScript;
	}

	/// <summary>
	/// Returns zero when there is no player script.
	/// </summary>
	public BigInteger GetCurrentPlayerPower()
	{
		BigInteger result = new BigInteger(0L);
		if (_playerScript != null)
		{
			result = _playerScript.GetCurrentDps();
		}
		return result;
	}

	/// <summary>
	/// Sums GetCurrentPower over the tracked active minions only. GetDPSSum instead walks every
	/// active instance and uses GetDPS.
	/// </summary>
	public BigInteger GetCurrentMinionDps()
	{
		BigInteger result = new BigInteger(0L);
		for (int i = 0; i < _activeMinionArray.Length; i++)
		{
			if (_activeMinionArray[i] != null)
			{
				result += _activeMinionArray[i].GetCurrentPower();
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first active variant in the slot's row, or null when the slot is empty.
	/// </summary>
	public GameObject GetMinion(int slot)
	{
		int index = MinionManager.SlotToIndex(slot);
		for (int i = 0; i < _minionArray.GetLength(1); i++)
		{
			if (_minionArray[index, i] != null && _minionArray[index, i]._instant.activeSelf)
			{
				return _minionArray[index, i]._instant;
			}
		}
		return null;
	}

	public Minion GetMinionScript(int slot)
	{
		int index = MinionManager.SlotToIndex(slot);
		for (int i = 0; i < _minionArray.GetLength(1); i++)
		{
			if (_minionArray[index, i] != null && _minionArray[index, i]._instant.activeSelf)
			{
				return _minionArray[index, i]._script;
			}
		}
		return null;
	}

	/// <summary>
	/// Lists the scripts of every active minion instance across all slots, in row then column
	/// order.
	/// </summary>
	public Minion[] GetMinionsScript()
	{
		List<Minion> list = new List<Minion>();
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			for (int j = 0; j < _minionArray.GetLength(1); j++)
			{
				if (_minionArray[i, j] != null && _minionArray[i, j]._instant.activeSelf)
				{
					list.Add(_minionArray[i, j]._script);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Prefixes the text with a minus sign, for example "120" becomes "-120". The builder is
	/// cleared first because it is shared between calls.
	/// </summary>
	public void CreateDamageUI(string damage, bool critical)
	{
		if (_damageValueUI != null)
		{
			_stringBuilder.Remove(0, _stringBuilder.Length);
			_stringBuilder.Append("-");
			_stringBuilder.Append(damage);
			_damageValueUI.AddDamage(_stringBuilder.ToString(), critical);
		}
		else if (GameManager.DEBUG)
		{
			Debug.LogError("can not found damage ui");
		}
	}

	/// <summary>
	/// Requires InitPool to have created the player, because both references are used without a
	/// null check.
	/// </summary>
	public void CreatePlayer()
	{
		_playerScript.Initilize();
		_player.SetActive(value: true);
	}

	/// <summary>
	/// Hides every pooled enemy, then shows only the one named by data. An unknown or null unit
	/// leaves no enemy visible and _bossScript null.
	/// </summary>
	public void CreateBoss(GameData.Unit.Data data, BigInteger hp, long time)
	{
		_bossScript = null;
		foreach (KeyValuePair<string, BossObject> item in _bossDic)
		{
			item.Value._instant.SetActive(value: false);
		}
		if (data == null || !_bossDic.ContainsKey(data._name))
		{
			return;
		}
		if (_bossDic[data._name]._instant != null)
		{
			_bossDic[data._name]._instant.SetActive(value: true);
		}
		if (_bossDic[data._name]._script != null)
		{
			_bossScript = _bossDic[data._name]._script;
			_bossScript.Initialize(hp, time);
		}
	}

	/// <summary>
	/// Releases any variant still shown in the slot, then activates the one that matches the slot's
	/// current level. With reborn, it also plays the "unit_upgrade" effect at the new minion.
	/// </summary>
	public void CreateMinion(int slot, bool reborn = false)
	{
		int index = MinionManager.SlotToIndex(slot);
		_activeMinionArray[index] = null;
		for (int i = 0; i < _minionArray.GetLength(1); i++)
		{
			if (_minionArray[index, i] != null)
			{
				// Release runs only on a variant that was actually showing, before it is hidden.
				if (_minionArray[index, i]._instant.activeSelf)
				{
					_minionArray[index, i]._script.Release();
				}
				_minionArray[index, i]._instant.SetActive(value: false);
			}
		}
		GameData.UnitSlot.Data unitSlotData = Singleton<DataManager>.Instance.GetUnitSlotData(slot);
		if (unitSlotData == null)
		{
			return;
		}
		BigInteger level = Singleton<MinionManager>.Instance.GetLevel(slot);
		if (level <= 0)
		{
			return;
		}
		GameData.UnitSlot.Data.Detail detail = unitSlotData.GetDetail(level);
		if (detail != null)
		{
			// Initialize runs before activation here, while LoadMinion and Reload call
			// ResetUnitValue after activation.
			_minionArray[index, detail._id - 1]._script.Initialize();
			_minionArray[index, detail._id - 1]._instant.SetActive(value: true);
			_activeMinionArray[index] = _minionArray[index, detail._id - 1]._script;
			if (reborn)
			{
				GameData.Effect.Data? effectData = Singleton<DataManager>.Instance.GetEffectData("unit_upgrade");
				if (effectData.HasValue)
				{
					CreateGameEffect(effectData, _minionArray[index, detail._id - 1]._instant.transform.position, _minionArray[index, detail._id - 1]._instant.transform.rotation);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first idle weapon, already initialised. With no weapon data nothing happens and
	/// null is returned.
	/// </summary>
	public Weapon CreateWeapon(GameData.Weapon.Data? weaponData, AttackableObject parent, Boss target, BigInteger power, bool critical = false)
	{
		if (weaponData.HasValue)
		{
			for (int i = 0; i < _weaponArray.Length; i++)
			{
				if (!_weaponArray[i].gameObject.activeSelf)
				{
					_weaponArray[i].gameObject.SetActive(value: true);
					_weaponArray[i].Initialize(weaponData, parent, target, power, critical);
					return _weaponArray[i];
				}
			}
			if (GameManager.DEBUG)
			{
				Debug.Log("weapon is full");
			}
			// When every weapon is in flight, the damage is applied to the target at once so the
			// hit is not lost, and null is returned.
			if (target != null && target.gameObject.activeSelf)
			{
				target.Damage(weaponData.Value._name, parent, power, critical);
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a brand-new effect object outside _effectArray. The pooled lookups never reuse or
	/// recall it, so it stays unless something else deactivates or destroys it.
	/// </summary>
	public GameEffect CreateNewGameEffect(string name, Vector3 position, Quaternion quternion)
	{
		GameData.Effect.Data? effectData = Singleton<DataManager>.Instance.GetEffectData(name);
		if (effectData.HasValue)
		{
			GameObject effectObject = new GameObject();
			effectObject.name = "GameEffect";
			effectObject.tag = "GameEffect";
			effectObject.layer = LayerMask.NameToLayer("GameEffect");
			effectObject.transform.SetParent(base.gameObject.transform);
			effectObject.transform.localPosition = Vector3.zero;
			effectObject.transform.localRotation = Quaternion.identity;
			effectObject.transform.localScale = Vector3.one;
			GameEffect gameEffect = effectObject.AddComponent<GameEffect>();
			gameEffect.gameObject.SetActive(value: true);
			gameEffect.gameObject.transform.SetParent(base.transform);
			gameEffect.gameObject.transform.position = position;
			gameEffect.gameObject.transform.rotation = quternion;
			gameEffect.Initialize(effectData);
			return gameEffect;
		}
		return null;
	}

	/// <summary>
	/// Resolves the name to effect data, then uses the pooled path at a world position. Unknown
	/// names give null.
	/// </summary>
	public GameEffect CreateGameEffect(string name, Vector3 position, Quaternion quaternion)
	{
		GameData.Effect.Data? effectData = Singleton<DataManager>.Instance.GetEffectData(name);
		if (effectData.HasValue)
		{
			return CreateGameEffect(effectData, position, quaternion);
		}
		return null;
	}

	/// <summary>
	/// Returns null when every pooled effect is active; callers then get no effect.
	/// </summary>
	public GameEffect CreateGameEffect(GameData.Effect.Data? effectData, Vector3 position, Quaternion quaternion)
	{
		GameEffect gameEffect = null;
		for (int i = 0; i < _effectArray.Length; i++)
		{
			gameEffect = _effectArray[i];
			if (!gameEffect.gameObject.activeSelf)
			{
				gameEffect.gameObject.SetActive(value: true);
				gameEffect.gameObject.transform.SetParent(base.transform);
				gameEffect.gameObject.transform.position = position;
				gameEffect.gameObject.transform.rotation = quaternion;
				gameEffect.Initialize(effectData);
				return gameEffect;
			}
		}
		return null;
	}

	public GameEffect CreateGameEffect(string name, Transform transform)
	{
		GameData.Effect.Data? effectData = Singleton<DataManager>.Instance.GetEffectData(name);
		if (effectData.HasValue)
		{
			return CreateGameEffect(effectData, transform);
		}
		return null;
	}

	/// <summary>
	/// Attaches a pooled effect to the given transform so it follows that object. Its local
	/// position, rotation and scale are reset to sit exactly on the parent.
	/// </summary>
	public GameEffect CreateGameEffect(GameData.Effect.Data? effectData, Transform transform)
	{
		GameEffect gameEffect = null;
		for (int i = 0; i < _effectArray.Length; i++)
		{
			gameEffect = _effectArray[i];
			if (!gameEffect.gameObject.activeSelf)
			{
				gameEffect.gameObject.SetActive(value: true);
				// Once attached, the effect stays under this parent even after it is deactivated,
				// until another CreateGameEffect call gives it a new parent.
				gameEffect.gameObject.transform.SetParent(transform);
				gameEffect.gameObject.transform.localPosition = Vector3.zero;
				gameEffect.gameObject.transform.localRotation = Quaternion.identity;
				gameEffect.gameObject.transform.localScale = Vector3.one;
				gameEffect.Initialize(effectData);
				return gameEffect;
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the CoinCreateTransform anchor, which must have been found by InitTransform.
	/// </summary>
	public Coin CreateCoin(GameData.Money.Type type, BigInteger value)
	{
		return CreateCoin(type, value, _coinTransform.position, _coinTransform.rotation);
	}

	/// <summary>
	/// Places the first idle coin at the target and starts it. When GameManager.LEAK is set,
	/// nothing is spawned and null is returned.
	/// </summary>
	public Coin CreateCoin(GameData.Money.Type type, BigInteger value, Vector3 targetPosition, Quaternion targetRotation)
	{
		if (GameManager.LEAK)
		{
			return null;
		}
		for (int i = 0; i < _coinArray.Length; i++)
		{
			if (_coinArray[i] != null && !_coinArray[i].gameObject.activeSelf)
			{
				_coinArray[i].gameObject.transform.position = targetPosition;
				_coinArray[i].gameObject.transform.rotation = targetRotation;
				_coinArray[i].Create(type, value);
				return _coinArray[i];
			}
		}
		// With every coin busy, Gold and Iap amounts are credited straight to the account with
		// their reward sound. Other money types are not credited.
		if (type == GameData.Money.Type.Gold)
		{
			Singleton<SoundManager>.Instance.Play("reward_gold");
			Singleton<AccountManager>.Instance.AddGold(value);
		}
		else if (type == GameData.Money.Type.Iap)
		{
			Singleton<SoundManager>.Instance.Play("reward_leaf");
			Singleton<AccountManager>.Instance.AddIap(value);
		}
		return null;
	}

	/// <summary>
	/// Shows the fairy only when both its GameObject and its own active flag are off; otherwise
	/// returns null.
	/// </summary>
	public Fairy CreateFairy()
	{
		if (_fairyScript != null && !_fairyScript.gameObject.activeSelf && !_fairyScript.IsActive())
		{
			_fairyScript.gameObject.SetActive(value: true);
			_fairyScript.SetActive();
			return _fairyScript;
		}
		return null;
	}

	/// <summary>
	/// Passes the removal to the player and to every active minion variant; inactive variants keep
	/// their buffs.
	/// </summary>
	public void RemoveBuff(string name)
	{
		if (_playerScript != null)
		{
			_playerScript.RemoveBuff(name);
		}
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			for (int j = 0; j < _minionArray.GetLength(1); j++)
			{
				if (_minionArray[i, j] != null && _minionArray[i, j]._instant != null && _minionArray[i, j]._script != null && _minionArray[i, j]._instant.activeSelf)
				{
					_minionArray[i, j]._script.RemoveBuff(name);
				}
			}
		}
	}

	/// <summary>
	/// Same fan-out as the name-only overload, narrowed by skill name, with resetValue passed
	/// through unchanged.
	/// </summary>
	public void RemoveBuff(string name, string skillName, bool resetValue = true)
	{
		if (_playerScript != null)
		{
			_playerScript.RemoveBuff(name, skillName, resetValue);
		}
		for (int i = 0; i < _minionArray.GetLength(0); i++)
		{
			for (int j = 0; j < _minionArray.GetLength(1); j++)
			{
				if (_minionArray[i, j] != null && _minionArray[i, j]._instant != null && _minionArray[i, j]._script != null && _minionArray[i, j]._instant.activeSelf)
				{
					_minionArray[i, j]._script.RemoveBuff(name, skillName, resetValue);
				}
			}
		}
	}

	public Fairy GetFairyScript()
	{
		return _fairyScript;
	}

	/// <summary>
	/// Sums _value of every buff of the given type on the player and on all active minion variants.
	/// GameManager.LEAK forces zero. The player script must exist.
	/// </summary>
	public BigInteger GetBuffSum(GameData.Attribute.Type type)
	{
		if (GameManager.LEAK)
		{
			return new BigInteger(0L);
		}
		BigInteger sum = 0;
		for (int i = 0; i < _playerScript._buffList.Count; i++)
		{
			if (_playerScript._buffList[i] != null && _playerScript._buffList[i]._type == type)
			{
				sum += _playerScript._buffList[i]._value;
			}
		}
		Minion minion = null;
		for (int j = 0; j < _minionArray.GetLength(0); j++)
		{
			for (int k = 0; k < _minionArray.GetLength(1); k++)
			{
				if (_minionArray[j, k] != null && _minionArray[j, k]._instant.activeSelf)
				{
					minion = _minionArray[j, k]._script;
					for (int l = 0; l < minion._buffList.Count; l++)
					{
						if (minion._buffList[l] != null && minion._buffList[l]._type == type)
						{
							sum += minion._buffList[l]._value;
						}
					}
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Walks the full slot and level grid and adds GetDPS from every active variant.
	/// </summary>
	public BigInteger GetDPSSum()
	{
		BigInteger sum = 0;
		for (int i = 0; i < Define.UNIT_SLOT_MAX; i++)
		{
			for (int j = 0; j < Define.UNIT_LEVEL_MAX; j++)
			{
				if (_minionArray[i, j] != null && _minionArray[i, j]._instant.activeSelf)
				{
					Minion script = _minionArray[i, j]._script;
					sum += script.GetDPS();
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Returns a copy of the list, so callers can iterate it while Update removes expired buffs.
	/// </summary>
	public ObjectBuff[] GetSlotBuffs()
	{
		return _slotBuffs.ToArray();
	}

	/// <summary>
	/// Adds a new slot buff or refreshes the existing one with the same identity triple, then
	/// applies it to every active minion. A refresh restarts its timers.
	/// </summary>
	public void AddSlotBuffs(string name, string skillName, AttackableObject parent, GameData.Attribute.Type type, BigInteger power, BigInteger value, BigInteger maxTime)
	{
		if (GameManager.LEAK)
		{
			return;
		}
		ObjectBuff objectBuff = null;
		// The loop does not stop at the first match. Because duplicates are never added, at most
		// one entry matches.
		for (int i = 0; i < _slotBuffs.Count; i++)
		{
			if (_slotBuffs[i].Equal(name, skillName, type))
			{
				objectBuff = _slotBuffs[i];
			}
		}
		if (objectBuff == null)
		{
			objectBuff = new ObjectBuff();
			objectBuff._name = name;
			objectBuff._skillName = skillName;
			objectBuff._type = type;
			objectBuff._parent = parent;
			_slotBuffs.Add(objectBuff);
		}
		// Only these fields are overwritten on refresh; _parent keeps the value from when the buff
		// was first created.
		objectBuff._power = power;
		objectBuff._value = value;
		objectBuff._maxTime = maxTime;
		objectBuff._currentTimer = 0f;
		objectBuff._saveTimer = 0;
		objectBuff._effectTime = 0;
		Minion minion = null;
		for (int j = 0; j < _minionArray.GetLength(0); j++)
		{
			for (int k = 0; k < _minionArray.GetLength(1); k++)
			{
				if (_minionArray[j, k] != null && _minionArray[j, k]._instant != null && _minionArray[j, k]._instant.activeSelf)
				{
					minion = _minionArray[j, k]._script;
					// Minions get the buff with resetValue true and no sound. Variants activated
					// later do not receive it from here.
					minion.AddBuff(objectBuff._name, objectBuff._skillName, objectBuff._parent, objectBuff._type, objectBuff._power, objectBuff._value, objectBuff._maxTime, 0L, resetValue: true, sound: false);
				}
			}
		}
	}

	/// <summary>
	/// Ages slot buffs in whole seconds. For example, with _maxTime 3, _saveTimer reaches 3 after
	/// three seconds and the buff is removed on the next frame.
	/// </summary>
	private void Update()
	{
		if (GameManager.LEAK)
		{
			return;
		}
		ObjectBuff objectBuff = null;
		// Iterating backwards lets Remove run without skipping the next entry.
		for (int i = _slotBuffs.Count - 1; i >= 0; i--)
		{
			objectBuff = _slotBuffs[i];
			if (objectBuff != null && objectBuff._maxTime > 0)
			{
				if (objectBuff._saveTimer >= objectBuff._maxTime)
				{
					_slotBuffs.Remove(objectBuff);
					continue;
				}
				objectBuff._currentTimer += Time.deltaTime;
				// Only one second is moved per frame, so a frame longer than a second leaves the
				// rest in _currentTimer for later frames.
				if (objectBuff._currentTimer >= 1f)
				{
					objectBuff._currentTimer -= 1f;
					objectBuff._saveTimer += 1;
				}
			}
		}
	}

	/// <summary>
	/// Removes every slot buff with this name, whatever its skill name or type, without touching
	/// buffs already copied onto minions.
	/// </summary>
	public void RemoveSlotBuffs(string name)
	{
		ObjectBuff objectBuff = null;
		for (int i = _slotBuffs.Count - 1; i >= 0; i--)
		{
			objectBuff = _slotBuffs[i];
			if (objectBuff != null && objectBuff._name.Equals(name))
			{
				_slotBuffs.Remove(objectBuff);
			}
		}
	}

	/// <summary>
	/// Returns the first descendant whose name matches, excluding the parent itself.
	/// GetComponentsInChildren with no argument skips inactive children, so hidden objects are not
	/// found.
	/// </summary>
	protected GameObject FindChildObject(GameObject parent, string name)
	{
		Transform[] componentsInChildren = parent.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			if (transform.name == name && transform.gameObject.GetInstanceID() != parent.GetInstanceID())
			{
				return transform.gameObject;
			}
		}
		return null;
	}
}
