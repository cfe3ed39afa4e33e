/*
 * Drives an equipment screen with four part categories (weapon, head, hand, amulet), each having
 * its own scroll view, content container, icon image and tab button. On enable the camera returns
 * to the pose captured in Awake, the mounted part names are read from HeroManager into _mountDic
 * and shown as icons, and a coroutine then checks every frame and swaps an icon when a mounted
 * name changes. Item rows are built lazily: the first ChangePartsType call runs Initialize, which
 * clones _prefab once per non-null part entry from DataManager. Tab buttons call the View methods,
 * which show only the chosen category, and a horizontal drag on the preview orbits the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;



public class PartsUI : MonoBehaviour
{
    /// <summary>
    /// Camera that PreviewDrag orbits and OnEnable puts back to its starting pose.
    /// </summary>
    public Camera _camera;
    /// <summary>
    /// Pivot for the orbit; only its position is used, and rotation is about the world up axis.
    /// </summary>
    public Transform _viewCenterTransform;

    public GameObject _prefab;
    public GameObject _headScrollView;
    public GameObject _handScrollView;
    public GameObject _weaponScrollView;    
	public GameObject _amuletScrollView;
    public GameObject _headContent;
    public GameObject _handContent;
    public GameObject _weaponContent;    
	public GameObject _amuletContent;
    public Image      _headImage;
    public Image      _handImage;
    public Image      _weaponImage;
    public Image      _amuletImage;
    public Button     _headButton;
    public Button     _handButton;
    public Button     _weaponButton;
    public Button     _amuletButton;

    /// <summary>
    /// Last mounted part name shown per category; UpdateUI compares against it so an icon is only
    /// reloaded when the hero's mount actually changes.
    /// </summary>
    private Dictionary<GameData.Parts.Type, string> _mountDic = new Dictionary<GameData.Parts.Type, string>();

    private bool _rotate;
    /// <summary>
    /// Captured once in Awake, so each re-enable starts the preview from the original view rather
    /// than wherever the last drag left it.
    /// </summary>
    private Vector3 _cameraPosition;
    private Quaternion _cameraRotation;
    /// <summary>
    /// Set by Initialize and checked in ChangePartsType so item rows are built on the first
    /// category switch only; nothing shown here sets it back to false.
    /// </summary>
    private bool _initialize;
    /// <summary>
    /// Remembers the last shown category so OnEnable reopens the same tab.
    /// </summary>
    private GameData.Parts.Type _currentType;

    /// <summary>
    /// Pointer position at the previous drag event; PreviewDrag overwrites it each time so each
    /// call only measures movement since the last one.
    /// </summary>
    private Vector2 _startPosition;
    private Vector2 _currentPosition;

    /// <summary>
    /// Row components created by Initialize, one list per category; Destroy empties them.
    /// </summary>
    private List<PartsItemUI> _weaponList = new List<PartsItemUI>();
    private List<PartsItemUI> _headList = new List<PartsItemUI>();
    private List<PartsItemUI> _handList = new List<PartsItemUI>();
    private List<PartsItemUI> _amuletList = new List<PartsItemUI>();

    private GameData.Parts.Data[] _weaponArray;
    private GameData.Parts.Data[] _headArray;
    private GameData.Parts.Data[] _handArray;
    private GameData.Parts.Data[] _amuletArray;

    private void Awake() 
    {
        // Read before any drag can move the camera, giving the pose OnEnable restores.
        _cameraPosition = _camera.transform.position;
        _cameraRotation = _camera.transform.rotation;
    }

    /// <summary>
    /// Mobile builds read the first touch, other platforms the mouse, so one handler serves both.
    /// </summary>
    public void PreviewDown()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _startPosition = Input.GetTouch(0).position;
        }
        else
        {
            _startPosition = Input.mousePosition;
        }
    }
    public void PreviewDrag()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _currentPosition = Input.GetTouch(0).position;    
        }
        else
        {
            _currentPosition = Input.mousePosition;            
        }

		// One pixel of horizontal movement is one degree of rotation; vertical movement is
		// ignored. Example: start x 100, current x 130 gives deltaX -30 and angle 30 degrees.
		float deltaX = _startPosition.x - _currentPosition.x;
        float angle = -1.0f * (deltaX);
		_camera.transform.RotateAround (_viewCenterTransform.position, Vector3.up, angle);
        // Without this the next event would measure from the press point again, and the rotation
        // would keep growing the longer the finger is held.
        _startPosition = _currentPosition;
    }

    /// <summary>
    /// Clears old rows first so a repeated call does not duplicate them. A category whose content
    /// is null is skipped entirely: its array is not fetched and its list stays empty, so its tab
    /// later shows nothing.
    /// </summary>
    public void Initialize()
    {
        Destroy();

        if(_weaponContent != null)
        {
            _weaponArray = DataManager.Instance.GetPartsList(GameData.Parts.Type.Weapon);
            for ( int i = 0; i < _weaponArray.Length; ++ i )
            {
                GameData.Parts.Data data = _weaponArray[i];
                
                // Null entries are skipped, so a list can be shorter than its array and indices do
                // not line up.
                if ( data != null )
                {
                    GameObject instObject = Instantiate(_prefab);            
                    instObject.transform.SetParent(_weaponContent.transform);
                    // Overwrites the scale SetParent produced, giving every row the content's own
                    // local scale.
                    instObject.transform.localScale = _weaponContent.transform.localScale;
                    instObject.layer = _weaponContent.layer;
                    // ChangeLayerRecursively only touches descendants, which is why the root's
                    // layer is set on the line above first.
                    ChangeLayerRecursively(instObject.transform);
                    PartsItemUI itemUI = instObject.GetComponent<PartsItemUI>();            
                    itemUI.Initialize(data);        
                    _weaponList.Add(itemUI);
                }
            }
        }

        if(_headContent != null)
        {
            _headArray = DataManager.Instance.GetPartsList(GameData.Parts.Type.Head);
            for ( int i = 0; i < _headArray.Length; ++ i )
            {
                GameData.Parts.Data data = _headArray[i];
                if ( data != null )
                {
                    GameObject instObject = Instantiate(_prefab);            
                    instObject.transform.SetParent(_headContent.transform);                    
                    instObject.transform.localScale = _headContent.transform.localScale;
                    instObject.layer = _headContent.layer;
                    ChangeLayerRecursively(instObject.transform);
                    PartsItemUI itemUI = instObject.GetComponent<PartsItemUI>();            
                    itemUI.Initialize(data);    
                    _headList.Add(itemUI);
                }
            }
        }

        if(_handContent != null)
        {
            _handArray = DataManager.Instance.GetPartsList(GameData.Parts.Type.Hand);
            for ( int i = 0; i < _handArray.Length; ++ i )
            {
                GameData.Parts.Data data = _handArray[i];
                if ( data != null )
                {
                    GameObject instObject = Instantiate(_prefab);            
                    instObject.transform.SetParent(_handContent.transform);
                    instObject.transform.localScale = _handContent.transform.localScale;
                    instObject.layer = _handContent.layer;
                    ChangeLayerRecursively(instObject.transform);
                    PartsItemUI itemUI = instObject.GetComponent<PartsItemUI>();            
                    itemUI.Initialize(data);   
                    _handList.Add(itemUI);
                }
            }
        }         

        if(_amuletContent != null)
        {
            _amuletArray = DataManager.Instance.GetPartsList(GameData.Parts.Type.Amulet);
            for ( int i = 0; i < _amuletArray.Length; ++ i )
            {
                GameData.Parts.Data data = _amuletArray[i];
                if ( data != null )
                {
                    GameObject instObject = Instantiate(_prefab);            
                    instObject.transform.SetParent(_amuletContent.transform);
                    instObject.transform.localScale = _amuletContent.transform.localScale;
                    instObject.layer = _amuletContent.layer;
                    ChangeLayerRecursively(instObject.transform);
                    PartsItemUI itemUI = instObject.GetComponent<PartsItemUI>();            
                    itemUI.Initialize(data);   
                    _amuletList.Add(itemUI);
                }
            }
        }

        _initialize = true;
    }
    
    /// <summary>
    /// Parameterless helper; the calls inside pass an object, so they resolve to Unity's
    /// Object.Destroy rather than recursing. Each slot is nulled and each list then cleared,
    /// leaving all four lists empty.
    /// </summary>
    void Destroy()
    {        
        for (int i = 0; i < _weaponList.Count; ++i)
        {
            if (_weaponList[i] != null)
            {
                // Uses Unity's overloaded null check, which also catches objects already
                // destroyed.
                if (_weaponList[i].gameObject != null)
                {
                    Destroy(_weaponList[i].gameObject);                                        
                }
                _weaponList[i] = null;
            }
        }

        for (int i = 0; i < _headList.Count; ++i)
        {
            if (_headList[i] != null)
            {
                if (_headList[i].gameObject != null)
                {
                    Destroy(_headList[i].gameObject);                                        
                }
                _headList[i] = null;
            }
        }

        for (int i = 0; i < _handList.Count; ++i)
        {
            if (_handList[i] != null)
            {
                if (_handList[i].gameObject != null)
                {
                    Destroy(_handList[i].gameObject);                                        
                }
                _handList[i] = null;
            }
        }

        for (int i = 0; i < _amuletList.Count; ++i)
        {
            if (_amuletList[i] != null)
            {
                if (_amuletList[i].gameObject != null)
                {
                    Destroy(_amuletList[i].gameObject);                                        
                }
                _amuletList[i] = null;
            }
        }

        _weaponList.Clear();
        _headList.Clear();
        _handList.Clear();
        _amuletList.Clear();
    }

    /// <summary>
    /// Depth-first copy of each parent's layer into its children, so the whole subtree ends up with
    /// the root's layer while the root itself is left unchanged.
    /// </summary>
    void ChangeLayerRecursively(Transform parent)  
    {
        foreach (Transform child in parent) 
        {
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    /// <summary>
    /// Runs on every enable, so the dictionary is cleared first; Add would throw on a key already
    /// present. All four keys are filled here, which the ContainsKey checks in UpdateUI depend on.
    /// </summary>
    void InitMount()
    {
        _mountDic.Clear();

        GameData.Parts.Type type = GameData.Parts.Type.Weapon;
        _mountDic.Add (type, HeroManager.Instance.GetParts().GetMountName(type));
        ChangeMountIcon(_mountDic[type]);

        type = GameData.Parts.Type.Hand;
        _mountDic.Add (type, HeroManager.Instance.GetParts().GetMountName(type));
        ChangeMountIcon(_mountDic[type]);
        
        type = GameData.Parts.Type.Head;
        _mountDic.Add (type, HeroManager.Instance.GetParts().GetMountName(type));
        ChangeMountIcon(_mountDic[type]);

		type = GameData.Parts.Type.Amulet;
		_mountDic.Add (type, HeroManager.Instance.GetParts().GetMountName(type));
		ChangeMountIcon(_mountDic[type]);
    }

    /// <summary>
    /// Polls once per frame for each category and calls ChangeMountIcon only when the hero's mount
    /// name differs from the cached one, then caches the new name.
    /// </summary>
    IEnumerator UpdateUI()
    {
        while ( true )
        {                        
            GameData.Parts.Type type = GameData.Parts.Type.Weapon;
            if ( _mountDic.ContainsKey(type) && _mountDic[type] != HeroManager.Instance.GetParts().GetMountName(type))
            {
                _mountDic[type] = HeroManager.Instance.GetParts().GetMountName(type);                            
                ChangeMountIcon(_mountDic[type]);
            }
            
            type = GameData.Parts.Type.Hand;
            if ( _mountDic.ContainsKey(type) && _mountDic[type] != HeroManager.Instance.GetParts().GetMountName(type))
            {
                _mountDic[type] = HeroManager.Instance.GetParts().GetMountName(type);                            
                ChangeMountIcon(_mountDic[type]);
            }

            type = GameData.Parts.Type.Head;
            if ( _mountDic.ContainsKey(type) && _mountDic[type] != HeroManager.Instance.GetParts().GetMountName(type))
            {
                _mountDic[type] = HeroManager.Instance.GetParts().GetMountName(type);                            
                ChangeMountIcon(_mountDic[type]);
            }

			type = GameData.Parts.Type.Amulet;
			if ( _mountDic.ContainsKey(type) && _mountDic[type] != HeroManager.Instance.GetParts().GetMountName(type))
			{
				_mountDic[type] = HeroManager.Instance.GetParts().GetMountName(type);                            
				ChangeMountIcon(_mountDic[type]);
			}

            // Yields one frame, so the loop never blocks the main thread.
            yield return null;
        }
    }

    /// <summary>
    /// Order matters: the camera is reset and mounts are cached before a category is shown, and the
    /// polling coroutine starts last.
    /// </summary>
    void OnEnable()
    {    		
        _camera.transform.position = _cameraPosition;
        _camera.transform.rotation = _cameraRotation;

        InitMount();
		// Head goes through ViewHeadPartsList so its tab button is also disabled; the other
		// categories call ChangePartsType directly, leaving button states as they were.
		if(_currentType == GameData.Parts.Type.Head)
		{
			ViewHeadPartsList();				
		}
		else
		{
			ChangePartsType(_currentType);
		}

        StartCoroutine(UpdateUI());
    }



    /// <summary>
    /// Hides all four scroll views; ChangePartsType calls it before showing the chosen one so only
    /// one is visible.
    /// </summary>
    void Release()
    {
        if ( _weaponScrollView != null ) _weaponScrollView.SetActive ( false );
        if ( _headScrollView != null ) _headScrollView.SetActive ( false );
        if ( _handScrollView != null ) _handScrollView.SetActive ( false );
        if ( _amuletScrollView != null ) _amuletScrollView.SetActive ( false );
    }

    /// <summary>
    /// Makes all four tabs clickable again; each View method then disables just its own tab so the
    /// selected one appears pressed.
    /// </summary>
    public void ReleaseButton()
    {
        _headButton.interactable = true;                        
        _handButton.interactable = true;
        _weaponButton.interactable = true;
        _amuletButton.interactable = true;
    }
    public void ViewHeadPartsList()
    {
        ReleaseButton();

        _headButton.interactable = false;
        ChangePartsType(GameData.Parts.Type.Head);
    }
    public void ViewWeaponPartsList()
    {
        ReleaseButton();

        _weaponButton.interactable = false;
        ChangePartsType(GameData.Parts.Type.Weapon);
    }
    public void ViewHandsPartsList()
    {
        ReleaseButton();

        _handButton.interactable = false;
        ChangePartsType(GameData.Parts.Type.Hand);            
    }
    public void ViewAmuletPartsList()
    {
        ReleaseButton();

        _amuletButton.interactable = false;
        ChangePartsType(GameData.Parts.Type.Amulet);            
    }

    /// <summary>
    /// Stores the type before anything else so OnEnable can reopen it. If the matching scroll view
    /// is null, every view stays hidden after Release.
    /// </summary>
    void ChangePartsType(GameData.Parts.Type type)
    {
        _currentType = type;

        Release();

        // Rows are built lazily on the first switch, not in Awake or OnEnable.
        if(!_initialize)
        {
            Initialize();
        }

        if ( _currentType == GameData.Parts.Type.Weapon )
        {
            if ( _weaponScrollView != null ) 
            {
                _weaponScrollView.SetActive ( true );
                for (int i = 0; i < _weaponList.Count; ++i)
                {
                    if (_weaponList[i] != null)
                    {
                        // Each row in the shown category is reset each time the tab is opened.
                        _weaponList[i].Reset();
                    }
                }
            }
        }
        else if ( _currentType == GameData.Parts.Type.Head )
        {
            if ( _headScrollView != null ) 
            {
                _headScrollView.SetActive ( true );
                for (int i = 0; i < _headList.Count; ++i)
                {
                    if (_headList[i] != null)
                    {
                        _headList[i].Reset();
                    }
                }
            }
        }
        else if ( _currentType ==  GameData.Parts.Type.Hand )
        {
            if ( _handScrollView != null ) 
            {
                _handScrollView.SetActive ( true );
                for (int i = 0; i < _handList.Count; ++i)
                {
                    if (_handList[i] != null)
                    {
                        _handList[i].Reset();
                    } 
                }           
            }
        }
        else if ( _currentType ==  GameData.Parts.Type.Amulet )
        {
            if ( _amuletScrollView != null ) 
            {
                _amuletScrollView.SetActive ( true );
                for (int i = 0; i < _amuletList.Count; ++i)
                {
                    if (_amuletList[i] != null)
                    {
                        _amuletList[i].Reset();
                    } 
                }           
            }
        }
    }

    /// <summary>
    /// Looks the part up by name; if no data is found, no icon changes. The image to update is
    /// picked from the data's own _type, not from the key the caller used. overrideSprite changes
    /// what is drawn while leaving the Image's assigned sprite as it is.
    /// </summary>
    void ChangeMountIcon(string name)
    {        
        GameData.Parts.Data data = DataManager.Instance.GetParts(name);
        if ( data !=  null )
        {
            if(data._type == GameData.Parts.Type.Head)
            {
                _headImage.overrideSprite = data._icon;            
            }
            else if(data._type == GameData.Parts.Type.Hand)
            {
                _handImage.overrideSprite = data._icon;                        
            }
            else if(data._type == GameData.Parts.Type.Weapon)
            {
                _weaponImage.overrideSprite = data._icon;     
            }
            else if(data._type == GameData.Parts.Type.Amulet)
            {
                _amuletImage.overrideSprite = data._icon;     
            }
        }
    }
    
    /// <summary>
    /// Searches the parent and its descendants in GetComponentsInChildren order and returns the
    /// first name match, or null when none exists; inactive children are not included with this
    /// overload.
    /// </summary>
    protected GameObject FindChildObject(GameObject parent, string name)
    {
        Transform[] findTransforms = parent.GetComponentsInChildren<Transform>();

        foreach(Transform find in findTransforms)
        {
            if(find.name == name)
                return find.gameObject;
        }

        return null;
    }
}
