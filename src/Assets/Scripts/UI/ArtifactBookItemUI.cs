/*
 * Shows one artifact entry in the artifact book: its icon, its display name, a description with
 * its first attribute value filled in, and a mounted marker. Initialize stores the artifact data
 * and calls Reset. Reset asks the hero's artifact set whether this artifact is mounted and sets
 * the badge and ring sprite to match. IsMounted answers the same question for callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactBookItemUI : MonoBehaviour
{
    public Image _iconImage;
    public Text  _nameText;
    public Text  _infoText;

    public Image _roundImage;

    public Image _mountedImage;

    public Sprite _mountedSprite;
    public Sprite _disableSprite;

    /// <summary>
    /// Set by Initialize. Reset does nothing while it is null.
    /// </summary>
    private GameData.Artifact.Data _data;

    public void Initialize( GameData.Artifact.Data data)
    {
        _data = data;

        Reset();
    }

    public void Reset()
    {
        if( _data != null)
        {
            _iconImage.overrideSprite = _data._icon;
            _nameText.text = _data._viewName;
            _infoText.text = GetInfoString(_data);

            // A non-null mount for this artifact name means it is equipped. The badge is then
            // shown with the mounted ring sprite; otherwise the badge hides and the disabled
            // sprite is used.
            if( Singleton<HeroManager>.Instance.GetArtifact().GetMount(_data._name) != null)
            {
                _mountedImage.gameObject.SetActive(true);
                SetRoundImage(_mountedSprite);
            }
            else
            {
                _mountedImage.gameObject.SetActive(false);
                SetRoundImage(_disableSprite);
            }
        }
    }

    string GetInfoString(GameData.Artifact.Data data)
    {
        // The text is looked up by the artifact name plus "_info". The loop fills every "[v]" with
        // the increase of the first non-null attribute and then stops, so later attributes never
        // appear.
        string text = Singleton<StringManager>.Instance.GetString(_data._name + "_info");

        GameData.Attribute.Data? attributeData = null;
        for (int i = 0; i < data._attributeList.Count; ++i)
        {
            attributeData = data._attributeList[i];
            
            if (attributeData != null)
            {
                text = text.Replace("[v]", attributeData.Value._increase.ToString());
                break;
            }
        }

        return text;
    }

    void SetRoundImage( Sprite sprite )
    {
        _roundImage.overrideSprite = sprite;
    }

    public bool IsMounted()
    {
        HeroManager.Artifact.Mount mount = Singleton<HeroManager>.Instance.GetArtifact().GetMount(_data._name);

        if ( mount != null )
        {
            return true;
        }

        return false;     
    }
}
