/*
 * Bottom panel holding hero, unit, artifact and shop lists that shows at most one list's scroll
 * view at a time. Initialize finds each list component on this same GameObject, initializes it and
 * hides its scroll view, then applies _currentMode. The View methods activate the panel and switch
 * mode. BottomFoldUI polls this GameObject's active state, so calling a View method also raises
 * that bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoldUI : MonoBehaviour
{
    public enum Mode
    {
        /// <summary>
        /// Selecting Null hides every scroll view, because ChangeMode has no branch that shows one
        /// for it.
        /// </summary>
        Null,
        Hero,
        Unit,
        Artifact,
        Shop,
    }

    #region Public variable
    public GameObject _content;

    public GameObject _heroScrollView;
    public GameObject _unitScrollView;
    public GameObject _shopScrollView;
    public GameObject _artifactScrollView;

    /// <summary>
    /// Initialize applies this mode. ChangeMode keeps it current, so a later Initialize restores
    /// the list that was last shown.
    /// </summary>
    public Mode _currentMode = Mode.Hero;
    #endregion

    #region Private variable
    HeroUI _heroUI;
    UnitUI _unitUI;
    ShopUI _shopUI;
    ArtifactUI _artifactUI;
    #endregion

    #region User function
    /// <summary>
    /// Each list component is looked up on this GameObject and skipped if absent, so its scroll
    /// view stays as it is until ChangeMode hides it.
    /// </summary>
    public void Initialize()
    {
        _heroUI = GetComponent<HeroUI>();
        if (_heroUI != null)
        {
            _heroUI.Initialize();
            _heroScrollView.SetActive(false);
        }

        _unitUI = GetComponent<UnitUI>();
        if (_unitUI != null)
        {
            _unitUI.Initialize();
            _unitScrollView.SetActive(false);
        }

        _artifactUI = GetComponent<ArtifactUI>();
        if (_artifactUI != null)
        {
            _artifactUI.Initialize();
            _artifactScrollView.SetActive(false);
        }

        _shopUI = GetComponent<ShopUI>();
        if (_shopUI != null)
        {
            _shopUI.Initialize();
            _shopScrollView.SetActive(false);
        }

        ChangeMode(_currentMode);
    }
    #endregion

    #region Private function
    /// <summary>
    /// Tears down each list component that exists and drops the reference, so a repeated call does
    /// nothing.
    /// </summary>
    void Destroy()
    {
        if (_heroUI != null)
        {
            _heroUI.Destroy();
            _heroUI = null;
        }

        if (_unitUI != null)
        {
            _unitUI.Destroy();
            _unitUI = null;
        }

        if (_shopUI != null)
        {
            _shopUI.Destroy();
            _shopUI = null;
        }

        if(_artifactUI != null)
        {
            _artifactUI.Destroy();
            _artifactUI = null;
        }
    }

    void ReleaseAll()
    {
        if (_heroScrollView != null)
        {
            _heroScrollView.SetActive(false);
        }

        if (_unitScrollView != null)
        {
            _unitScrollView.SetActive(false);
        }

        if (_artifactScrollView != null)
        {
            _artifactScrollView.SetActive(false);
        }

        if (_shopScrollView != null)
        {
            _shopScrollView.SetActive(false);
        }
    }

    void ChangeMode(Mode mode)
    {
        _currentMode = mode;
        // Hiding every list first means that switching from any mode leaves only the new list
        // visible.
        ReleaseAll();

        if (_currentMode == Mode.Hero)
        {
            if (_heroScrollView != null)
            {
                _heroScrollView.SetActive(true);
            }
        }
        else if (_currentMode == Mode.Unit)
        {
            if (_unitScrollView != null)
            {
                _unitScrollView.SetActive(true);
            }
        }
        else if (_currentMode == Mode.Artifact)
        {
            if (_artifactScrollView != null)
            {
                _artifactScrollView.SetActive(true);
            }
        }
        else if (_currentMode == Mode.Shop)
        {
            if (_shopScrollView != null)
            {
                _shopScrollView.SetActive(true);
            }
        }
    }
    #endregion

    #region User function
    public void ViewHero()
    {
        gameObject.SetActive(true);
        ChangeMode(Mode.Hero);
    }

    public void ViewUnit()
    {
        gameObject.SetActive(true);
        ChangeMode(Mode.Unit);
    }

    public void ViewArtifact()
    {
        gameObject.SetActive(true);
        ChangeMode(Mode.Artifact);
    }

    public void ViewShop()
    {
        gameObject.SetActive(true);
        ChangeMode(Mode.Shop);
    }
    #endregion
}
