using UnityEngine;
using System;
using System.Xml;
using System.Text;
using System.Numerics;

//! @class StageManager
//! @note
//! Stage flow: each stage has normal enemies then its boss (with a time limit),
//! STAGE_MAX stages make an area, treasure boxes appear now and then
public class StageManager : Singleton<StageManager> {

	public enum Mode {
		Normal,     // normal enemies of the stage
		Boss,       // the stage's boss, timed
		Special,    // treasure box, timed
		Fail,       // boss failed: normal enemies until a rematch
	}

    //! normal enemies before the boss
	private const int _enemyCount = 5;
    //! hp of the first enemy
	private const int _defaultHp = 10;
    //! hp growth per stage (x125/100)
	private const int _increaseHp = 125;
	private const int _devideHp = 100;
    //! boss hp = normal hp x
	private const int _bossHpRate = 10;
    //! treasure box hp = normal hp x
	private const int _specialHpRate = 3;
    //! gold = hp / 
	private const int _devideGold = 2;
    //! boss gold = normal gold x
	private const int _bossGoldRate = 10;
    //! treasure box gold = normal gold x
	private const int _specialGoldRate = 5;
    //! boss time (ms)
	private const int _bossTime = 30000;
    //! treasure box time (ms)
	private const int _specialTime = 10000;
    //! boss time added by the rematch ad (ms)
	private const int _adIncreaseBossTime = 10000;
    //! chance (%) of a treasure box after a normal enemy
	private const int _specialRate = 10;
    //! chance (%) of leaves from a boss (+ BOSS_LEAF buff), and the leaves
	private const int _bossIapRate = 50;
	private const int _bossIap = 1;
    //! chance (%) of leaves (instead of gold) from a treasure box, and the leaves
	private const int _specialIapRate = 20;
	private const int _specialIap = 2;

	private int _area = 1;
	private int _stage = 1;
	private int _enemy = 0;
	private long _addTime = 0;
	private Mode _mode = Mode.Normal;
	private Mode _preMode = Mode.Normal;
	private BigInteger _bossKillCount = new BigInteger(0);
	private StringBuilder _stringBuilder = new StringBuilder();

	public delegate void ChangeDelegate();
	public event ChangeDelegate _changeEvent;

	private void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public Mode GetCurrentMode() {
		return _mode;
	}

	public Mode GetPreMode() {
		return _preMode;
	}

	public BigInteger GetBossKillCount() {
		return _bossKillCount;
	}

    //! back to the first stage (the boss kill count is kept)
	public void Initialize() {
		_area = 1;
		_stage = 1;
		_enemy = 0;
		_addTime = 0;
		_mode = Mode.Normal;
		_preMode = Mode.Normal;
	}

    //! @param node the "stage" element, null for a new game
	public void Load(XmlNode node) {
		Initialize();
		_bossKillCount = 0;
		if(node != null) {
			XmlNode attrib = node.Attributes.GetNamedItem("area");
			if(attrib != null) {
				_area = Convert.ToInt32(attrib.Value);
			}
			attrib = node.Attributes.GetNamedItem("stage");
			if(attrib != null) {
				_stage = Convert.ToInt32(attrib.Value);
			}
			attrib = node.Attributes.GetNamedItem("boss_kill");
			if(attrib != null) {
				_bossKillCount = BigInteger.Parse(attrib.Value);
			}
		}
	}

	public XmlElement Save(XmlDocument doc) {
		XmlElement element = doc.CreateElement("stage");
		element.SetAttribute("area", Convert.ToString(_area));
		element.SetAttribute("stage", Convert.ToString(_stage));
		element.SetAttribute("boss_kill", _bossKillCount.ToString());
		return element;
	}

    //! spawns the enemy of the current mode, then raises _changeEvent
	public void LoadStage() {
		GameData.Unit.Data data = null;
		BigInteger hp = GetHp();
		long time = 0;
		if(_mode == Mode.Boss) {
			GameData.Unit.Data[] array = Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.EnemyBoss);
			if(array.Length > 0) {
				data = array[(_area - 1) % array.Length];
			}
			hp *= _bossHpRate;
			time = _bossTime + _addTime;
		} else if(_mode == Mode.Special) {
			data = RandomUnit(GameData.Unit.Type.Special);
			hp *= _specialHpRate;
			time = _specialTime;
		} else {
			data = RandomUnit(GameData.Unit.Type.Enemy);
		}
		_addTime = 0;

