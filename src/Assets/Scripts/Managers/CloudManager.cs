/*
 * Sends save-game text to the platform's cloud store: Google Play saved state on Android, iCloud
 * key-value storage on iPhone, and nothing on other platforms. Initialize must run first so each
 * helper subscribes to its plugin's events and starts the connection. On iPhone, saving is refused
 * with a popup until the init callback reports success. Loads are asynchronous: LoadData installs
 * LoadResult as the helper's static one-shot OnLoadResult, the helper fires it from a plugin
 * event, and LoadResult passes the text on to the static one-shot Callback, which the caller must
 * set first. The shared LoadingUI is shown when a request starts and hidden when its result
 * arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class CloudManager : Singleton<CloudManager>
{
	public delegate void LoadedData(string data);
    /// <summary>
    /// One-shot receiver of loaded save text; LoadResult invokes it and then sets it to null, so
    /// callers must assign it before every LoadData.
    /// </summary>
    public static LoadedData Callback = null;

    [Serializable]
    public class iCloudHelper
    {
        public delegate void LoadDelegate(bool success, string data);
        /// <summary>
        /// Set to LoadResult by CloudManager.LoadData and cleared after its single invocation in
        /// OnCloudDataReceivedAction.
        /// </summary>
        public static iCloudHelper.LoadDelegate OnLoadResult;

        /// <summary>
        /// Becomes true only when the plugin reports a successful init; SaveData checks it before
        /// writing.
        /// </summary>
        private bool _init = false;
        /// <summary>
        /// The same key is used for writing in SetData and for reading in RequestDataForKey, so the
        /// two stay paired.
        /// </summary>
        public string _key = "pwa_sv";

        /// <summary>
        /// Handlers are subscribed before init() so that a result raised during init still reaches
        /// OnCloundInitAction.
        /// </summary>
        public void Initialize()
        {
            iCloudManager.OnCloudInitAction += OnCloundInitAction;
            iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
            iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;
            iCloudManager.Instance.init();
        }

        public bool IsIntialize()
        {
            return _init;
        }

        public void SetData(string data)
        {
            // The string is stored as UTF-8 bytes, and OnCloudDataReceivedAction decodes the bytes
            // with the same encoding.
            byte[] value = Encoding.UTF8.GetBytes(data);
            iCloudManager.Instance.setData(_key, value);
        }

        public void RequestDataForKey()
        {
            // The overlay stays up until OnCloudDataReceivedAction hides it.
            LoadingUI.Instance.SetActive(true);
            iCloudManager.Instance.requestDataForKey(_key);
        }

        void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)
        {
            foreach (iCloudData data in changedData)
            {
                if (GameManager.DEBUG)
                    Debug.Log("Cloud data with key:  " + data.key + " was chnaged");
            }
        }

        void OnCloundInitAction(bool success)
        {
            if (success)
            {
                _init = true;

                if (GameManager.DEBUG)
                    Debug.Log("iCloud Initialization Successed!");
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("iCloud Initialization Failed");
            }
        }

        void OnCloudDataReceivedAction(iCloudData data)
        {
            LoadingUI.Instance.SetActive(false);

            // Success needs both a waiting listener and a non-empty string value; any other reply,
            // including one that arrives with no listener set, shows the failure popup.
            if (OnLoadResult != null && data.stringValue.Length > 0)
            {
                if (OnLoadResult != null)
                {
                    OnLoadResult(true, Encoding.UTF8.GetString(data.bytesValue));
                    OnLoadResult = null;
                }
            }
            else
            {
                PopupManager.Instance.CreateMessagePoupup(
                StringManager.Instance.GetString("icloud_download_result_title"),
                StringManager.Instance.GetString("icloud_download_result_failed"));

                // The listener gets false with an empty string and is then cleared, so the next
                // load must set it again.
                if (OnLoadResult != null)
                {
                    OnLoadResult(false, string.Empty);
                    OnLoadResult = null;
                }
            }
        }

        void OnDestroy()
        {
            iCloudManager.OnCloudInitAction -= OnCloundInitAction;
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
        }
    }

    /// <summary>
    /// Wraps the Google Play saved-state plugin and uses state slot 0 for every load, save and
    /// delete; results come back through the static plugin events subscribed in Initialize.
    /// </summary>
    [Serializable]
    public class GoogleCloudHelper
    {
        public delegate void LoadDelegate(bool success, string data);
        public static GoogleCloudHelper.LoadDelegate OnLoadResult;

        public delegate void SaveDelegate(bool success);
        public static GoogleCloudHelper.SaveDelegate OnSaveResult = null;

        public void Initialize()
        {
            // Loaded, resolved and updated events all go to OnStateUpdated, which reports only
            // through OnSaveResult; OnLoadResult is fired only from OnAllLoaded.
            GoogleCloudManager.ActionAllStatesLoaded += OnAllLoaded;
            GoogleCloudManager.ActionStateLoaded += OnStateUpdated;
            GoogleCloudManager.ActionStateResolved += OnStateUpdated;
            GoogleCloudManager.ActionStateUpdated += OnStateUpdated;
            GoogleCloudManager.ActionStateConflict += OnStateConflict;

            GooglePlayConnection.instance.Connect();
        }

        public void LoadAllStates()
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud Load All");
            
            GoogleCloudManager.instance.loadAllStates();
        }

        public void LoadState()
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud Load");

            GoogleCloudManager.instance.loadState(0);
        }

        public void UpdateState(string data)
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud Save");

            // OnStateUpdated hides this again when the update result arrives.
            LoadingUI.Instance.SetActive(true);

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] btData = encoding.GetBytes(data);
            GoogleCloudManager.instance.updateState(0, btData);
        }

        public void DeleteState()
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud Delete");

            GoogleCloudManager.instance.deleteState(0);
            // Removing the handler before adding it keeps a single OnStateDeleted registration
            // however many times DeleteState is called.
            GoogleCloudManager.ActionStateDeleted -= OnStateDeleted;
            GoogleCloudManager.ActionStateDeleted += OnStateDeleted;
        }

        void OnStateConflict(GoogleCloudResult result)
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud State Conflict : " + result.message);

            // Conflicts are settled without asking the player, using the data and version carried
            // in the result.
            GoogleCloudManager.instance.resolveState(result.stateKey, result.stateData, result.resolvedVersion);
        }

        void OnStateUpdated(GoogleCloudResult result)
        {
            // Both branches hide the overlay, fire OnSaveResult once with the outcome, and then
            // clear it.
            if (result.isSuccess)
            {
                LoadingUI.Instance.SetActive(false);

                if (GameManager.DEBUG)
                    Debug.Log("Google Cloud Update Successed");

                if (OnSaveResult != null)
                {
                    OnSaveResult(true);
                    OnSaveResult = null;
                }
            }
            else
            {
                LoadingUI.Instance.SetActive(false);

                if (GameManager.DEBUG)
                    Debug.Log("Google Cloud Update Failed");

                if (OnSaveResult != null)
                {
                    OnSaveResult(false);
                    OnSaveResult = null;
                }
            }
        }

        void OnAllLoaded(GoogleCloudResult result)
        {
            if (result.isSuccess)
            {
                if (GameManager.DEBUG)
                    Debug.Log("Google Cloud Load Successed");

                LoadingUI.Instance.SetActive(false);

                if (OnLoadResult != null)
                {
                    OnLoadResult(true, result.stateDataString);
                    OnLoadResult = null;
                }
            }
            else
            {
                if (GameManager.DEBUG)
                    Debug.Log("Google Cloud Update Failed");

                LoadingUI.Instance.SetActive(false);

                // The failure popup shows the plugin's own message text.
                PopupManager.Instance.CreateMessagePoupup(
                    StringManager.Instance.GetString("load_cloud_failed_title"),
                    result.message);

                if (OnLoadResult != null)
                {
                    // On failure the listener still receives result.stateDataString, not an empty
                    // string.
                    OnLoadResult(false, result.stateDataString);
                    OnLoadResult = null;
                }
            }
        }

        void OnStateDeleted(GoogleCloudResult result)
        {
            if (GameManager.DEBUG)
                Debug.Log("Google Cloud Delete Successed");
        }
    }

	public iCloudHelper _iCloudHelper = new iCloudHelper();

    public GoogleCloudHelper _googleCloudHelper = new GoogleCloudHelper();

	/// <summary>
	/// Keeps this manager alive across scene loads.
	/// </summary>
	void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

	/// <summary>
	/// Platforms other than Android and iPhone get no cloud helper, and on them SaveData and
	/// LoadData do nothing.
	/// </summary>
	public void Initialize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _googleCloudHelper.Initialize();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _iCloudHelper.Initialize();
        }
    }

    public void SaveData(string data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _googleCloudHelper.UpdateState(data);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Writes are refused until the iCloud init callback has succeeded. The success popup
            // appears as soon as the data is handed to the plugin, with no confirmation awaited.
            if (_iCloudHelper.IsIntialize())
            {
                _iCloudHelper.SetData(data);

                PopupManager.Instance.CreateMessagePoupup(
                    StringManager.Instance.GetString("cloud_upload_result_title"),
                    StringManager.Instance.GetString("cloud_upload_result_success"));
            }
            else
            {
                PopupManager.Instance.CreateMessagePoupup(
                    StringManager.Instance.GetString("icloud_not_init_title"),
                    StringManager.Instance.GetString("icloud_not_init_message"));
            }
        }
    }

    public void LoadData()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The static listener is assigned before the request so that the reply finds it.
            GoogleCloudHelper.OnLoadResult = LoadResult;
            _googleCloudHelper.LoadState();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            iCloudHelper.OnLoadResult = LoadResult;
            _iCloudHelper.RequestDataForKey();
        }
    }

    /// <summary>
    /// Data is forwarded whatever the success flag. On failure Callback receives an empty string
    /// from iCloud or the plugin's stateDataString from Google, and Callback is then cleared.
    /// </summary>
    void LoadResult(bool success, string data)
    {
        Singleton<LoadingUI>.Instance.SetActive(false);

        if (Callback != null)
        {
            Callback(data);
            Callback = null;
        }
    }
}
