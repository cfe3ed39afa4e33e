/*
 * Holds the player's gold, iap and point balances as BigInteger, along with tap counters, the last
 * save time and three setting flags, and keeps them in one XML save file together with other
 * managers' sections. Every balance change goes through a Set method, which stores the value and,
 * when the currency's event has subscribers, passes them its ToUnitString text. Add and Use are
 * built on the setters, and a Use call leaves the balance alone when it is short. Save stamps the
 * time, writes this class's attributes and then each manager's part. Load reads them back with
 * defaults for missing attributes, and treats an empty or account-less file as a new game.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Numerics;

//! @class AccountManager
//! @brief
//! 所持金（ゴールド・葉・ポイント）とセーブファイルを管理するクラス
public class AccountManager : Singleton<AccountManager> {

    public delegate void TextDelegate(string text);

    //! 所持金が変わった時に表示用の文字列を渡す
    public event TextDelegate _eventTextGold;
    public event TextDelegate _eventTextIap;
    public event TextDelegate _eventTextPoint;

    //! セーブファイル名
    private const string _fileName = "temp.xml";

    /// <summary>
    /// BigInteger balances have no upper limit, and ToString and Parse carry them through the save
    /// file as decimal text.
    /// </summary>
    private BigInteger _gold  = 0;
    private BigInteger _iap   = 0;
    private BigInteger _point = 0;

    //! 留守中に貯まったゴールド
    private BigInteger _replayGold = 0;

    //! タップ数
    private BigInteger _tabCount = 0;
    //! 森に入ったタップ数
    private BigInteger _afforestTabCount = 0;

    //! 最後にセーブした時間(ms)
    private long _saveTime = 0;

    private bool _social = false;
    private bool _blockAd = false;
    private bool _notification = true;

    //! Event function Awake, DontDestroyOnLoad
    //! @return void
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    //! 初期化処理
    //! @return void
    public void Intialize() {
        _gold = 0;
        _iap = 0;
        _point = 0;
        _replayGold = 0;
        _tabCount = 0;
        _afforestTabCount = 0;
        // A fresh game counts its save time from now, so GetSaveTimeGap starts near zero.
        _saveTime = Now();
        _social = false;
        _blockAd = false;
        _notification = true;
    }

    private static long Now() {
        // Ticks are 100-nanosecond units, so dividing by TicksPerMillisecond gives UTC
        // milliseconds since the start of year 1.
        return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
    }

    // Wallet

    public BigInteger GetCurrentGold() { return _gold; }
    public BigInteger GetCurrentIap() { return _iap; }
    public BigInteger GetCurrentPoint() { return _point; }

    public void SetCurrentGold(BigInteger gold) {
        _gold = gold;
        // With no subscribers the value is only stored.
        if(_eventTextGold != null) {
            _eventTextGold(_gold.ToUnitString());
        }
    }

    public void SetCurrentIap(BigInteger iap) {
        _iap = iap;
        if(_eventTextIap != null) {
            _eventTextIap(_iap.ToUnitString());
        }
    }

    public void SetCurrentPoint(BigInteger point) {
        _point = point;
        if(_eventTextPoint != null) {
            _eventTextPoint(_point.ToUnitString());
        }
    }

    public void AddGold(BigInteger gold) {
        SetCurrentGold(_gold + gold);
        // Gold added here is also reported to SystemManager; SetCurrentGold and UseGold do not
        // report anything to it.
        Singleton<SystemManager>.Instance.AddGold(gold);
    }

    public void AddIap(BigInteger iap) {
        SetCurrentIap(_iap + iap);
    }

    //! @return 足りない時はfalse（何も変わらない）
    public bool UseGold(BigInteger gold) {
        // An exact balance is enough: with 100 gold, UseGold(100) leaves 0 and returns true, while
        // UseGold(101) returns false.
        if(_gold < gold) {
            return false;
        }
        SetCurrentGold(_gold - gold);
        return true;
    }

    public bool UseIap(BigInteger iap) {
        if(_iap < iap) {
            return false;
        }
        SetCurrentIap(_iap - iap);
        return true;
    }

    public bool UsePoint(BigInteger point) {
        if(_point < point) {
            return false;
        }
        SetCurrentPoint(_point - point);
        return true;
    }

    // Replay gold

    //! 前回のセーブから今までの秒数
    public long GetSaveTimeGap() {
        // Integer division drops any partial second, and a save time later than now gives a
        // negative gap.
        return (Now() - _saveTime) / Define.THOUSAND;
    }

    //! 留守中に仲間が倒した敵のゴールドを計算する
    //! @note 仲間のDPS x 留守の秒数 / 今の敵のHP = 倒した数
    //! @return void
    public void SetReplayGold() {
        Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
        long gap = GetSaveTimeGap();
        // Nothing is added without a boss, at zero boss HP (which also keeps the division below
        // from dividing by zero), or when no time has passed.
        if(boss != null && boss.GetHp() > 0 && gap > 0) {
            // Worked example: minion DPS 50, gap 120 s and boss HP 1000 give 6000 / 1000 = 6
            // kills; BigInteger division truncates, so HP 1999 would give 3.
            BigInteger kill = Singleton<ObjectManager>.Instance.GetCurrentMinionDps() * gap / boss.GetHp();
            // With a stage gold of 30 the example adds 180, and the sum keeps growing over calls
            // until ReceiveReplayGold pays it out.
            _replayGold += kill * Singleton<StageManager>.Instance.GetCurrentGold();
        }
    }

    public BigInteger GetReplayGold() {
        return _replayGold;
    }

    public void ReceiveReplayGold() {
        // Paid through AddGold so the gold event and SystemManager see it, then cleared so the
        // same amount is paid only once.
        AddGold(_replayGold);
        _replayGold = 0;
    }

    // Flags

    public bool IsSocial() { return _social; }
    public void SetSocial(bool social) { _social = social; }
    public void SetBlockAd(bool blockAd) { _blockAd = blockAd; }
    public void SetNotification(bool notification) { _notification = notification; }

    public BigInteger GetCurrentTabCount() { return _tabCount; }
    public void SetCurrentTabCount(BigInteger count) { _tabCount = count; }
    public void AddCurrentAfforestTabCount() { _afforestTabCount++; }

    //! 広告を消していなければ開始時に広告を見せる
    //! @return void
    public void ShowStartAD() {
        if(_blockAd == false && Singleton<AdvertisementManager>.Instance.ReadyVideo()) {
            AdvertisementManager.Finished = null;
            Singleton<AdvertisementManager>.Instance.ShowVideo();
        }
    }

    //! セーブを消して最初からやり直す
    //! @return void
    public void ResetGame() {
        // An empty file makes the next Load start a new game, since empty text yields no root.
        Singleton<FileManager>.Instance.WriteStringToFile(string.Empty, _fileName);
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneName.Reloading);
    }

    // Save / Load

    //! 一行のXMLを作ってファイルに書く
    //! @return 書いたXML（クラウド用）
    public string Save() {
        // Stamped before writing, so the saved save_time and every later gap count from this save.
        _saveTime = Now();

        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("account");
        document.AppendChild(root);

        root.SetAttribute("gold", _gold.ToString());
        root.SetAttribute("iap", _iap.ToString());
        root.SetAttribute("point", _point.ToString());
        root.SetAttribute("replay_gold", _replayGold.ToString());
        root.SetAttribute("tab", _tabCount.ToString());
        root.SetAttribute("afforest_tab", _afforestTabCount.ToString());
        root.SetAttribute("save_time", Convert.ToString(_saveTime));
        // Convert.ToString writes bools as True or False, which Convert.ToBoolean reads back in
        // Load.
        root.SetAttribute("social", Convert.ToString(_social));
        root.SetAttribute("block_ad", Convert.ToString(_blockAd));
        root.SetAttribute("notification", Convert.ToString(_notification));

        // These three managers write onto the account element itself; the last three return
        // elements that Load looks up again as the stage, afforest and achievement children.
        Singleton<SystemManager>.Instance.Save(document, root);
        Singleton<HeroManager>.Instance.Save(document, root);
        Singleton<MinionManager>.Instance.Save(document, root);
        root.AppendChild(Singleton<StageManager>.Instance.Save(document));
        root.AppendChild(Singleton<AfforestManager>.Instance.Save(document));
        root.AppendChild(Singleton<AchievementManager>.Instance.Save(document));

        string xml = document.OuterXml;
        Singleton<FileManager>.Instance.WriteStringToFile(xml, _fileName);
        return xml;
    }

    //! クラウドのデータをセーブファイルにする
    //! @return void
    public void FileSave(string data) {
        // The text is written unchanged and is parsed only on the next Load.
        Singleton<FileManager>.Instance.WriteStringToFile(data, _fileName);
    }

    private static string GetAttribute(XmlNode node, string name, string defaultValue) {
        XmlNode attribute = node.Attributes.GetNamedItem(name);
        // A missing attribute yields the given default, so a save without some of the attributes
        // still loads.
        return attribute != null ? attribute.Value : defaultValue;
    }

    //! セーブファイルを読む（空なら新しいゲーム）
    //! @return void
    public void Load() {
        string xml = Singleton<FileManager>.Instance.ReadStringFromFile(_fileName);
        XmlNode root = null;
        if(string.IsNullOrEmpty(xml) == false) {
            XmlDocument document = new XmlDocument();
            // LoadXml throws on text that is not well-formed XML; only empty text, or a document
            // with no account element, counts as a new game.
            document.LoadXml(xml);
            root = document.SelectSingleNode("account");
        }
        if(root == null) {
            // 新しいゲーム：ボスを倒した数も最初から
            Singleton<StageManager>.Instance.Load(null);
            // Returns with every other field keeping its current value, such as those set by
            // Intialize.
            return;
        }

        _gold = BigInteger.Parse(GetAttribute(root, "gold", "0"));
        _iap = BigInteger.Parse(GetAttribute(root, "iap", "0"));
        _point = BigInteger.Parse(GetAttribute(root, "point", "0"));
        _replayGold = BigInteger.Parse(GetAttribute(root, "replay_gold", "0"));
        _tabCount = BigInteger.Parse(GetAttribute(root, "tab", "0"));
        _afforestTabCount = BigInteger.Parse(GetAttribute(root, "afforest_tab", "0"));
        // A missing save_time defaults to now, so the time away comes out as zero.
        _saveTime = Convert.ToInt64(GetAttribute(root, "save_time", Convert.ToString(Now())));
        _social = Convert.ToBoolean(GetAttribute(root, "social", "False"));
        _blockAd = Convert.ToBoolean(GetAttribute(root, "block_ad", "False"));
        _notification = Convert.ToBoolean(GetAttribute(root, "notification", "True"));

        Singleton<SystemManager>.Instance.Load(root);

        // A missing stage element passes null, which is the same call a new game makes; missing
        // afforest and achievement elements skip their loads.
        Singleton<StageManager>.Instance.Load(root.SelectSingleNode("stage"));

        XmlNode node = root.SelectSingleNode("afforest");
        if(node != null) {
            Singleton<AfforestManager>.Instance.Load(node);
        }
        node = root.SelectSingleNode("achievement");
        if(node != null) {
            Singleton<AchievementManager>.Instance.Load(node);
        }

        // GetSaveTimeGap()を使うので_saveTimeの後
        Singleton<HeroManager>.Instance.Load(root);
        Singleton<MinionManager>.Instance.Load(root);
    }
}
