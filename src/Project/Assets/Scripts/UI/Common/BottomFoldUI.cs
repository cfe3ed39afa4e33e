/*
 * Moves a bottom bar up or down to follow whether a linked FoldUI panel is shown, and lets its
 * button show or hide that panel. Awake wires the button, reads the panel height once and starts a
 * coroutine that polls every frame. The button only flips the panel's active state. The coroutine
 * notices the change, then moves and relabels the bar, so any other code that shows or hides the
 * panel moves the bar too.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameData;

public class BottomFoldUI : MonoBehaviour
{
    #region Public variable
    public FoldUI _foldUI;
    public RectTransform _rectTransform;
    #endregion

    #region Private variable
    /// <summary>
    /// True while the bar sits raised for a shown panel, so the coroutine acts only when the state
    /// changes rather than on every frame.
    /// </summary>
    bool _fold;

    Button _button;
    Text _text;

    float _height;
    #endregion

    #region MonoBehaviour override function
    void Awake()
    {
        _button = GetComponent<Button>();
        if (_button != null)
        {
            _button.onClick.AddListener(Toggle);
        }

        _fold = false;

        _text = GetComponentInChildren<Text>();
        if (_text != null)
        {
            _text.text = StringManager.Instance.GetString("fold");
        }

        if (_foldUI != null)
        {
            var rectTransform = _foldUI.gameObject.GetComponent<RectTransform>();
            // The height is read only once here, so later changes to the panel's height don't
            // change how far the bar moves.
            _height = rectTransform.rect.height;
        }
        StartCoroutine(ResetFold());
    }
    #endregion

    #region Private function
    IEnumerator ResetFold()
    {
        while (true)
        {
            if (_foldUI != null)
            {
                if (_foldUI.gameObject.activeSelf)
                {
                    if(_fold == false)
                    {
                        _fold = true;
                        // Raises the bar by the panel height; for example, a 300-unit-tall panel
                        // puts the bar at (0, 300, 0).
                        _rectTransform.localPosition = new Vector3(0f, _height, 0f);
                        if (_text != null)
                        {
                            _text.text = StringManager.Instance.GetString("unfold");
                        }
                    }
                }
                else
                {
                    if(_fold == true)
                    {
                        _fold = false;
                        _rectTransform.localPosition = Vector3.zero;
                        if (_text != null)
                        {
                            _text.text = StringManager.Instance.GetString("fold");
                        }
                    }
                }
            }

            yield return null;
        }
    }

    void Toggle()
    {
        if (_foldUI != null)
        {
            if (!_foldUI.gameObject.activeSelf)
            {
                _foldUI.gameObject.SetActive(true);
            }
            else
            {
                _foldUI.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
