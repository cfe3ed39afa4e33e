/*
 * Accumulates forest points from player actions up to a cap of 1000, counts how often each action
 * type happened, and times a one-hour wait measured from _startTime in UTC milliseconds. The leaf
 * reward grows in proportion to the points and is doubled when an ad is watched. A separate ad
 * halves the remaining wait, and RemainTimeAD counts down from three such ads. After a reward,
 * Reset starts a new round, while Initialize also clears the reward count. Save and Load keep all
 * of this in an <afforest> element with one <count> child per action type.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Numerics;
using System.Collections.Generic;
using GameData;

//! @class AfforestManager
//! @brief
//! プレイヤーの行動で森のポイントを貯め、時間が来たら葉を報酬にするクラス
public class AfforestManager : Singleton<AfforestManager> {

    //! 森が満ちるポイント
    private const int _maxPoint = 1000;
    //! 報酬までの待ち時間(秒)
    private const long _waitTimeSec = 3600;
    //! 森が満ちた時の報酬(葉)
    private const int _maxIap = 50;
    //! 広告で報酬が何倍になるか
    private const int _adIapRate = 2;
    //! 待ち時間を短くする広告の回数
    private const int _timeAdMax = 3;

    /// <summary>
    /// Forest points for this round, held between 0 and _maxPoint by AddPoint.
    /// </summary>
    private int _point = 0;
    /// <summary>
    /// Number of times each action type was added in this round; Reset clears it.
    /// </summary>
    private Dictionary<Afforest.Type, int> _countDic = new Dictionary<Afforest.Type, int>();
    //! 待ち始めた時間(ms)
    private long _startTime = 0;
    /// <summary>
    /// Number of time ads watched this round; RemainTimeAD subtracts it from _timeAdMax.
    /// </summary>
    private int _timeAdCount = 0;
    //! 報酬をもらった回数（パーツの解放に使う）
    private int _tabCount = 0;

    //! Event function Awake, DontDestroyOnLoad
    //! @return void
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    private static long Now() {
        // UTC ticks are converted to milliseconds, so a saved _startTime can still be compared
        // after a restart or a time zone change.
        return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
    }

    //! 初期化処理
    //! @return void
    public void Initialize() {
        Reset();
        _tabCount = 0;
    }

    //! 報酬の後、森を最初から貯める
    //! @return void
    public void Reset() {
        _point = 0;
        _countDic.Clear();
        _startTime = Now();
        _timeAdCount = 0;
    }

    //! 行動の種類ごとにポイントを加算
    //! @return void
    public void AddPoint(Afforest.Type type) {
        Afforest.Data data = Singleton<DataManager>.Instance.GetAfforestData(type);
        if(data != null) {
            // The total is clamped, so at 990 points an action worth 50 gives 1000, not 1040. A
            // type with no data adds nothing and is not counted.
            _point = Math.Min(_maxPoint, _point + data._increasePoint);
            _countDic[type] = GetCount(type) + 1;
        }
    }

    public int GetCount(Afforest.Type type) {
        int count = 0;
        _countDic.TryGetValue(type, out count);
        return count;
    }

    //! @return 0..1
    public float GetCurrentRate() {
        return (float)_point / _maxPoint;
    }

    public int GetCurrentRateForTextUI() {
        // Integer percent rounded down: 333 points gives 33.
        return _point * 100 / _maxPoint;
    }

    public int GetPointForUI() {
        return _point;
    }

    //! @return 報酬までの残り秒数（0以下で受け取れる）
    public long GetAfforestTimeSec() {
        // Elapsed milliseconds are integer-divided by Define.THOUSAND and then subtracted from the
        // 3600-second wait, so the result becomes zero or negative once the wait has passed.
        return _waitTimeSec - (Now() - _startTime) / Define.THOUSAND;
    }

    public int RemainTimeAD() {
        return _timeAdMax - _timeAdCount;
    }

    public int GetTimeADCount() {
        return _timeAdCount;
    }

    //! 広告を見たら残りの待ち時間が半分になる
    //! @return void
    public void OnTimeAdReward() {
        long remain = GetAfforestTimeSec();
        if(remain > 0) {
            // Moving the start back by half the remaining time halves what is left. With 1200
            // seconds remaining, the start moves back by 600 × Define.THOUSAND, leaving 600. An
            // odd 1201 moves back by 600 and leaves 601. Once the wait is over nothing moves, but
            // the ad is still counted.
            _startTime -= remain / 2 * Define.THOUSAND;
        }
        _timeAdCount++;
    }

    public BigInteger GetCurrentIap() {
        // Multiplying before dividing keeps small totals from becoming 0: 333 points gives 50 ×
        // 333 / 1000 = 16 leaves.
        return new BigInteger(_maxIap) * _point / _maxPoint;
    }

    public BigInteger GetCurrentAdIap() {
        return GetCurrentIap() * _adIapRate;
    }

    //! 報酬の回数を加算してパーツの解放を確かめる
    //! @return void
    public void AddTabCount() {
        _tabCount++;
        // The parts check runs after the increment, so it sees the new count.
        Singleton<HeroManager>.Instance.GetParts().Check();
    }

    public int GetTabCount() {
        return _tabCount;
    }

    public XmlElement Save(XmlDocument xmlDocument) {
        XmlElement element = xmlDocument.CreateElement("afforest");
        element.SetAttribute("point", Convert.ToString(_point));
        element.SetAttribute("start_time", Convert.ToString(_startTime));
        element.SetAttribute("time_ad", Convert.ToString(_timeAdCount));
        element.SetAttribute("tab", Convert.ToString(_tabCount));
        foreach(KeyValuePair<Afforest.Type, int> pair in _countDic) {
            XmlElement countElement = xmlDocument.CreateElement("count");
            countElement.SetAttribute("type", pair.Key.ToString());
            countElement.SetAttribute("value", Convert.ToString(pair.Value));
            element.AppendChild(countElement);
        }
        return element;
    }

    //! @param node Saveで書いた<afforest>
    public void Load(XmlNode node) {
        // Initialize runs first, so any action type missing from the node stays at 0 instead of
        // keeping the previous game's value. Each attribute named below must be present, or
        // GetNamedItem returns null and reading .Value throws.
        Initialize();
        _point = Convert.ToInt32(node.Attributes.GetNamedItem("point").Value);
        _startTime = Convert.ToInt64(node.Attributes.GetNamedItem("start_time").Value);
        _timeAdCount = Convert.ToInt32(node.Attributes.GetNamedItem("time_ad").Value);
        _tabCount = Convert.ToInt32(node.Attributes.GetNamedItem("tab").Value);
        foreach(XmlNode countNode in node.SelectNodes("count")) {
            // Type names come from Save's enum ToString; an unknown name makes Enum.Parse throw.
            Afforest.Type type = (Afforest.Type)Enum.Parse(typeof(Afforest.Type), countNode.Attributes.GetNamedItem("type").Value);
            _countDic[type] = Convert.ToInt32(countNode.Attributes.GetNamedItem("value").Value);
        }
    }
}
