/*
 * Gathers the app's startup setup in one place. It defines shared constant limits and a file
 * helper that saves and loads a single text line in a folder chosen by platform. A manager object
 * keeps itself across scene loads, sets the resolution, frame rate and sleep timeout, and reports
 * app activation to Facebook on launch and again on every resume. On Android it checks each frame
 * for the Escape key to show an exit UI. The static DEBUG flag turns on extra logging, Facebook
 * logging and an FPS display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Holds only compile-time constants and has no instance members.
/// </summary>
public class Define
{
    public const int EFFECT_MAX = 200;
    public const int WEAPON_MAX = 100;
    public const int COIN_MAX = 300;

    public const int UNIT_SLOT_MAX = 6;
    public const int UNIT_LEVEL_MAX = 10;
    public const int UNIT_UPGRADE_MAX = 1000;
    public const int ARTIFACT_UPGRADE_MAX = 10;

    public const int STAGE_MAX = 10;
    public const int AREA_MAX = 10;
    public const int ACHIEVEMENT_LEVEL_MAX = 6;

    public const int THOUSAND = 1000;
    public const int SIXTY = 60;
    public const int TWENTY_FOUR = 24;
}

public class FileManager : Singleton<FileManager>
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void WriteStringToFile(string data, string fileName)
    {
        string file = PathForDocumentsFile(fileName);
        if (GameManager.DEBUG)
            Debug.Log("File Path : " + file);

        // FileMode.Create truncates an existing file, so every call replaces the whole previous
        // content.
        FileStream fileStream = new FileStream(file, FileMode.Create, FileAccess.Write);
        StreamWriter streamWriter = new StreamWriter(fileStream);

        // ReadStringFromFile reads back only the first line, so data containing line breaks comes
        // back cut at the first one.
        streamWriter.WriteLine(data);

        streamWriter.Close();
        fileStream.Close();
    }

    public string ReadStringFromFile(string fileName)
    {
        string file = PathForDocumentsFile(fileName);
        if (GameManager.DEBUG)
            Debug.Log("File Path : " + file);

        // A missing file yields an empty string, the same result as a file whose first line is
        // empty.
        if (File.Exists(file))
        {
            FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            StreamReader streamReader = new StreamReader(fileStream);

            // For a completely empty file ReadLine returns null rather than an empty string.
            string returnStr = streamReader.ReadLine();

            streamReader.Close();
            fileStream.Close();
            return returnStr;
        }

        return string.Empty;
    }

    string PathForDocumentsFile(string fileName)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.persistentDataPath;
            // Drops the last segment of persistentDataPath, so "/x/y/files" becomes "/x/y".
            path = path.Substring(0, path.LastIndexOf('/'));
            // Only iOS adds a "Documents" folder under that parent directory.
            return Path.Combine(Path.Combine(path, "Documents"), fileName);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, fileName);
        }
        else
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, fileName);
        }
    }
}

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Both flags default to false and are public fields; the DEBUG and LEAK properties are
    /// read-only views of them.
    /// </summary>
    public static bool _leak = false;

    public static bool _debug = false;
    public static bool DEBUG
    {
        get
        {
            return _debug;
        }
    }

    public static bool LEAK
    {
        get
        {
            return _leak;
        }
    }

    // 해상도
    public int _screenWidth = 640;
    public int _screenHeight = 960;


    public void ResetScreen()
    {
        Resolution[] _set_resolution = Screen.resolutions;
        foreach (Resolution res in _set_resolution)
        {
            Debug.Log(Convert.ToString(res.width) + "x" + Convert.ToString(res.height));
        }

        if (_set_resolution.Length > 0)
        {
            // Applies the last listed resolution in fullscreen.
            Screen.SetResolution(_set_resolution[_set_resolution.Length - 1].width, _set_resolution[_set_resolution.Length - 1].height, true);
        }
        else
        {
            //width를 먼저 정하고 
            int fixedWidth = _screenWidth;
            // Keeps the current aspect ratio. For a 1080x1920 screen: 640 * (1920/1080) = 1137.78,
            // which Convert.ToInt32 rounds to 1138.
            int fixedHeight = Convert.ToInt32(fixedWidth * ((float)Screen.height / (float)Screen.width));
            Screen.SetResolution(fixedWidth, fixedHeight, true);
        }
    }
    


    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        ResetScreen();

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        FacebookAppEvent();

        // Leak checking here only writes a log line.
        if (LEAK && DEBUG)
        {
            Debug.Log("Memory Leak Checking...");
        }

        if (DEBUG)
        {
            this.gameObject.AddComponent<FPSDisplay>();
        }
    }

    private void FacebookAppEvent()
    {
        // Toggle the state of the FacebookSettings
        if (GameManager.DEBUG)
            FacebookSettings.Logging = true;
        else
            FacebookSettings.Logging = false;
        

        // If the SDK is already initialized, activation is reported at once. Otherwise it is
        // reported from the Init callback, after initialization finishes.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            //Handle FB.Init
            FB.Init(delegate ()
            {
                FB.ActivateApp();
            });
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming, so activation is reported again.
        if (!pauseStatus)
        {
            //app resume
            FacebookAppEvent();
        }
    }

    IEnumerator BackKey()
    {
        // The platform is checked before every frame. On other platforms the loop never runs, and
        // the coroutine ends at once.
        while (Application.platform == RuntimePlatform.Android)
        {
            // GetKey stays true while the key is held, so SetActive(true) repeats on each of those
            // frames.
            if (Input.GetKey(KeyCode.Escape))
            {
                ExitUI.Instance.SetActive(true);
            }

            yield return null;
        }
    }

    void Start()
    {
        StartCoroutine(BackKey());
    }
}
