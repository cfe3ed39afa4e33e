/*
 * Builds a full-screen exit confirmation overlay at runtime; the overlay survives scene loads and
 * starts hidden. Start creates a screen-space overlay canvas, a dimming panel held in _topObject,
 * and an instance of the Exit prefab from Resources. It then fills the prefab's texts through
 * StringManager, wires its buttons, and moves the whole tree onto the EventCanvas layer. SetActive
 * shows or hides the panel; Exit saves the account before quitting, and Cancel hides the panel
 * again. SetActive has no effect until Start has built _topObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitUI : Singleton<ExitUI>
{
    /// <summary>
    /// Overlay canvases with a higher sorting order draw on top, so this value decides whether the
    /// dialog covers other canvases.
    /// </summary>
    public int _sortingOrder = 6;

    #region Private variable
    GameObject _topObject;
    #endregion

    #region MonoBehaviour override function
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        GameObject canvasObject = new GameObject("ExitCanvas", typeof(RectTransform));
        canvasObject.transform.SetParent(transform);

        canvasObject.layer = LayerMask.NameToLayer("EventCanvas");

        var canvas = canvasObject.AddComponent<Canvas>();
        canvas.sortingOrder = _sortingOrder;
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;

        var scaler = canvasObject.AddComponent<CanvasScaler>();
        // Constant pixel size with a factor of 1 keeps the prefab at its authored pixel size on
        // every resolution.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
        scaler.scaleFactor = 1f;
        scaler.referencePixelsPerUnit = 100;

        var raycaster = canvasObject.AddComponent<GraphicRaycaster>();
        raycaster.ignoreReversedGraphics = true;
        raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

        RectTransform canvasRectTransform = canvasObject.GetComponent<RectTransform>();
        // Sized to the screen and centred at half width and half height; on a 1920 by 1080 screen
        // the centre is (960, 540).
        canvasRectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvasRectTransform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        _topObject = new GameObject("Panel", typeof(RectTransform));
        _topObject.layer = LayerMask.NameToLayer("EventCanvas");
        _topObject.transform.SetParent(canvasObject.transform);

        canvasRectTransform = _topObject.GetComponent<RectTransform>();
        canvasRectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvasRectTransform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        _topObject.AddComponent<CanvasRenderer>();

        var image = _topObject.AddComponent<Image>();
        // Black at 80 percent alpha dims whatever is behind the dialog.
        image.color = new Color(0f, 0f, 0f, 0.8f);

        // If the prefab is missing, the panel is still built but has no buttons, so it can only be
        // hidden through SetActive.
        GameObject prefab = Resources.Load("Interface/Prefabs/Exit") as GameObject;
        if (prefab != null)
        {
            GameObject go = Instantiate(prefab);
            go.layer = LayerMask.NameToLayer("EventCanvas");
            // Gives the prefab's children its layer; the final call below repeats this for the
            // whole canvas.
            ChangeLayerRecursively(go.transform);
            go.transform.SetParent(_topObject.transform);
            canvasRectTransform = go.GetComponent<RectTransform>();
            canvasRectTransform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

            var textChild = FindChildObject(go, "Exit Title");
            if(textChild != null)
            {
                var text = textChild.GetComponent<Text>();
                if(text != null)
                {
                    text.text = StringManager.Instance.GetString("exit_title");
                }
            }

            var exitTextChild = FindChildObject(go, "Exit Text");
            if (exitTextChild != null)
            {
                var text = exitTextChild.GetComponent<Text>();
                if (text != null)
                {
                    text.text = StringManager.Instance.GetString("exit");
                }
            }

            var exitChild = FindChildObject(go, "Exit Button");
            if (exitChild != null)
            {
                var button = exitChild.GetComponent<Button>();
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(Exit);
                }
            }

            var cancelTextChild = FindChildObject(go, "Exit Cancel Text");
            if (cancelTextChild != null)
            {
                var text = cancelTextChild.GetComponent<Text>();
                if (text != null)
                {
                    text.text = StringManager.Instance.GetString("cancel");
                }
            }

            var cancelChild = FindChildObject(go, "Exit Cancel Button");
            if (cancelChild != null)
            {
                var button = cancelChild.GetComponent<Button>();
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(Cancel);
                }
            }
        }

        // Runs after every object exists, so the panel and the prefab inherit the canvas layer.
        ChangeLayerRecursively(canvasObject.transform);

        SetActive(false);
    }
    #endregion

    #region User function
    void Exit()
    {
        // Save runs first because Application.Quit ends the player; in the editor, Quit does
        // nothing.
        AccountManager.Instance.Save();

        Application.Quit();
    }

    void Cancel()
    {
        SetActive(false);
    }
    #endregion

    #region Private function
    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // Each child takes its direct parent's layer, and because the parent is set first, the
            // root's layer spreads down the whole tree.
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    GameObject FindChildObject(GameObject parent, string name)
    {
        // GetComponentsInChildren also returns the parent's own Transform and skips inactive
        // objects by default. This is why the instance ID check is needed, and why hidden children
        // are not found.
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == name && child.gameObject.GetInstanceID() != parent.GetInstanceID())
            {
                return child.gameObject;
            }
        }
        return null;
    }
    #endregion

    #region Public function
    public void SetActive(bool active)
    {
        if (_topObject != null)
        {
            _topObject.SetActive(active);
        }
    }
    #endregion
}
