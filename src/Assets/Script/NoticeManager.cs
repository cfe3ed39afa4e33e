using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

//! @class NoticeManager
//! @brief
//! 通知機能となるクラス
public class NoticeManager : Singleton<NoticeManager> {

    //! @class NoticeData
    //! @brief
    //! 通知一件分のデータ
    private class NoticeData {
        public string _title = string.Empty;    //!< String 通知のタイトル
        public string _info  = string.Empty;    //!< String 通知で使われる文面
    }

    //! NoticePanel
    //! @note
    //! 通知機能で使われるパネル
    private NoticeUI             _noticeUI;
    //! @note
    //! 表示待ちの通知のリスト
    private List<NoticeData>     _dataList = new List<NoticeData>();

    //! Event function Awake, DontDestroyOnLoad
    //! @return void
    private void Awake() {
        DontDestroyOnLoad (gameObject);
    }

    //! 初期化処理
    //! @return void
    public void Initialize() {
        _dataList.Clear();
        _noticeUI = FindObjectOfType(typeof(NoticeUI)) as NoticeUI;
        if(_noticeUI == null) {
            if(GameManager.DEBUG == true) {
                Debug.LogError("Can not find notice ui");
            }
        }
    }

    //! 溜まった通知を一件ずつ表示する
    //! @return void
    private void Update() {
        if(_dataList.Count > 0) {
            if(_noticeUI != null) {
                _noticeUI.SetText(_dataList[0]._title, _dataList[0]._info);
            }
            _dataList.RemoveAt(0);
        }
    }

    //! 通知を溜める
    //! @note
    //! 通知が増えていく度に文面を追加
    //! @param title 通知のタイトル
    //! @param info  通知の文面
    public void AddNotice(string title, string info) {
        if(GameManager.LEAK == true) {
            // We have no notice
            return;
        }

        NoticeData data = new NoticeData();

        data._title = title;
        data._info  = info;

        _dataList.Add(data);
    }
}
