using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml;
using System.Numerics;

//! @class MinionManager
//! @note
//! 仲間のレベル、DPS、必要コインと
//! 生まれ変わり回数を管理するクラス
public class MinionManager : Singleton<MinionManager> {

    //! defaultコイン
	private const int _defaultCost = 20000;       // Default cost

    //! defaultレベル
	private const int _defaultLevel = 0;          // Default level

    //! defaultDPS
	private const int _defaultDPS = 1;            // Default DPS

    //! default生まれ変わり回数
	private const int _defaultRoborn = 0;         // Default roborn value

    // The definition of calc values

    //! EASYレベル上昇値
	private const int _increaseEasyLevel = 10;    // Increase value of EASY level up value
    //! レベル上昇値
	private const int _increaseLevel = 1;         // Increase value of level up value
    //! 生まれ変わり上昇値
	private const int _increaseReborn = 1;        // Increase value of reborn
    //! DPS上昇値
	private const int _increaseDPS = 1065;        // Increase value of DPS
    //! dpsの除数
	private const int _devideDPS = 1000;          // The devise value of DPS
    //! 転生の力の除数
	private const int _devideRebornPower = 2;     // Reborn power devise value
    //! 転生コストの除数
	private const int _devideRebornCost = 2;      // Reborn cost devise value
    //! コスト上昇値計算
	private const int _increaseCostA = 1000 + 72; // Increase value (1072)
    //! コスト上昇値計算
	private const int _increaseCostB = 1000;      // Increase value (1000)
    //! コスト上昇除数
	private const int _devideCost = 1000;         // Cost devise value
    //! 転生時の加算するポイント
	private const int _defaultRebornMinionPoint = 100; // 転生時の加算するポイント

    //! レベル
	private BigInteger[] _levelArray    = new BigInteger[Define.UNIT_SLOT_MAX];      // Has the levels of minions

    //! DPS
	private BigInteger[] _dpsArray      = new BigInteger[Define.UNIT_SLOT_MAX];      // Has the DPS values of minions

    //! コイン
	private BigInteger[] _costArray     = new BigInteger[Define.UNIT_SLOT_MAX];      // Has the cost values of minions

    //! 生まれ変わり回数
	private BigInteger[] _rebornArray   = new BigInteger[Define.UNIT_SLOT_MAX];      // Has the reborn values of minions

    //! EASYレベルのコイン
	private BigInteger[] _easyCostArray = new BigInteger[Define.UNIT_SLOT_MAX];      // Has the EASY cost values

    //! 仲間の最大レベル
	private BigInteger  _maxLevel    = new BigInteger(0);                               // The maximum level of minion

    //! 生まれ変わりのカウント数
	private BigInteger  _rebornCount = new BigInteger(0);                               // The count of reborn

