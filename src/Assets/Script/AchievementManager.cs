/*
 * Keeps a running total per achievement type and, on each Add, reports that total to every
 * achievement entry of the type through SocialManager, using the entry's Apple id on iPhone and
 * its Google id everywhere else. Save writes the totals as attributes of one <achievement>
 * element, and Load clears them before reading that element back.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using GameData;

//! @class AchievementManager
//! @brief
//! 実績の種類ごとの累計を持ち、プラットフォームに送るクラス
public class AchievementManager : Singleton<AchievementManager> {

    //! 種類ごとの累計
    private Dictionary<Achievement.Type, int> _totalDic = new Dictionary<Achievement.Type, int>();

    //! Event function Awake, DontDestroyOnLoad
    //! @return void
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    //! 初期化処理
    //! @return void
    public void Initialize() {
        _totalDic.Clear();
    }

    //! 累計を加算して、その種類の実績すべてに送る
    //! @param type  実績の種類
    //! @param value 加算する値
    //! @return void
    public void Add(Achievement.Type type, int value) {
        // TryGetValue leaves total at 0 for a type not added yet, so a first Add(type, 3) stores
        // 3.
        int total = 0;
        _totalDic.TryGetValue(type, out total);
        total += value;
        _totalDic[type] = total;

        Achievement.Data[] dataArray = Singleton<DataManager>.Instance.GetAchievementArray();
        for(int i = 0; i < dataArray.Length; i++) {
            if(dataArray[i] != null && dataArray[i]._type == type) {
                string id = dataArray[i]._google;
                if(Application.platform == RuntimePlatform.IPhonePlayer) {
                    id = dataArray[i]._apple;
                }
                // The cumulative total is sent, not the increment just added, together with the
                // entry's own _value.
                Singleton<SocialManager>.Instance.IncreaseAchievement(id, total, dataArray[i]._value);
            }
        }
    }

    public XmlElement Save(XmlDocument xmlDocument) {
        XmlElement element = xmlDocument.CreateElement("achievement");
        foreach(KeyValuePair<Achievement.Type, int> pair in _totalDic) {
            element.SetAttribute(pair.Key.ToString(), Convert.ToString(pair.Value));
        }
        return element;
    }

    //! @param node Saveで書いた<achievement>
    public void Load(XmlNode node) {
        Initialize();
        foreach(XmlAttribute attribute in node.Attributes) {
            // Attribute names are the enum member names that Save wrote; a name that is not in
            // Achievement.Type makes Enum.Parse throw.
            Achievement.Type type = (Achievement.Type)Enum.Parse(typeof(Achievement.Type), attribute.Name);
            _totalDic[type] = Convert.ToInt32(attribute.Value);
        }
    }
}
