/*
 * Drives the fight loop. Each stage brings five normal enemies and then a timed boss. A non-boss
 * kill can give way to a timed treasure chest, and a failed boss leaves the player on normal
 * enemies until Rematch. Clear, Fail and Rematch each choose the next mode, store the old one in
 * _preMode and call LoadStage, which asks ObjectManager for the enemy and fires _changeEvent.
 * Enemy HP grows 25% per stage across all areas, and coin and leaf rewards are derived from it.
 * Only area, stage and boss kill count are saved, so the kill count within a stage and the mode
 * restart on load.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Text;
using System.Numerics;

//! @class StageManager
//! @note
//! ステージの流れを管理するクラス。ステージごとに普通の敵のあとに時間制限のあるボスが出て、
//! STAGE_MAX個のステージでエリアになる。時々宝箱が出る
public class StageManager : Singleton<StageManager> {

	public enum Mode {
		Normal,     // ステージの普通の敵
		Boss,       // ステージのボス、時間制限あり
		Special,    // 宝箱、時間制限あり
		/// <summary>
		/// Fail spawns normal enemies that do not count toward the boss. It lasts until Rematch or
		/// Initialize.
		/// </summary>
		Fail,       // ボス失敗: 再挑戦まで普通の敵
	}

    //! ボスの前の普通の敵の数
	private const int _enemyCount = 5;
    //! 最初の敵のHP
	private const int _defaultHp = 10;
    //! ステージごとのHP上昇値(x125/100)
	private const int _increaseHp = 125;
	private const int _devideHp = 100;
    //! ボスのHP = 普通の敵のHP x
	private const int _bossHpRate = 10;
    //! 宝箱のHP = 普通の敵のHP x
	private const int _specialHpRate = 3;
    //! コイン = HP / 
	private const int _devideGold = 2;
    //! ボスのコイン = 普通の敵のコイン x
	private const int _bossGoldRate = 10;
    //! 宝箱のコイン = 普通の敵のコイン x
	private const int _specialGoldRate = 5;
    //! ボスの制限時間(ms)
	private const int _bossTime = 30000;
    //! 宝箱の制限時間(ms)
	private const int _specialTime = 10000;
    //! 再挑戦の広告で加算するボスの時間(ms)
	private const int _adIncreaseBossTime = 10000;
    //! 普通の敵のあとに宝箱が出る確率(%)
	private const int _specialRate = 10;
    //! ボスから葉が出る確率(%)(+ BOSS_LEAFバフ)と葉の数
	private const int _bossIapRate = 50;
	private const int _bossIap = 1;
    //! 宝箱から(コインの代わりに)葉が出る確率(%)と葉の数
	private const int _specialIapRate = 20;
	private const int _specialIap = 2;

	private int _area = 1;
	private int _stage = 1;
	/// <summary>
	/// Normal enemies killed in this stage; when it reaches _enemyCount, the next mode is the boss.
	/// </summary>
	private int _enemy = 0;
	/// <summary>
	/// Extra boss time from Rematch. Only the next LoadStage uses it, and then it is set back to 0.
	/// </summary>
	private long _addTime = 0;
	private Mode _mode = Mode.Normal;
	/// <summary>
	/// The mode before the last change. A chest goes back to it when it is killed or when it
	/// escapes.
	/// </summary>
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

    //! 最初のステージに戻す(ボスを倒した数はそのまま)
	public void Initialize() {
		_area = 1;
		_stage = 1;
		_enemy = 0;
		_addTime = 0;
		_mode = Mode.Normal;
		_preMode = Mode.Normal;
	}

    //! @param node "stage"要素、新しいゲームはnull
	public void Load(XmlNode node) {
		Initialize();
		// The kill count is reset here and not in Initialize, so a rebirth that calls only
		// Initialize keeps it.
		_bossKillCount = 0;
		// A null node or a missing attribute keeps the first-stage value set by Initialize.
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

    //! 今のモードの敵を出して、_changeEventを呼ぶ
	public void LoadStage() {
		GameData.Unit.Data data = null;
		BigInteger hp = GetHp();
		long time = 0;
		if(_mode == Mode.Boss) {
			GameData.Unit.Data[] array = Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.EnemyBoss);
			if(array.Length > 0) {
				// Bosses cycle by area: with 4 boss entries, area 5 uses entry 0 again. With an
				// empty array, data stays null and is passed on as it is.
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
		// Extra time applies to one boss only.
		_addTime = 0;

		Singleton<ObjectManager>.Instance.CreateBoss(data, hp, time);

		if(_changeEvent != null) {
			_changeEvent();
		}
	}

    //! 倒した敵を数えて、次の敵(またはステージ)を出す
	public void Clear() {
		Mode next = _mode;
		if(_mode == Mode.Boss) {
			Singleton<SystemManager>.Instance.AddBoss();
			Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.BossKill, 1);
			_bossKillCount++;
			Singleton<HeroManager>.Instance.GetParts().Check();
			_enemy = 0;
			next = Mode.Normal;
			// At the last stage of the last area the stage stops advancing, so the same boss
			// repeats and no ReachStage is added.
			if(_stage < Define.STAGE_MAX || _area < Define.AREA_MAX) {
				_stage++;
				// After stage STAGE_MAX, the next boss win moves to stage 1 of the next area.
				if(_stage > Define.STAGE_MAX) {
					_stage = 1;
					_area++;
				}
				Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.ReachStage, 1);
			}
		} else if(_mode == Mode.Special) {
			// Killing a chest returns to the mode before it, so a chest that interrupted Fail goes
			// back to Fail, and _enemy is unchanged.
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
			// A chest can follow only a kill that does not lead to the boss, with a 10% chance,
			// and only if chest units exist, so RandomUnit gets a non-empty array here.
			if(next != Mode.Boss && UnityEngine.Random.Range(0, 100) < _specialRate
			   && Singleton<DataManager>.Instance.GetUnitArray(GameData.Unit.Type.Special).Length > 0) {
				next = Mode.Special;
			}
		}
		// Order matters: _preMode takes the old mode before _mode changes, and then LoadStage
		// spawns from the new mode.
		_preMode = _mode;
		_mode = next;
		LoadStage();
	}

    //! ボスの時間切れか退出: 再挑戦まで普通の敵。宝箱は逃げる
	public void Fail() {
		Mode next = Mode.Fail;
		if(_mode == Mode.Special) {
			// An escaping chest returns to the previous mode; any other fight ends in Fail,
			// including a normal one.
			next = _preMode;
		}
		_preMode = _mode;
		_mode = next;
		LoadStage();
	}

    //! @param extraMs 加算するボスの時間(ms)
	public void Rematch(int extraMs) {
		_preMode = _mode;
		_mode = Mode.Boss;
		// extraMs is added to the 30-second limit for this one boss only. GetAdIncreaseBossTime
		// supplies the 10-second ad bonus.
		_addTime = extraMs;
		LoadStage();
	}

	public int GetAdIncreaseBossTime() {
		return _adIncreaseBossTime;
	}

    //! 今の敵のコイン
	public BigInteger GetCurrentGold() {
		// Coins are half the HP, multiplied by 10 for a boss or by 5 for a chest: a first-stage
		// normal enemy with 10 HP gives 5.
		BigInteger gold = GetHp() / _devideGold;
		if(_mode == Mode.Boss) {
			gold *= _bossGoldRate;
		} else if(_mode == Mode.Special) {
			gold *= _specialGoldRate;
		}
		return gold;
	}

    //! 今のステージのボスのコイン
	public BigInteger GetCurrentBossGold() {
		// Uses the boss multiplier for the current stage, whatever the current mode is.
		return GetHp() / _devideGold * _bossGoldRate;
	}

    //! 宝箱の葉(0: 代わりにコイン)
	public BigInteger GetCurrentIap() {
		// The roll succeeds 20% of the time.
		if(UnityEngine.Random.Range(0, 100) < _specialIapRate) {
			return _specialIap;
		}
		return 0;
	}

    //! ボスの葉
    //! @param buff BOSS_LEAFバフ(確率に加算する%)
	public BigInteger GetCurrentIap(BigInteger buff) {
		// The buff adds percentage points: a buff of 30 makes the chance 80%, and 50 or more makes
		// it certain.
		if(UnityEngine.Random.Range(0, 100) < buff + _bossIapRate) {
			return _bossIap;
		}
		return 0;
	}

	public Sprite CurrentBackgroundSprite() {
		// The sprite depends only on the area, for example Background/area_2. If no sprite exists
		// at that path, Resources.Load returns null.
		return Resources.Load<Sprite>("Background/area_" + Convert.ToString(_area));
	}

    //! "エリア-ステージ"と普通の敵の"k/N"
	public string CurrentStageToString() {
		_stringBuilder.Remove(0, _stringBuilder.Length);
		_stringBuilder.Append(_area);
		_stringBuilder.Append("-");
		_stringBuilder.Append(_stage);
		if(_mode == Mode.Normal) {
			_stringBuilder.Append(" ");
			// The enemy being fought is shown 1-based, so after two kills the text reads "1-1
			// 3/5". Other modes show only "area-stage".
			_stringBuilder.Append(_enemy + 1);
			_stringBuilder.Append("/");
			_stringBuilder.Append(_enemyCount);
		}
		return _stringBuilder.ToString();
	}

    //! 今のステージの普通の敵のHP: _defaultHp x 1.25^(ステージ番号 - 1)
	private BigInteger GetHp() {
		// n is the stage index counted from 0 across all areas.
		int n = (_area - 1) * Define.STAGE_MAX + (_stage - 1);
		// The power ratio is truncated only once, at the end: n = 2 gives 10 × 15625 / 10000 = 15.
		return _defaultHp * BigInteger.Pow(_increaseHp, n) / BigInteger.Pow(_devideHp, n);
	}

	private GameData.Unit.Data RandomUnit(GameData.Unit.Type type) {
		GameData.Unit.Data[] array = Singleton<DataManager>.Instance.GetUnitArray(type);
		if(array.Length == 0) {
			return null;
		}
		// Unity's integer Random.Range excludes the maximum, so every index it returns is valid.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
}