    //! Event function Awake, DontDestroyOnLoad
    //! @return void
	private void Awake() {
		// Keeps the manager and its state alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

    //! 仲間の最大レベルを取得
    //! @return 仲間の最大レベル
	public BigInteger GetMaxLevel() {
		return _maxLevel;
	}

    //! 仲間の生まれ変わり回数を取得
    //! @return 仲間の生まれ変わり回数
	public BigInteger GetRebornCount() {
		return _rebornCount;
	}

    //! 森で使うポイントを取得
    //! @note
    //! 仲間全員の平均レベルから算出する
    //! @return 森で使うポイント
	public BigInteger GetRebornPoint() {
		BigInteger point    = new BigInteger(0);
		BigInteger average  = new BigInteger(0);

        // Average level of all minions to get the point
		for(int i = 0; i < Define.UNIT_SLOT_MAX; i++) {
			if(_levelArray[i] != null) {
				average += _levelArray[i];
			}
		}
		// Both divisions truncate, so an average level of 250 gives 2 points and 199 gives 1.
		average /= Define.UNIT_SLOT_MAX;
		point = average / _defaultRebornMinionPoint;

		return point;
	}

    //! 仲間のマネージャー初期化
    //! @return void
	public void Initialize() {
        // Initialize minions with default level, DPS, cost, reborn
		for(int i = 0; i < Define.UNIT_SLOT_MAX; i++) {
			_levelArray[i]      = _defaultLevel;
			_dpsArray[i]        = _defaultDPS;
			_costArray[i]       = _defaultCost;
			_rebornArray[i]     = _defaultRoborn;

			// Runs after level and cost are set because it reads both. It takes a 1-based slot
			// number.
			ResetEasyCost(IndexToSlot(i));
		}
	}

    //! 仲間のロード処理
    //! @return void
	public void Load(XmlNode parentNode) {
		// Defaults first, so slots or attributes missing from the save keep their initial values.
		Initialize();

        // Load minion manager data
		XmlNode minionSlotNode = parentNode.SelectSingleNode("minion_slot");
		if(minionSlotNode != null) {
			XmlNode attribMaxLevel = minionSlotNode.Attributes.GetNamedItem("max_level");
			if(attribMaxLevel != null) {
				_maxLevel =  BigInteger.Parse(attribMaxLevel.Value);
			}

			XmlNode attribRebornCount = minionSlotNode.Attributes.GetNamedItem("reborn_count");
			if(attribRebornCount != null) {
				_rebornCount = BigInteger.Parse(attribRebornCount.Value);
			}

            // Load minion data at each slot
			XmlNodeList slotNodeList = minionSlotNode.SelectNodes("slot");
			XmlNode     slotNode = null;

			for(int i = 0; i < slotNodeList.Count; i++) {
				slotNode = slotNodeList[i];
				if(slotNode != null) {
					XmlNode attribId = slotNode.Attributes.GetNamedItem("id");
					if(attribId != null) {
						// Convert.ToInt32 and BigInteger.Parse throw on malformed text. Ids
						// outside the slot range are skipped.
						int id = Convert.ToInt32(attribId.Value);
						if( (id >=0) && (id < Define.UNIT_SLOT_MAX)) {

							XmlNode attribLevel = slotNode.Attributes.GetNamedItem("level");
							if(attribLevel != null) {
								_levelArray[id] = BigInteger.Parse(attribLevel.Value);
							}

							XmlNode attribDps = slotNode.Attributes.GetNamedItem("dps");
							if(attribDps != null) {
								_dpsArray[id] = BigInteger.Parse(attribDps.Value);
							}

							XmlNode attribCost = slotNode.Attributes.GetNamedItem("cost");
							if(attribCost != null) {
								_costArray[id] = BigInteger.Parse(attribCost.Value);
							}

							// Must follow the level and cost reads, since the EASY cost is rebuilt
							// from them. It is never saved.
							ResetEasyCost(IndexToSlot(id));

							XmlNode attribReborn = slotNode.Attributes.GetNamedItem("reborn");
							if(attribReborn != null) {
								_rebornArray[id] = BigInteger.Parse(attribReborn.Value);
							}
						}
					}
				}
			}
		}
	}

    //! 仲間のセーブ処理
    //! @return void
	public void Save(XmlDocument xmlDocument, XmlElement parentElement) {
        // Save minion manager data
		XmlElement minionSlotElement = xmlDocument.CreateElement("minion_slot");
		// Attribute names must match those read in Load.
		minionSlotElement.SetAttribute("max_level", _maxLevel.ToString());
		minionSlotElement.SetAttribute("reborn_count", _rebornCount.ToString());

		parentElement.AppendChild(minionSlotElement);

        // Save minion data at each slot
		for(int i = 0; i < Define.UNIT_SLOT_MAX; i++) {
			XmlElement slotElement = xmlDocument.CreateElement("slot");
			slotElement.SetAttribute("id", Convert.ToString(i));
			slotElement.SetAttribute("level", _levelArray[i].ToString());
			slotElement.SetAttribute("dps", _dpsArray[i].ToString());
			slotElement.SetAttribute("cost", _costArray[i].ToString());
			slotElement.SetAttribute("reborn", _rebornArray[i].ToString());

			minionSlotElement.AppendChild(slotElement);
		}
	}
	
	// Conversion methods

    //! slot to index
    //! @param slot スロット番号
    //! @return 指定したインデックス値
	public static int SlotToIndex(int slot) {
		// Slot numbers start at 1 and array indexes at 0.
		return slot - 1;
	}
    //! index to slot
    //! @param index インデックス値
    //! @return 指定したスロット番号
	public static int IndexToSlot(int index) {
		return index + 1;
	}

    //! 生まれ変わり回数を取得
    //! @param slot スロット番号
    //! @return 生まれ変わり回数
	public BigInteger GetReborn(int slot) {
		int index = SlotToIndex(slot);
		if(0 <= index && index < _rebornArray.Length) {
			return _rebornArray[index];
		}
		return new BigInteger(0);
    }

    //! RebornDPSを取得
    //! @param slot スロット番号
    //! @return _RebornDPSを返す
	public BigInteger GetRebornDPS(int slot) {
		BigInteger dps = GetDPSForCalc(slot);
		dps = RebornDPS(dps);
		// Preview of the DPS after Reborn, in shown units: 3134 halves to 1567 and shows as 1.
		dps /= _devideDPS;

		return dps;
	}

    //! レベル取得
    //! @param slot スロット番号
    //! @return _levelArrayを返す
	public BigInteger GetLevel(int slot) {
		int index = SlotToIndex(slot);
		if( (0 <= index) && (index < _levelArray.Length)) {
            return _levelArray[index];
		}
		return new BigInteger(0);
	}

    //! DPS取得
    //! @param slot スロット番号
    //! @retruen DPSを返す
	public BigInteger GetDPS(int slot) {
		int index = SlotToIndex(slot);
		if( (0 <= index) && (index < _dpsArray.Length)) {
			// Stored DPS is scaled by 1000 and this returns whole shown units, so the default 1
			// shows as 0 and 1065 as 1.
			BigInteger dps = _dpsArray[index] / _devideDPS;
			return dps;
		}
		// Out-of-range slots give 1 here but 0 from GetLevel and GetReborn. The unchecked
		// accessors below throw IndexOutOfRangeException instead.
		return new BigInteger(1);
	}

    //! 仲間の次のレベルのDPSを取得
    //! @param slot スロット番号
    //! @return NextDPSを返す
	public BigInteger GetNextDPS(int slot) {
		BigInteger level    = GetLevel(slot);
		BigInteger dps      = GetDPSForCalc(slot);

		// At level 0 the next value is the fixed 1065 that a first level-up sets, not a growth
		// from the stored DPS.
		BigInteger nextDps  = (level == 0) ? new BigInteger(_increaseDPS) : LevelUpDPS(dps, NextLevel(level), level);
		nextDps /= _devideDPS;

		return nextDps;
	}

    //! 仲間のデフォルトDPSを取得
    //! @return DPSを返す
	public BigInteger GetDefaultDPS() {
		return _defaultDPS;
	}

    //! 全仲間のDPSの合計値を取得
    //! @return sumを返す
	public BigInteger GetSumDPS() {
		BigInteger sum = new BigInteger(0);
		for(int i = 0; i < _dpsArray.Length; i++) {
			// Returns the scaled sum, not divided by _devideDPS as GetDPS is.
			sum += _dpsArray[i];
		}
		return sum;
	}

    //! 全仲間のレベルの合計値を取得
    //! @return sumを返す
	public BigInteger GetSumLevel() {
		BigInteger sum = new BigInteger(0);
		for(int i = 0; i < _levelArray.Length; i++) {
			sum += _levelArray[i];
		}
		return sum;
	}

    //! 仲間のdps計算用に上昇させた値を取得
    //! @param  slot スロット番号
    //! @return _dpsArrayを返す
	private BigInteger GetDPSForCalc(int slot) {
		int index = SlotToIndex(slot);
		return _dpsArray[index];
	}

    //! 仲間の必要コイン取得
    //! @param  slot スロット番号
    //! @return _costArrayを返す
	public BigInteger GetCost(int slot) {
		int index = SlotToIndex(slot);

		BigInteger cost = _costArray[index] / _devideCost;
		return cost;
	}

    //! 仲間の計算用コイン取得
    //! @param slot スロット番号
    //! @return _costArrayを返す
	private BigInteger GetCostForCalc(int slot) {
		int index = SlotToIndex(slot);
		return _costArray[index];
	}

    //! 仲間レベルのセット
    //! @param slot  スロット番号
    //! @param level レベル
    //! @return void
	private void SetLevel(int slot, BigInteger level) {
		int index = SlotToIndex(slot);
		_levelArray[index] = level;
	}

    //! 攻撃力のセット
    //! @param slot  スロット番号
    //! @param dps 攻撃力
    //! @retunr void
	private void SetPower(int slot, BigInteger dps) {
		int index = SlotToIndex(slot);
		_dpsArray[index] = dps;
	}

    //! 仲間コインのセット
    //! @param slot スロット番号
    //! @param cost コイン
    //! @return void
	private void SetCost(int slot, BigInteger cost) {
		int index = SlotToIndex(slot);
		_costArray[index] = cost;
	}

    //! 仲間生まれ変わりのセット
    //! @param slot    スロット番号
    //! @param reborn  生まれ変わり
    //! @reutnr void
	private void SetReborn(int slot, BigInteger reborn) {
		int index = SlotToIndex(slot);
		_rebornArray[index] = reborn;
	}

    //! EASYレベルアップで上がるレベル数の取得
    //! @param slot スロット番号
    //! @return level
	public BigInteger GetEasyLevel(int slot) {
		int index = SlotToIndex(slot);
		BigInteger level = _levelArray[index] + _increaseEasyLevel;

		// Near the cap the step shrinks to the levels left. At or past the cap it is zero or less,
		// so the EASY loops do nothing and the EASY cost becomes zero.
		if(level > Define.UNIT_UPGRADE_MAX) {
			level = Define.UNIT_UPGRADE_MAX - _levelArray[index];
		} else {
			level = _increaseEasyLevel;
		}
		return level;
	}

    //! EASYコストのセット
    //! @param  slot スロット番号
    //! @param  cost コイン
    //! @return void
	private void SetEasyCost(int slot, BigInteger cost) {
		int index = SlotToIndex(slot);
		_easyCostArray[index] = cost;
	}

    //! EASYコストの取得
    //! @param  slot スロット番号
    //! @return _easyCostArrayを返す
	public BigInteger GetEasyCost(int slot) {
		int index = SlotToIndex(slot);
		return _easyCostArray[index]/ _devideCost;
	}

    //! EASYコストのリセット
    //! @note
    //! EASYレベル分のレベルアップに必要なコインを計算し直す
    //! @param slot スロット番号
    //! @return void
	private void ResetEasyCost(int slot) {
		BigInteger level    = GetEasyLevel(slot);
		BigInteger cost    	= new BigInteger(0);
		BigInteger nextCost = GetCostForCalc(slot);

		for(int i = 0; i < level; i++) {
            // _devideCost単位に切り捨てて加算
			cost += (nextCost / _devideCost) * _devideCost;
            // 次のレベルのコストに更新
			nextCost = LevelUpCost(nextCost);
		}

		SetEasyCost(slot, cost);
	}

    //! EasyLeveupの処理　
    //! @param slot スロット番号
    //! @return void
	public void EasyLevelUp(int slot) {
        // EASYレベル分Levelupする
		BigInteger levelCount = GetEasyLevel(slot);
		for(int i = 0; i < levelCount; i++) {
			BigInteger level = GetLevel(slot);
			SetLevel(slot, NextLevel(level));

			level = GetLevel(slot);

			// Reaching level 1 only sets the base power. Level points and the max-level record
			// start from level 2, which also keeps PreLevel at 1 or more for LevelUpDPS.
			if(level == NextLevel(0)) {
                // Levelが1:攻撃力設定する
				SetPower(slot, _increaseDPS);
			} else {
				AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitLevelUp);
                // Levelが最大値より大きい値だったら最大値を更新
				if(_maxLevel < level) {
					_maxLevel = level;
					HeroManager.Instance.GetParts().Check();
				}

				BigInteger dps = GetDPSForCalc(slot);
				SetPower(slot, LevelUpDPS(dps, level, PreLevel(level)));
			}

			BigInteger cost = GetCostForCalc(slot);
			SetCost(slot, LevelUpCost(cost));

			GameData.UnitSlot.Data minionData = DataManager.Instance.GetUnitSlotData(slot);

            // 特定のレベルの場合は進化
			if(minionData.CheckEvolutionLevel(GetLevel(slot)) == true) {
				ObjectManager.Instance.CreateMinion(slot, true);
			} else if(i == levelCount - 1) {
				Minion minion = ObjectManager.Instance.GetMinionScript(slot);
				if(minion != null) {
					minion.LevelUp();
				}
			}
		}
        // コストのリセット
		ResetEasyCost(slot);
	}

