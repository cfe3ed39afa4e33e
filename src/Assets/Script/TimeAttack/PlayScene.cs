/*
 * Boots the play scene and runs its ongoing loops. Start initializes the touch handlers, managers,
 * music, saved data and UI in a fixed order, then starts coroutines for periodic garbage
 * collection and auto-save. The end of a touch either catches an active fairy or counts as a tap
 * attack that advances several counters. Stage changes may open the in-game ad popup, and pausing
 * the app saves the account.
 */
using UnityEngine;
using System.Collections;

public class PlayScene : MonoBehaviour
{
    /// <summary>
    /// Auto-save interval in seconds, which is five minutes.
    /// </summary>
    private const float _saveTime = 300f;

    public FoldUI _foldUI;
    public PartsUI _partsUI;
    public ResourceUI _resourceUI;
    public IngameUI _ingameUI;
    public FairyUI _fairyUI;
    public IngameADUI _ingameADUI;

    private TouchEvent _touch;

    private void Awake()
    {

    }

    private void Start()
    {
        Initialize();
        
        StartCoroutine(OnGarbageCollection());
    }

    private IEnumerator OnGarbageCollection()
    {
        while (true)
        {
            // Forces a full collection every 30th frame, which at 60 fps is twice a second.
            if (Time.frameCount % 30 == 0)
            {
                System.GC.Collect();
            }

            yield return null;
        }
    }

    /// <summary>
    /// The wait comes first, so the first save happens one interval after Start rather than
    /// immediately.
    /// </summary>
    private IEnumerator AutoSave()
    {
        while (true)
        {
            yield return new WaitForSeconds(_saveTime);

            Singleton<AccountManager>.Instance.Save();
        }
    }

    /// <summary>
    /// The order matters: managers are initialized before their saved data is loaded, and the UI
    /// panels are initialized only after all five loads.
    /// </summary>
    private void Initialize()
    {
        _touch = GetComponent<TouchEvent>();
        _touch._touchBeginEvent += TouchBegin;
        _touch._touchMoveEvent += TouchMove;
        _touch._touchEndEvent += TouchEnd;

        InitManager();
        PlayBGM();

        Singleton<AccountManager>.Instance.Load();
        Singleton<ObjectManager>.Instance.Load();
        Singleton<ServerManager>.Instance.InitUI();
        Singleton<StageManager>.Instance.LoadStage();
        Singleton<BillManager>.Instance.LoadPurchaseData();

        InitUI();
        // Subscribed after LoadStage and InitUI, so stage changes made while loading do not reach
        // ShowAD.
        Singleton<StageManager>.Instance._changeEvent += ShowAD;

        Singleton<AccountManager>.Instance.SetReplayGold();

        if (Singleton<AccountManager>.Instance.IsSocial())
        {
            // The callback is set before Connect, so the connection result is delivered to
            // SocialConnectResult.
            SocialManager.OnConnectResult = SocialConnectResult;
            Singleton<SocialManager>.Instance.Connect();
        }

        Singleton<AccountManager>.Instance.ShowStartAD();

        Singleton<AdbrixManager>.Instance.SetNewUserSession("02_GameLoadingCompleted");

        // A daily snapshot of progress is sent only when CheckNewDay reports a new day.
        if (Singleton<SystemManager>.Instance.CheckNewDay())
        {
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Snapshot_MinionLevel", Singleton<MinionManager>.Instance.GetLevel(1).ToString());
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Snapshot_MinionReborn", Singleton<MinionManager>.Instance.GetReborn(1).ToString());
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Snapshot_HeroLevel", Singleton<HeroManager>.Instance.GetLevel().ToString());
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Snapshot_HeroReborn", Singleton<SystemManager>.Instance.GetReborn().ToString());
            Singleton<AdbrixManager>.Instance.SetInAppActivity("Snapshot_Artifcat", System.Convert.ToString(Singleton<HeroManager>.Instance.GetArtifact().GetCount()));
        }

        // Auto-save starts last, once loading has finished.
        StartCoroutine(AutoSave());
    }

