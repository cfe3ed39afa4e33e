/*
 * Builds a loading overlay in code at Start: a screen-space overlay canvas under this persistent
 * object, a black panel at 80% opacity, and an optional spinner prefab loaded from Resources.
 * Everything is placed on the "EventCanvas" layer. The panel is then hidden, and callers show or
 * hide it through SetActive, which has no effect until Start has created the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : Singleton<LoadingUI>
{
    /// <summary>
    /// Higher values draw this canvas above overlay canvases with lower sorting orders.
    /// </summary>
    public int _sortingOrder = 5;

    private GameObject _topObject = null;

    private void Awake()
    {
        // Keeps the overlay alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        // 트랜스폼 강제 지정
        this.transform.position = Vector3.zero;
        this.transform.rotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;

        // 캔버스
        GameObject canvasObject = new GameObject("LoadingCanvas", typeof(RectTransform));
        canvasObject.transform.SetParent(this.transform);

        // 레이어 설정
        // 이벤트 캔버스에 표시되어야함
        canvasObject.layer = LayerMask.NameToLayer("EventCanvas");

        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.sortingOrder = _sortingOrder;
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;

        RectTransform canvasRect = canvasObject.GetComponent<RectTransform>();
        // The canvas and panel take the screen size at Start; they are not resized later.
        canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvasRect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);

        // 검은 화면 켜기
        _topObject = new GameObject("Panel", typeof(RectTransform));

        // 레이어 설정
        _topObject.layer = LayerMask.NameToLayer("EventCanvas");

        // 부모 설정
        _topObject.transform.SetParent(canvasObject.transform);

        RectTransform rect = _topObject.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);

        _topObject.AddComponent<CanvasRenderer>();

        Image image = _topObject.AddComponent<Image>();
        image.color = new Color(0.0f, 0.0f, 0.0f, 0.8f);

        // 스피너 프리팹 설정
        GameObject spinner = Resources.Load("Interface/Prefabs/Loading") as GameObject;
        // If the prefab is not found, only the dark panel is shown.
        if (spinner != null)
        {
            // 인스턴스
            GameObject spinnerObject = Instantiate(spinner);

            // 레이어 설정
            spinnerObject.layer = LayerMask.NameToLayer("EventCanvas");

            // 레이어 자식까지 설정
            this.ChangeLayerRecursively(spinnerObject.transform);

            // 부모 설정
            spinnerObject.transform.SetParent(_topObject.transform);

            // 트랜스 폼 설정
            rect = spinnerObject.GetComponent<RectTransform>();
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        }

        // 캔버스 레이어 체인지
        this.ChangeLayerRecursively(canvasObject.transform);

        // 비활성화
        this.SetActive(false);
    }

    /// <summary>
    /// Each child takes its parent's layer, depth-first, so calling this on the canvas after the
    /// spinner is parented spreads the "EventCanvas" layer through the whole overlay.
    /// </summary>
    void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.layer = parent.gameObject.layer;
            this.ChangeLayerRecursively(child);
        }
    }

    public void SetActive(bool active)
    {
        // _topObject is null until Start has run, so earlier calls are ignored.
        if (_topObject != null)
        {
            _topObject.SetActive(active);
        }
    }
}