    //! 仲間レベルアップ
    //! レベルアップにはポイントがもらえる
    //! レベル値が増える毎に価格が上昇
    //! @param slot スロット番号
    //! @return void
	public void LevelUp(int slot) {
		BigInteger level = GetLevel(slot);
		SetLevel(slot, NextLevel(level));

		level = GetLevel(slot);
		if( level == NextLevel(0)) {
            // Levelが1:攻撃力設定する
			SetPower(slot, _increaseDPS);
		} else {
			AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitLevelUp);

			if(_maxLevel < level) {
				_maxLevel = level;
				// 今までの最大レベルを超えた場合はパーツをチェック
				HeroManager.Instance.GetParts().Check();
			}

			BigInteger dps = GetDPSForCalc(slot);
			SetPower(slot, LevelUpDPS(dps, level, PreLevel(level)));
		}

		BigInteger cost = GetCostForCalc(slot);
		SetCost(slot, LevelUpCost(cost));

		// Rebuilt on every level-up, since both level and cost have changed.
		ResetEasyCost(slot);

		GameData.UnitSlot.Data minionData = DataManager.Instance.GetUnitSlotData(slot);
		if(minionData.CheckEvolutionLevel(GetLevel(slot))) {
			ObjectManager.Instance.CreateMinion(slot, true);
        }
        else {
			Minion minion = ObjectManager.Instance.GetMinionScript(slot);
			if(minion != null) {
				minion.LevelUp();
			}
		}
	}

    //! 仲間の生まれ変わり
    //! @param slot スロット番号
    //! @return void
	public void Reborn(int slot) {
		BigInteger reborn = GetReborn(slot);
		SetReborn(slot, NextReborn(reborn));

		// A reborn minion restarts at level 1, with DPS and cost halved from their current values
		// rather than reset to defaults.
		SetLevel(slot, RebornLevel());

		BigInteger dps = GetDPSForCalc(slot);
		SetPower(slot, RebornDPS(dps));

		BigInteger cost = GetCostForCalc(slot);
		SetCost(slot, RebornCost(cost));

		// Runs after level and cost are updated, since the EASY cost is rebuilt from them.
		ResetEasyCost(slot);

		ObjectManager.Instance.CreateMinion(slot, false);

		_rebornCount++;

		HeroManager.Instance.GetParts().Check();

		AfforestManager.Instance.AddPoint(GameData.Afforest.Type.UnitReborn);
	}

    //! マネージャーのリセット
    //! @return void
	public void Reborn() {
		// Resets only the slot arrays. _maxLevel and _rebornCount are kept.
		Initialize();
	}

    //! 新しいレベル値の取得
    //! @param  level 現在のレベル
    //! @return nextLevelを返す
	private BigInteger NextLevel(BigInteger level) {
		BigInteger nextLevel = level + _increaseLevel;
		return nextLevel;
	}

    //! 新しい生まれ変わり値の取得
    //! @param reborn 
    //! @return nextRebornを返す
	private BigInteger NextReborn(BigInteger reborn) {
		BigInteger nextReborn = reborn + _increaseReborn;
		return nextReborn;
	}

    //! 前のレベル値の取得
    //! @param level レベル
    //! @return preLevelを返す
	private BigInteger PreLevel(BigInteger level) {
		BigInteger preLevel = level - _increaseLevel;
		// Clamped so level 0 never gives a negative previous level.
		if(preLevel < 0) {
			preLevel = 0;
		}
		return preLevel;
	}

    //! 生まれ変わりレベルの取得
    //! @return nextLevelを返す
	private BigInteger RebornLevel() {
		BigInteger nextLevel = NextLevel(0);
		return nextLevel;
	}

    //! レベルアップ後のコイン取得
    //! @param cost
    //! @return newCostを返す
	private BigInteger LevelUpCost(BigInteger cost) {
		// Costs are held 1000 times larger than shown. One step grows by 7.2% plus one scaled
		// unit: 20000 becomes (20000*1072 + 1000)/1000 = 21441, shown as 21.
		BigInteger newCost = cost * _increaseCostA + _increaseCostB;
		newCost /= _devideCost;

		return newCost;
	}

    //! 生まれ変わり後のコイン取得
    //! @param cost
    //! @return newCostを返す
	private BigInteger RebornCost(BigInteger cost) {
		BigInteger newCost = cost / _devideRebornCost;
		return newCost;
	}

    //! レベルアップ後のDPS取得
    //! @param dps   仲間のDPS
    //! @param level レベル
    //! @param preLevel
    //! @return newDpsを返す
	private BigInteger LevelUpDPS(BigInteger dps, BigInteger level, BigInteger preLevel) {
		BigInteger newDps = dps * _increaseDPS;
		newDps /= _devideDPS;
		// Adds level*1000/preLevel on top of 6.5% growth. preLevel must be at least 1 or this
		// divides by zero, which holds because callers only reach here from level 2 upward.
		// Example: dps 1065 going to level 2 gives 1065*1065/1000 = 1134, plus 2*1000/1 = 2000, so
		// 3134.
		newDps += level * _devideDPS / preLevel;

		return newDps;
	}

    //! 転生DPS
    //! @param  dps
    //! @return newDpsを返す
	private BigInteger RebornDPS(BigInteger dps) {
		BigInteger newDps = dps / _devideRebornPower;
		return newDps;
	}
}