    private void SocialConnectResult(bool success)
    {
    }

    /// <summary>
    /// Unsubscribes the three touch handlers and drops the reference.
    /// </summary>
    private void Destroy()
    {
        if (_touch != null)
        {
            _touch._touchBeginEvent -= TouchBegin;
            _touch._touchMoveEvent -=TouchMove;
            _touch._touchEndEvent -= TouchEnd;
            _touch = null;
        }
    }

    private void InitManager()
    {
        Singleton<AccountManager>.Instance.Intialize();
        Singleton<HeroManager>.Instance.Initialize();
        Singleton<MinionManager>.Instance.Initialize();
        Singleton<ComboManager>.Instance.Initialize();
        Singleton<StageManager>.Instance.Initialize();
        Singleton<NoticeManager>.Instance.Initialize();
        Singleton<SoundManager>.Instance.Initialize();
        Singleton<ObjectManager>.Instance.InitTransform();
    }

    private void InitUI()
    {
        if (_partsUI != null)
        {
            _partsUI.Initialize();
        }
        if (_resourceUI != null)
        {
            _resourceUI.Initialize();
        }
        if (_ingameUI != null)
        {
            _ingameUI.Initialize();
        }
        if (_foldUI != null)
        {
            _foldUI.Initialize();
        }
    }

    private void PlayBGM()
    {
        Singleton<SoundManager>.Instance.PlayBGM("bgm");
    }

    private void StopBGM()
    {
        Singleton<SoundManager>.Instance.StopBGM();
    }

    private void OnDestroy()
    {
        StopBGM();
    }

    /// <summary>
    /// Saves only when the app goes to the background; nothing runs on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            Singleton<AccountManager>.Instance.Save();
            System.GC.Collect();
        }
    }

    private void TouchBegin(Vector2[] touches)
    {
    }

    private void TouchMove(Vector2[] touches)
    {
    }

    /// <summary>
    /// A touch on an active, touchable fairy is used up: it hides the fairy, counts it and opens
    /// the fairy panel. The early return means that touch does not also attack.
    /// </summary>
    private void TouchEnd(Vector2[] touches)
    {
        if(touches.Length > 0)
        {
            Fairy fairy = Singleton<ObjectManager>.Instance.GetFairyScript();
            if (fairy != null && fairy.IsActive() && fairy.IsTouchable())
            {
                fairy.gameObject.SetActive(false);
                Singleton<SystemManager>.Instance.AddFairy();
                _fairyUI.gameObject.SetActive(true);
                return;
            }
            Attack(true);
        }
    }

    /// <summary>
    /// Opens the popup only when it is not already active and the Adventure rate check passes.
    /// SetActive comes first, so the popup object is active when Activate runs.
    /// </summary>
    private void ShowAD()
    {
        if (_ingameADUI != null && !_ingameADUI.IsActivate() && Singleton<DataManager>.Instance.CheckAdvertismentRate(GameData.Advertisement.Type.Adventure))
        {
            _ingameADUI.gameObject.SetActive(true);
            _ingameADUI.Activate();
        }
    }

    /// <summary>
    /// player.Tab runs on every call, but the tab counters, the afforest point and the combo
    /// advance only for attacks that come from a touch.
    /// </summary>
    private void Attack(bool touch)
    {
        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        if(player != null)
        {
            player.Tab(true);

            if(touch)
            {
                Singleton<SystemManager>.Instance.AddTab();
                Singleton<AccountManager>.Instance.SetCurrentTabCount(Singleton<AccountManager>.Instance.GetCurrentTabCount() + 1);
                Singleton<AccountManager>.Instance.AddCurrentAfforestTabCount();
                Singleton<AfforestManager>.Instance.AddPoint(GameData.Afforest.Type.Tab);
                Singleton<ComboManager>.Instance.TabEvent();
            }
        }
    }
}