		Singleton<ObjectManager>.Instance.CreateBoss(data, hp, time);

		if(_changeEvent != null) {
			_changeEvent();
		}
	}

    //! the dead enemy is counted, then the next enemy (or stage) comes
	public void Clear() {
		Mode next = _mode;
		if(_mode == Mode.Boss) {
			Singleton<SystemManager>.Instance.AddBoss();
			Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.BossKill, 1);
			_bossKillCount++;
			_enemy = 0;
			next = Mode.Normal;
			if(_stage < Define.STAGE_MAX || _area < Define.AREA_MAX) {
				_stage++;
				if(_stage > Define.STAGE_MAX) {
					_stage = 1;
					_area++;
				}
				Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.ReachStage, 1);
			}
		} else if(_mode == Mode.Special) {
			next = _preMode;
		} else {
			Singleton<SystemManager>.Instance.AddEnemy();
			Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.EnemyKill, 1);
			if(Singleton<DataManager>.Instance.CheckAdvertismentRate(GameData.Advertisement.Type.Fairy)) {
				Singleton<ObjectManager>.Instance.CreateFairy();
			}
			if(_mode == Mode.Normal) {
				_enemy++;
				if(_enemy >= _enemyCount) {
					next = Mode.Boss;
				}
			}
			if(next != Mode.Boss && UnityEngine.Random.Range(0, 100) < _specialRate
			   && Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.Special).Length > 0) {
				next = Mode.Special;
			}
		}
		_preMode = _mode;
		_mode = next;
		LoadStage();
	}

    //! boss time out or exit: normal enemies until a rematch; a treasure box runs away
	public void Fail() {
		Mode next = Mode.Fail;
		if(_mode == Mode.Special) {
			next = _preMode;
		}
		_preMode = _mode;
		_mode = next;
		LoadStage();
	}

    //! @param extraMs boss time added (ms)
	public void Rematch(int extraMs) {
		_preMode = _mode;
		_mode = Mode.Boss;
		_addTime = extraMs;
		LoadStage();
	}

	public int GetAdIncreaseBossTime() {
		return _adIncreaseBossTime;
	}

    //! gold of the current enemy
	public BigInteger GetCurrentGold() {
		BigInteger gold = GetHp() / _devideGold;
		if(_mode == Mode.Boss) {
			gold *= _bossGoldRate;
		} else if(_mode == Mode.Special) {
			gold *= _specialGoldRate;
		}
		return gold;
	}

    //! gold of the current stage's boss
	public BigInteger GetCurrentBossGold() {
		return GetHp() / _devideGold * _bossGoldRate;
	}

    //! leaves of a treasure box (0: gold instead)
	public BigInteger GetCurrentIap() {
		if(UnityEngine.Random.Range(0, 100) < _specialIapRate) {
			return _specialIap;
		}
		return 0;
	}

    //! leaves of a boss
    //! @param buff BOSS_LEAF buff (% added to the chance)
	public BigInteger GetCurrentIap(BigInteger buff) {
		if(UnityEngine.Random.Range(0, 100) < buff + _bossIapRate) {
			return _bossIap;
		}
		return 0;
	}

	public Sprite CurrentBackgroundSprite() {
		return Resources.Load<Sprite>("Background/area_" + Convert.ToString(_area));
	}

    //! "area-stage", and "k/N" of the normal enemies
	public string CurrentStageToString() {
		_stringBuilder.Remove(0, _stringBuilder.Length);
		_stringBuilder.Append(_area);
		_stringBuilder.Append("-");
		_stringBuilder.Append(_stage);
		if(_mode == Mode.Normal) {
			_stringBuilder.Append(" ");
			_stringBuilder.Append(_enemy + 1);
			_stringBuilder.Append("/");
			_stringBuilder.Append(_enemyCount);
		}
		return _stringBuilder.ToString();
	}

    //! normal enemy hp of the current stage: _defaultHp x 1.25^(stage number - 1)
	private BigInteger GetHp() {
		int n = (_area - 1) * Define.STAGE_MAX + (_stage - 1);
		return _defaultHp * BigInteger.Pow(_increaseHp, n) / BigInteger.Pow(_devideHp, n);
	}

	private GameData.Unit.Data RandomUnit(GameData.Unit.Type type) {
		GameData.Unit.Data[] array = Singleton<DataManager>.Instance.GetUnitArray(type);
		if(array.Length == 0) {
			return null;
		}
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
}
