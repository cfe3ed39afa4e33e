/*
 * Connects the game to Google Play Games on Android and to Game Center on iOS through one
 * persistent object. Each public call picks a platform helper by Application.platform, and on any
 * other platform the calls do nothing and IsConnected returns false. The helpers subscribe to
 * plugin events in Initialize, and the connect and load results arrive through those events, so
 * Initialize has to run before Connect or LoadSavedGames. A helper reports back by invoking its
 * own static hook, which SocialManager points at ConnectResult or LoadResult; those then fire the
 * caller's static delegate once and clear it. The shared loading overlay marks pending work, and
 * failures appear as message popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SocialManager : Singleton<SocialManager>
{
    //---------------------------------------------------------------------------------------
    public delegate void ConnectDelegate(bool success);
    /// <summary>
    /// Callers assign these before calling Connect or LoadSavedGames. They are static and hold a
    /// single listener, so a second assignment replaces the first, and ConnectResult and LoadResult
    /// clear them after calling them once.
    /// </summary>
    public delegate void LoadDelegate(string data);
    public static LoadDelegate OnLoadResult;
    public static ConnectDelegate OnConnectResult;
    //---------------------------------------------------------------------------------------
    private GooglePlayHelper _googlePlayHelper = new GooglePlayHelper();
    /// <summary>
    /// Both helpers are built when the field is initialized on every platform, but only the one
    /// that matches the running platform is ever called.
    /// </summary>
    private GameCenterHelper _gameCenterHelper = new GameCenterHelper();
    //---------------------------------------------------------------------------------------
    private void Awake()
    {
        // Keeps this object across scene loads, so plugin callbacks that arrive after a scene
        // change still reach the helpers. OnDestroy below removes their subscriptions, and
        // destroying this object early would cut off pending results.
        DontDestroyOnLoad(gameObject);
    }
    //---------------------------------------------------------------------------------------
    public void Initialize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The coroutine runs on this MonoBehaviour because the helper is a plain class. It
            // waits until the Google Play connection reaches the connected state and then requests
            // the achievement data once.
            _googlePlayHelper.Initialize();
            StartCoroutine(_googlePlayHelper.AchievementsUpdate());
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameCenterHelper.Initialize();
        }
    }
    //---------------------------------------------------------------------------------------
    private void OnDestroy()
    {
        // Removes the helpers' plugin event subscriptions when this object is destroyed. Each
        // helper first checks whether the plugin singletons still exist.
        if (Application.platform == RuntimePlatform.Android)
        {
            _googlePlayHelper.OnDestroy();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameCenterHelper.Destroy();
        }
    }
    //---------------------------------------------------------------------------------------
    public void Connect()
    {
        // When the player is already signed in, the result goes out synchronously through
        // ConnectResult, so the caller's delegate fires before Connect returns.
        if (IsConnected())
        {
            ConnectResult(true);
            return;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            // The helper's hook is pointed at ConnectResult on every attempt. On Android the hook
            // is invoked only when a connection succeeds. A failed connection shows a popup and
            // leaves SocialManager.OnConnectResult assigned.
            GooglePlayHelper.OnConnectResult = ConnectResult;
            _googlePlayHelper.Connect();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS, success is reported from the achievements-loaded handler. A failure in
            // authentication, signature retrieval or achievement loading reports false.
            GameCenterHelper.OnConnectResult = ConnectResult;
            _gameCenterHelper.Connect();
        }
    }
    public bool IsConnected()
    {
        // Android counts as connected when the connection state is connected, and iOS when a local
        // player object exists. Every other platform returns false, which turns the connected-only
        // methods below into no-ops.
        if (Application.platform == RuntimePlatform.Android)
            return _googlePlayHelper.IsConnected();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return _gameCenterHelper.IsConnected();
        return false;
    }
    //---------------------------------------------------------------------------------------
    public void IncreaseAchievement(string name, int value, int max)
    {
        // Updates made while signed out are dropped and are not queued for later.
        if (!IsConnected())
            return;
        // value is an absolute progress count, not a delta. Google Play turns it into a step
        // increment against the current steps and ignores max. Game Center turns it into a
        // percentage of max.
        if (Application.platform == RuntimePlatform.Android)
        {
            _googlePlayHelper.IncrementAchievement(name, value);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameCenterHelper.IncreaseAchievement(name, value, max);
        }
    }
    public void ShowAchievementUI()
    {
        // Unlike the other achievement calls, this one does not check IsConnected first.
        if (Application.platform == RuntimePlatform.Android)
        {
            _googlePlayHelper.ShowAchievementsUI();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameCenterHelper.ShowAchievementUI();
        }
    }
    //---------------------------------------------------------------------------------------
    public void CreateNewSnapshot(string data)
    {
        // Cloud saves exist only on Android. On iOS and on other platforms the data passed in is
        // not stored anywhere.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GameManager.DEBUG)
                Debug.Log("CreateNewSnapshot");
            // The snapshot description is the current local time, formatted as month/day/year and
            // 24-hour time, and the play time comes from SystemManager. The screenshot and the
            // upload both happen inside the coroutine after the current frame ends.
            StartCoroutine(_googlePlayHelper.MakeScreenshotAndSaveGameData("PlantsAttack", DateTime.Now.ToString("MM/dd/yyyy H:mm:ss"), data, Singleton<SystemManager>.Instance.GetTime()));
        }
    }
    public void LoadSavedGames()
    {
        // Loading runs only on Android. On other platforms the caller's OnLoadResult is never
        // invoked and no overlay is shown.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GameManager.DEBUG)
                Debug.Log("LoadSavedGames");
            // The helper's load handlers hide this overlay again on every success and failure
            // path.
            Singleton<LoadingUI>.Instance.SetActive(true);
            // Routes the helper's result into LoadResult. On a failure, or when no save exists,
            // the helper delivers an empty string, so callers should read an empty string as "no
            // data".
            GooglePlayHelper.OnLoadResult = LoadResult;
            if (GooglePlayHelper.OnLoadResult != null)
            {
                if (GameManager.DEBUG)
                    Debug.Log("GoogleCloud OnLoadResult Not NULL");
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("GoogleCloud OnLoadResult NULL");
            }
            // Starts the list request. The snapshot contents arrive later through
            // ActionGameSaveLoaded, which Initialize subscribed.
            _googlePlayHelper.LoadSavedGames();
        }
    }
    //---------------------------------------------------------------------------------------
    public void ResetAllAchievements()
    {
        // Resetting is skipped while signed out, the same way achievement increases are.
        if (!IsConnected())
            return;
        if (Application.platform == RuntimePlatform.Android)
        {
            _googlePlayHelper.ResetAllAchievements();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameCenterHelper.ResetAchievements();
        }
    }
    //---------------------------------------------------------------------------------------
    public void ConnectResult(bool success)
    {
        // This is public so that Connect can call it directly when the player is already signed
        // in. A result that arrives after the caller's delegate has been cleared, or before one
        // was set, is only logged.
        if (GameManager.DEBUG)
            Debug.Log("ConnectResult");
        if (OnConnectResult != null)
        {
            if (GameManager.DEBUG)
                Debug.Log("ConnectResult Delegate On");
            OnConnectResult(success);
            OnConnectResult = null;
        }
        else
        {
            if (GameManager.DEBUG)
                Debug.Log("ConnectResult Delegate Off");
        }
    }
    /// <summary>
    /// Receives either the snapshot's string data or an empty string, and passes it to the caller's
    /// delegate exactly once before clearing the delegate.
    /// </summary>
    public void LoadResult(string data)
    {
        if (OnLoadResult != null)
        {
            OnLoadResult(data);
            OnLoadResult = null;
        }
        else
        {
            if (GameManager.DEBUG)
                Debug.Log("Social OnLoadResult NULL");
        }
    }
    //---------------------------------------------------------------------------------------
    [Serializable]
    public class GooglePlayHelper
    {
        /// <summary>
        /// These static hooks are set by SocialManager. The connect hook is invoked on each
        /// successful connection result and is not cleared here. The load hook is cleared after
        /// each delivery.
        /// </summary>
        public delegate void ConnectResult(bool success);
        public delegate void LoadDelegate(string data);
        //------------------------------------------------------------	
        public static ConnectResult OnConnectResult;
        public static LoadDelegate OnLoadResult;
        //------------------------------------------------------------
        public GooglePlayHelper()
            {}                                 // Constructor
        //------------------------------------------------------------
        public void Initialize()
        {
            //----------------------------------------------------
            GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
            // ActionConnectionResultReceived gets two handlers. This one drives the connect
            // result, and OnConnectionResult, added below, only logs the code.
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
            //----------------------------------------------------
            GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
            GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
            // The account-list handler opens a dialog offering to sign in with the first device
            // account. It fires only after GetAccs asks for the list.
            GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
            //----------------------------------------------------
            GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResult;
            //----------------------------------------------------
            GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
            // The save-load and conflict handlers stay subscribed for the helper's whole lifetime.
            // In contrast, the saves-list and save-result handlers are added for each request and
            // remove themselves on their first callback.
            GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
        }
        //------------------------------------------------------------
        public IEnumerator AchievementsUpdate()
        {
            // Yields one frame at a time with no timeout. If the player never connects, the
            // coroutine keeps polling for as long as its host object lives.
            while (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
                yield return null;
            LoadAchievements();
        }
        //-----------------------------------------
        public void OnDestroy()
        {
            // The first block removes the connection handlers only if GooglePlayConnection still
            // exists. The second block is gated on GooglePlayManager and also removes the
            // saved-games handlers and the logging connection-result handler.
            if (!GooglePlayConnection.IsDestroyed)
            {
                GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
                GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
                GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
            }
            if (!GooglePlayManager.IsDestroyed)
            {    
                GooglePlayManager.ActionAchievementUpdated -= OnAchievementUpdated;
                GooglePlayManager.ActionAvailableDeviceAccountsLoaded -= ActionAvailableDeviceAccountsLoaded;
                GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;
                GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResult;
                GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
                GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
            }
        }
        //-----------------------------------------
        public void Connect()
        {
            // From a connected state this loads the OAuth token instead of reconnecting.
            // SocialManager.Connect never reaches this branch, because it returns early when
            // already connected.
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                //Load User Info
                if (GameManager.DEBUG) 
                    Debug.Log("Google Play Load Token");
                Singleton<LoadingUI>.Instance.SetActive(true);
                GooglePlayManager.Instance.LoadToken();
            }
            else if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING) 
            {
                //Connect
                if (GameManager.DEBUG) 
                    Debug.Log("Google Play Connect");
                // A new connection starts only when the state is neither connected nor connecting.
                // While an attempt is in progress the call just logs, so repeated calls do not
                // start a second attempt and do not raise the overlay.
                Singleton<LoadingUI>.Instance.SetActive(true);
                GooglePlayConnection.Instance.Connect();
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Google Play Connecting");
            }
        }
        public bool IsConnected()
        {
            return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        }
        public void Disconnect()
        {	// Disconnect
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Disconnect"); 
            // Disconnect is not reached from SocialManager. It asks the plugin to drop the
            // connection.
            GooglePlayConnection.Instance.Disconnect();
        }
        public void GetAccs()
        {	// Get Account
            if (GameManager.DEBUG) 
                Debug.Log("Google Play RetrieveDeviceGoogleAccounts");
            // Asks for the device's account list. The reply arrives in
            // ActionAvailableDeviceAccountsLoaded, which opens the sign-in dialog.
            GooglePlayManager.Instance.RetrieveDeviceGoogleAccounts();
        }
        //-----------------------------------------
        public void ShowAchievementsUI()
        {	// Show Achievement UI
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Show Achievement UI"); 
            GooglePlayManager.Instance.ShowAchievementsUI();
        }
        public void LoadAchievements()
        {	// Load Achievement Data
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Load Achievements");
            // The handler is added before the request is sent, so the reply always finds it.
            // OnAchievementsLoaded removes itself, so each call gets one callback.
            GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
            GooglePlayManager.Instance.LoadAchievements();
        }
        public void ReportAchievement(string achievementId)
        {	// Report Achievement : Unlock
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Report Achievement : " + achievementId);
            GooglePlayManager.Instance.UnlockAchievement (achievementId);
        }
        public void IncrementAchievement (string achievementId, int value)
        {	// Increase Achievement
            if (GameManager.DEBUG)
                Debug.Log("Google Play Increase Achievement : " + achievementId + "(" + Convert.ToString(value) + ")");
            // When the lookup returns null, the update is logged and dropped with no retry.
            GPAchievement achievement = GooglePlayManager.Instance.GetAchievement(achievementId);
            if (achievement != null)
            {
                // value is the target step count, so only the difference is sent. For example,
                // with CurrentSteps 3 and value 5, cnt is 2 and two steps are added. With value 3
                // or less, or with CurrentSteps already at TotalSteps, nothing is sent.
                int cnt = value - achievement.CurrentSteps;
                if (achievement.CurrentSteps < achievement.TotalSteps && cnt > 0)
                {
                    GooglePlayManager.Instance.IncrementAchievementById(achievementId, cnt);
                }
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("Google Play Increase Achievement Failed : " + achievementId + "(Already complete)");
                }
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Google Play Increase Achievement Failed : " + achievementId + "(Null exception)");
            }
        }
        public void RevealAchievement(string achievementId)
        {	// Reveal Achievement
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Reveal Achievement + " + achievementId);
            GooglePlayManager.Instance.RevealAchievement(achievementId);
        }
        public void ResetAchievement(string achievementId)
        {	// Reset Achievement
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Reset Achievement + " + achievementId); 
            GooglePlayManager.Instance.ResetAchievement(achievementId);
        }
        public void ResetAllAchievements()
        {	// Reset All Achievements
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Reset Achievements"); 
            GooglePlayManager.Instance.ResetAllAchievements();
        }
        //-----------------------------------------
        public void ClearDefaultAccount()
        {	// Clear Account
            if (GameManager.DEBUG) 
                Debug.Log("Google Play Clear Default Account");
            // Clears the account the plugin uses by default for sign-in. Nothing in SocialManager
            // calls this.
            GooglePlusAPI.Instance.ClearDefaultAccount();
        }
        /// <summary>
        /// Only logs the result code. The connect outcome itself is handled by
        /// ActionConnectionResultReceived.
        /// </summary>
        private void OnConnectionResult(GooglePlayConnectionResult result)
        {
            if (GameManager.DEBUG) 
                Debug.Log("OnConnectionResult");
            if (GameManager.DEBUG) 
                Debug.Log(result.code.ToString());
        }
        private void ActionConflict(GP_SnapshotConflict result)
        {
            if (GameManager.DEBUG) 
                Debug.Log("ActionConflict");
            if (GameManager.DEBUG) 
                Debug.Log("Conflict Detected: ");
            // The snapshot with the later modification timestamp wins, and on equal timestamps the
            // first snapshot of the conflict is kept. For example, timestamps 100 and 250 resolve
            // to the conflicting snapshot.
            GP_Snapshot original = result.Snapshot;
            GP_Snapshot unmerged = result.ConflictingSnapshot;
            GP_Snapshot resolvedSnapshot = original;   
            if (original.meta.LastModifiedTimestamp < unmerged.meta.LastModifiedTimestamp) 
                resolvedSnapshot = unmerged;   
            //To quickly resolve results selecting one with latest modified timestamp
            result.Resolve(resolvedSnapshot);   //sending request to Google Play Service
        }
        //-----------------------------------------
        public void LoadSavedGames()
        {	// Load Saved Game
            if (GameManager.DEBUG) 
                Debug.Log("LoadSavedGames");
            // Subscribed for this request only. The handler removes itself before looking at the
            // result, so the next call registers afresh.
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
            GooglePlaySavedGamesManager.instance.LoadAvailableSavedGames();
        }
        private void ActionAvailableGameSavesLoaded (GooglePlayResult res)
        {
            if (GameManager.DEBUG) 
                Debug.Log("ActionAvailableGameSavesLoaded");
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded-=ActionAvailableGameSavesLoaded;
            if (res.IsSucceeded)
            {
                // Only the first listed save is loaded, by its title. Its contents arrive later in
                // ActionGameSaveLoaded, which keeps the overlay up until then.
                if (GooglePlaySavedGamesManager.instance.AvailableGameSaves.Count>0) 
                {
                    if (GameManager.DEBUG) 
                        Debug.Log("ActionAvailableGameSavesLoaded : SUCCESSED");
                    GP_SnapshotMeta meta = GooglePlaySavedGamesManager.instance.AvailableGameSaves[0];
                    GooglePlaySavedGamesManager.instance.LoadSpanshotByName(meta.Title);
                }   
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("ActionAvailableGameSavesLoaded : NONE");
                    // An empty list and a failed listing end the same way: the overlay is hidden,
                    // a failure popup appears, and the load hook receives an empty string and is
                    // cleared.
                    Singleton<LoadingUI>.Instance.SetActive(false);
                    Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("cloud_download_result_title"), Singleton<StringManager>.Instance.GetString("cloud_download_result_failed"));
                    if (OnLoadResult != null)
                    {
                        OnLoadResult(string.Empty);
                        OnLoadResult = null;
                    }
                    else
                    {
                       if (GameManager.DEBUG)
                             Debug.Log("GoogleCloud OnLoadResult NULL");
                    }
                }           
            }
            else
            {
                if (GameManager.DEBUG) 
                    Debug.Log("ActionAvailableGameSavesLoaded : FAILED");
                Singleton<LoadingUI>.Instance.SetActive(false);
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("cloud_download_result_title"), Singleton<StringManager>.Instance.GetString("cloud_download_result_failed"));
                if (OnLoadResult != null)
                {
                    OnLoadResult(string.Empty);
                    OnLoadResult = null;
                }
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("GoogleCloud OnLoadResult NULL");
                }
            }
        }
        private void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
        {   
            if (GameManager.DEBUG) 
                Debug.Log("ActionGameSaveLoaded");
            // A snapshot with empty string data counts as a failure. That keeps an empty string
            // meaning "no data" on every path the caller can see.
            if (result != null && 
                result.IsSucceeded && result.Snapshot.stringData.Length > 0) 
            {	// Loaded
                if (GameManager.DEBUG) 
                    Debug.Log("ActionGameSaveLoaded : SUCCESSED");
                Singleton<LoadingUI>.Instance.SetActive(false);
                if (OnLoadResult != null)
                {
                    OnLoadResult(result.Snapshot.stringData);
                    OnLoadResult = null;
                }
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("GoogleCloud OnLoadResult NULL");
                }
            } 
            else
            {
                if (GameManager.DEBUG) 
                    Debug.Log("ActionGameSaveLoaded : FAILED");
                Singleton<LoadingUI>.Instance.SetActive(false);
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("cloud_download_result_title"), Singleton<StringManager>.Instance.GetString("cloud_download_result_failed"));
                if (OnLoadResult != null)
                {
                    OnLoadResult(string.Empty);
                    OnLoadResult = null;
                }
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("GoogleCloud OnLoadResult NULL");
                }
            }
        }
        public IEnumerator MakeScreenshotAndSaveGameData(string name, string description, string data, long playTime)
        {
            // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
            // ReadPixels reads from the current render target into the new texture, and Apply
            // uploads the result.
            yield return new WaitForEndOfFrame ();
            //Capturing ScreenShot
            int width = Screen.width;
            int hight = Screen.height;
            // The capture is the size of the screen, in RGB24, with no mipmaps.
            Texture2D Screenshot =  new Texture2D(width, hight, TextureFormat.RGB24, false);
            Screenshot.ReadPixels( new Rect(0f, 0f, width, hight), 0, 0);
            Screenshot.Apply();
            Singleton<LoadingUI>.Instance.SetActive(true);
            // Subscribed for each save and removed in ActionGameSaveResult. The overlay raised
            // just above stays up until that handler runs.
            GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
            GooglePlaySavedGamesManager.instance.CreateNewSnapshot(name, description, Screenshot, data, playTime);   //Creating New Saved Game
            // The texture is destroyed as soon as CreateNewSnapshot returns, so the plugin has to
            // take what it needs from it during that call.
            Destroy(Screenshot);
        }
        private void ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            // Removes itself first, so each save request has its own handler. Either way, the
            // overlay is hidden and an upload result popup is shown.
            GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
            Singleton<LoadingUI>.Instance.SetActive(false);
            if (result.IsSucceeded)
            {
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("cloud_upload_result_title"), Singleton<StringManager>.Instance.GetString("cloud_upload_result_success"));
            }
            else
            {
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("cloud_upload_result_title"), Singleton<StringManager>.Instance.GetString("cloud_upload_result_failed"));
            }
        }
        //-----------------------------------------
        private void OnAchievementsLoaded(GooglePlayResult result)
        {	// Load Achievements Complete
            // Removing the handler here pairs with the subscription in LoadAchievements, which
            // keeps every load request to a single callback.
            GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
            if (result.IsSucceeded)
            {
                if(GameManager.DEBUG) 
                    Debug.Log("OnAchievementsLoaded Successed");
                Singleton<LoadingUI>.Instance.SetActive(false);
            }
            else
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnAchievementsLoaded Failed");
                Singleton<LoadingUI>.Instance.SetActive(false);
                // The popup body is the plugin's own result message, under a localized error
                // title.
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("google_play_connect_error"), result.Message);
            }
        }
        private void OnAchievementUpdated(GP_AchievementResult result)
        { // Successed
            if (GameManager.DEBUG) 
                Debug.Log("Achievment Updated: Id: " + result.achievementId + "\n status: " + result.Message);
        }
        private void OnPlayerDisconnected()
        {	// DisConnected
            if (GameManager.DEBUG) 
                Debug.Log("Player Disconnected");
        }
        private void OnPlayerConnected()
        {	// Connected
            if (GameManager.DEBUG) 
                Debug.Log("Player Connected");
        }
        private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            // Only success invokes the connect hook, and it is not cleared here. Failure hides the
            // overlay and shows the result code in a popup.
            if (result.IsSuccess) 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("ActionConnectionResultReceived Successed");
                if (OnConnectResult != null)
                    OnConnectResult(true);

            } else 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("ActionConnectionResultReceived Failed : " + result.code.ToString());
                Singleton<LoadingUI>.Instance.SetActive(false);
                Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("google_play_connect_error"), result.code.ToString());
            }
        }
        private void ActionAvailableDeviceAccountsLoaded(List<string> accounts)
        {	// Got Account List
            string str = "Device contains following google accounts:\n";
            // The text is built from GooglePlayManager's stored account list, not from the
            // accounts argument.
            foreach (string a in GooglePlayManager.Instance.deviceGoogleAccountList)
            {
                str += a + "\n";
            }   
            AndroidDialog dialog = AndroidDialog.Create("Accounts Loaded", str, "Sign With Fitst one", "Do Nothing");
            dialog.ActionComplete += SighDialogComplete;
        }
        private void SighDialogComplete(AndroidDialogResult res)
        {	// Clicks Answer
            if (AndroidDialogResult.YES == res) 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("Google Play Connect With First one"); 
                // Choosing yes starts a connection with entry 0 of the stored account list. Any
                // other answer does nothing.
                GooglePlayConnection.Instance.Connect (GooglePlayManager.Instance.deviceGoogleAccountList[0]);
            }
        }
        private void ActionOAuthTokenLoaded(string token)
        {
            // Only logs the token stored on GooglePlayManager. The overlay raised by Connect is
            // not hidden here.
            if(GameManager.DEBUG) 
                Debug.Log("Google Play Load Token Complete : " + GooglePlayManager.Instance.loadedAuthToken);
        }
    }
    //---------------------------------------------------------------------------------------
    [Serializable]
    public class GameCenterHelper
    {
        /// <summary>
        /// This single static hook is set by SocialManager. Failures invoke it with false and clear
        /// it. Success, from OnAchievementsLoaded, invokes it with true and leaves it set.
        /// </summary>
        public delegate void ConnectResult(bool success);
        //------------------------------------------------------------	
        public static ConnectResult OnConnectResult;
        //------------------------------------------------------------
        public GameCenterHelper()
        {}                                 // Constructor
        //------------------------------------------------------------ 
        public void Initialize()
        {
            //	Register Achivements
            GameData.Achievement.Data[] data = Singleton<DataManager>.Instance.GetAchievementArray();
            // Registers the _apple id of each non-null entry before the event handlers are added.
            // Null slots in the array are skipped.
            for (int i = 0; i < data.Length; i++)
            {
                if (null != data[i])
                {
                    GameCenterManager.RegisterAchievement(data[i]._apple);
                }
            }
            GameCenterManager.OnAchievementsProgress += HandleOnAchievementsProgress;
            GameCenterManager.OnAchievementsReset += HandleOnAchievementsReset;
            GameCenterManager.OnAchievementsLoaded += OnAchievementsLoaded;
            GameCenterManager.OnScoreSubmitted += OnScoreSubmitted;
            GameCenterManager.OnLeadrboardInfoLoaded += OnLeadrboardInfoLoaded;
            // OnAuthFinished acts only on failures. On this path, success is signalled later by
            // OnAchievementsLoaded.
            GameCenterManager.OnAuthFinished += OnAuthFinished;
            //------------------------------------------------------------
        }
        //-----------------------------------------
        public void Destroy()
        {
            // Unsubscribes only when GameCenterManager reports itself initialized. Otherwise the
            // handlers are left attached.
            if (GameCenterManager.IsInitialized)
            {
                GameCenterManager.OnAchievementsProgress -= HandleOnAchievementsProgress;
                GameCenterManager.OnAchievementsReset -= HandleOnAchievementsReset;
                GameCenterManager.OnAchievementsLoaded -= OnAchievementsLoaded;
                GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;
                GameCenterManager.OnLeadrboardInfoLoaded -= OnLeadrboardInfoLoaded;
                GameCenterManager.OnAuthFinished -= OnAuthFinished;
            }
        }
        //-----------------------------------------
        public bool IsInitialized()
        {
            return GameCenterManager.IsInitialized;
        }
        //-----------------------------------------
        public bool IsConnected()
        {
            // Having a local player object is what counts as connected here. It is independent of
            // whether achievements have loaded.
            return null != GameCenterManager.Player;
        }
        public void Connect()
        {
            // The overlay goes up on both paths. It comes down in the auth, signature or
            // achievements-loaded handlers.
            Singleton<LoadingUI>.Instance.SetActive(true);
            if (IsInitialized())
            {
                // The signature handler is added after the request is sent, and it removes itself
                // only on success.
                GameCenterManager.RetrievePlayerSignature();
                GameCenterManager.OnPlayerSignatureRetrieveResult += OnPlayerSignatureRetrieveResult;
            }
            else
            {
                // When Game Center is not yet initialized, this starts Init. The outcome arrives
                // in OnAuthFinished on failure or in OnAchievementsLoaded.
                GameCenterManager.Init();
            }
        }
        //-----------------------------------------
        public void ShowAchievementUI()
        {	// Show Achievement UI
            GameCenterManager.ShowAchievements();
        }
        //-----------------------------------------
        public void ResetAchievements()
        {	//	Reset all achivements
            GameCenterManager.ResetAchievements();
        }
        //-----------------------------------------
        public void IncreaseAchievement(string achievementId, int value, int max)
        {	// Call after the achievement achieved
            // When the lookup returns null, the update is logged and dropped.
            GK_AchievementTemplate achievement = GameCenterManager.GetAchievement(achievementId);
            if (achievement != null)
            {
                // Progress is a percentage: value 3 with max 12 gives 25. It is submitted only if
                // the stored Progress is below that, so progress is never sent backwards. The
                // division is floating point, so max 0 gives infinity for a positive value and NaN
                // for zero; any comparison with NaN is false, so nothing is sent in that case.
                float per = value*100.0f/max;
                if (achievement.Progress < per)
                {
                    if (GameManager.DEBUG)
                        Debug.Log("Increase Achievement Send : " + achievementId + Convert.ToString(per));
                    GameCenterManager.SubmitAchievement(per, achievementId);
                }
                else
                {
                    if (GameManager.DEBUG)
                        Debug.Log("Increase Achievement Failed : " + achievementId + " already complete");
                }
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Increase Achievement Failed : null exception");
            }
        }
        //------------------------------------------------------------
        private void OnAuthFinished(ISN_Result res)
        {
            if (res.IsSucceeded) 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnAuthFinished : SUCCESS");
            } else 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnAuthFinished : FAILED");
                Singleton<LoadingUI>.Instance.SetActive(false);
                // The popup title is the error code prefixed with "Error-", and the body is the
                // plugin's description.
                Singleton<PopupManager>.Instance.CreateMessagePoupup ("Error-" + Convert.ToString(res.Error.Code), res.Error.Description);
                if (OnConnectResult != null)
                {
                    OnConnectResult(false);
                    OnConnectResult = null;
                }
                else
                {
                    if (GameManager.DEBUG) 
                        Debug.Log("OnAuthFinished : FAILED Delegate null");
                }
            }
            //---
        }
        private void OnPlayerSignatureRetrieveResult(GK_PlayerSignatureResult result)
        {
            if (result.IsSucceeded) 
            {
                if (GameManager.DEBUG) 
                    Debug.Log ("OnPlayerSignatureRetrieveResult Successed");
                // On success the handler only removes itself. The connect result is left to
                // OnAchievementsLoaded.
                GameCenterManager.OnPlayerSignatureRetrieveResult -= OnPlayerSignatureRetrieveResult;
            } else 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnPlayerSignatureRetrieveResult Failed");
                Singleton<LoadingUI>.Instance.SetActive(false);
                // A failure keeps this handler subscribed, hides the overlay and reports false
                // through the hook.
                Singleton<PopupManager>.Instance.CreateMessagePoupup ("Error-" + Convert.ToString(result.Error.Code), result.Error.Description);
                if (OnConnectResult != null) 
                {
                    OnConnectResult(false);
                    OnConnectResult = null;
                } else 
                {
                    if (GameManager.DEBUG) 
                        Debug.Log("OnPlayerSignatureRetrieveResult Failed : Delegate null");
                }
            }
        }
        private void OnAchievementsLoaded(ISN_Result result)
        {	// Load Achievements Complete
            if (result.IsSucceeded) 
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnAchievementsLoaded Successed");
                Singleton<LoadingUI>.Instance.SetActive(false);
                // Success leaves OnConnectResult set. SocialManager.ConnectResult clears its own
                // delegate, so a later repeat only logs there.
                if (OnConnectResult != null) 
                {
                    OnConnectResult(true);
                } else 
                {
                    if (GameManager.DEBUG) 
                        Debug.Log("OnAchievementsLoaded Successed : Delegate null");
                }
            }
            else
            {
                if (GameManager.DEBUG) 
                    Debug.Log("OnAchievementsLoaded Failed");
                Singleton<LoadingUI>.Instance.SetActive(false);
                // A failed load is reported like a failed sign-in: the overlay is hidden, a coded
                // error popup appears, and false goes out once.
                Singleton<PopupManager>.Instance.CreateMessagePoupup("Error-" + Convert.ToString(result.Error.Code), result.Error.Description);
                if (OnConnectResult != null) 
                {
                    OnConnectResult(false);
                    OnConnectResult = null;
                } else 
                {
                    if (GameManager.DEBUG) 
                        Debug.Log("OnAchievementsLoaded Failed : Delegate null");
                }
            }
        }
        public void HandleOnAchievementsReset(ISN_Result obj)
        {	// Reset Achievement
        }
        private void HandleOnAchievementsProgress(GK_AchievementProgressResult result)
        {
            // Logs the id and the new progress that Game Center reports after a submission.
            if (GameManager.DEBUG) 
                Debug.Log("Increase Achievement Complete : " + result.info.Id + Convert.ToString(result.info.Progress));
        }
        private void OnLeaderboardSetsInfoLoaded(ISN_Result res)
        {
        }
        private void OnLoaderboardsInfoLoaded(ISN_LoadSetLeaderboardsInfoResult res)
        {

        }
        private void OnScoreSubmitted(GK_LeaderboardResult result)
        {

        }
        private void OnLeadrboardInfoLoaded(GK_LeaderboardResult result)
        {


        }
        private void OnScoreSubmitted(ISN_Result result)
        {
            // Removes itself on its first callback.
            GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;
        }
    }
}
