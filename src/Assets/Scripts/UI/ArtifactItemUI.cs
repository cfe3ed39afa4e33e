/*
 * Shows one artifact's row: level, icon, name, description and upgrade cost, all read from the
 * hero's mounted artifact. Each frame it turns the upgrade button on or off by comparing the
 * cached cost with the account's points. A successful upgrade spends the points, levels the mount,
 * adds the player buff, records an achievement and then refreshes the row through Reset.
 * Initialize must run first, because Upgrade and Sell use the data it stores.
 */
using System.Numerics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactItemUI : MonoBehaviour
{
    public Text     _levelText;
    public Image    _iconImage;
    public Text     _nameText;
    public Text     _infoText;
    public Button   _sellButton;

    public Button   _upgradeButton;
    public Text     _nextText;
    public Text     _costText;

    public Image    _roundImage;
    public Sprite   _upgradeSprite;
    public Sprite   _disableSprite;

    /// <summary>
    /// Upgrade price cached by Reset; Update checks it against current points every frame, and
    /// Upgrade spends exactly this amount.
    /// </summary>
    BigInteger      _cost = new BigInteger(0);

    /// <summary>
    /// Set once the level equals Define.ARTIFACT_UPGRADE_MAX, so Update keeps the button disabled
    /// without querying points.
    /// </summary>
    bool            _fullUpgrade;

    private GameData.Artifact.Data _data;
    GameObject _sellPopupUI;

    StringBuilder _stringBuilder = new StringBuilder();

    public void Initialize( GameData.Artifact.Data data, GameObject sellPopupUI )
    {
        _data = data;
        _sellPopupUI = sellPopupUI;

        Reset();
    }

    void Reset()
    {
        // Reset runs again after every upgrade, so listeners are removed before adding; without
        // this each click would fire Sell or Upgrade once per refresh.
        _sellButton.onClick.RemoveListener(Sell);
        _upgradeButton.onClick.RemoveListener(Upgrade);

        _sellButton.onClick.AddListener(Sell);
        _upgradeButton.onClick.AddListener(Upgrade);

        BigInteger level = Singleton<HeroManager>.Instance.GetArtifact().GetMount(_data._name).GetLevel();
        _cost = Singleton<HeroManager>.Instance.GetArtifact().GetMount(_data._name).GetUpgradePrice();
        
        _levelText.text = level.ToString();
        _iconImage.overrideSprite = _data._icon;
        _nameText.text = _data._viewName;
        _infoText.text = GetInfoString(_data, level);
        _costText.text = _cost.ToUnitString();
        _fullUpgrade = ( level == Define.ARTIFACT_UPGRADE_MAX );

        // The hidden button is not shown again anywhere in this class.
        if( level == Define.ARTIFACT_UPGRADE_MAX )
        {
            _upgradeButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only the first non-null attribute is used. Its value at the current level replaces "[v]" in
    /// the localized "&lt;name&gt;_info" string, and _nextText shows the next level's value. For
    /// example, at level 3 it shows "+" followed by GetValue(4) and "%". If no entry is non-null,
    /// the string is returned with "[v]" left in place.
    /// </summary>
    string GetInfoString(GameData.Artifact.Data data, BigInteger level)
    {
        string text = Singleton<StringManager>.Instance.GetString(_data._name +"_info");

        GameData.Attribute.Data? attributeData = null;
        for (int i = 0; i < data._attributeList.Count; ++i)
        {
            attributeData = data._attributeList[i];
            
            if (attributeData != null)
            {
                if( _nextText.text != null )
                {
                    if( level < Define.ARTIFACT_UPGRADE_MAX )
                    {
                        BigInteger nextValue = attributeData.Value.GetValue(level + 1);

                        // The builder is a shared field, so it is cleared before being reused.
                        _stringBuilder.Remove(0, _stringBuilder.Length);
                        _stringBuilder.Append("+");
                        _stringBuilder.Append(nextValue.ToString());
                        _stringBuilder.Append("%");

                        _nextText.text = _stringBuilder.ToString();
                        _nextText.gameObject.SetActive(true);
                    }
                    else
                    {
                        // At max level there is no next value, so the preview is hidden.
                        _nextText.gameObject.SetActive(false);
                    }
                }

                BigInteger infoValue = attributeData.Value.GetValue(level);
                text = text.Replace("[v]", infoValue.ToString());

                break;
            }
        }

        return text;
    }

    /// <summary>
    /// Runs every frame, so the button follows point changes made anywhere without needing an
    /// event.
    /// </summary>
    void Update()
    {
        if( _fullUpgrade )
        {
            SetUpgradeState(false);
            return;
        }

        if( _cost <= Singleton<AccountManager>.Instance.GetCurrentPoint() )
        {
            SetUpgradeState(true);
        }
        else
        {
            SetUpgradeState(false);
        }
    }

    void SetUpgradeState( bool enable )
    {
        _upgradeButton.interactable = enable;

        if( enable )
        {
            SetRoundImage(_upgradeSprite);
        }
        else
        {
            SetRoundImage(_disableSprite);
        }
    }

    void SetRoundImage( Sprite sprite )
    {
        _roundImage.overrideSprite = sprite;
    }

    void Upgrade()
    {
        // Nothing changes if UsePoint reports the points could not be spent.
        if( Singleton<AccountManager>.Instance.UsePoint(_cost) )
        {
            // AdbrixInApp
            Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroArtifact_Upgrade", _data._name);

            Singleton<HeroManager>.Instance.GetArtifact().GetMount(_data._name).Upgrade();
            Singleton<ObjectManager>.Instance.GetPlayerScript().AddArtifactBuff(_data._name);

            // Achievement
            Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.UpgradeArtifact, 1);

            // Re-reads level and price so the row shows the new cost, and _fullUpgrade becomes
            // true once the max is reached.
            Reset();
        }
    }

    /// <summary>
    /// Returns an empty string if Initialize has not supplied data yet.
    /// </summary>
    public string GetArtifactName()
    {
        if( _data != null )
        {
            return _data._name;
        }

        return string.Empty;
    }

    void Sell()
    {
        // The popup opens only if it carries an ArtifactSellUI, which is handed this row.
        if( _sellPopupUI != null )
        {
            ArtifactSellUI sellUI = _sellPopupUI.GetComponent<ArtifactSellUI>();
            if( sellUI != null )
            {
                sellUI.Initialize(this);
                _sellPopupUI.SetActive(true);
            }
        }
    }
}
