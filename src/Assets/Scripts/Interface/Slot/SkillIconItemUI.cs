/*
 * Binds one skill's data to a slot icon and sends clicks on the slot button to the player's
 * active-skill call, naming the skill. Initialize must run before a click does anything: it stores
 * the data, sets the icon sprite and wires the button.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class SkillIconItemUI : MonoBehaviour
{
    [SerializeField]
    public Image _skillIconImage;
    [SerializeField]
    public Button _activeButton;
    [SerializeField]
    public Image _activeProgressImage;
    [SerializeField]
    public Image _cooltimeProgressImage;
    [SerializeField]
    public Image _overlayImage;
    [SerializeField]
    public Text _activeTimeText;
    [SerializeField]
    public Text _cooltimeTimeText;

    public GameData.Skill.Data? _skillData;


    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="skillData"></param>
    public void Initialize(GameData.Skill.Data? skillData)
    {
        _skillData = skillData;
        _skillIconImage.overrideSprite = _skillData.Value._slotIcon;

        // 기술 버튼 타입
        if (_activeButton != null)
        {
            // Clearing listeners first means re-initializing a reused slot leaves one UseSkill
            // handler rather than firing several per click.
            _activeButton.onClick.RemoveAllListeners();
            _activeButton.onClick.AddListener(this.UseSkill);
        }
    }

    /// <summary>
    /// 액티브
    /// </summary>
    public void UseSkill()
    {
        if (_skillData != null)
        {
            var skillName = _skillData.Value._name;
            var script = ObjectManager.Instance.GetPlayerScript();
            if (script != null)
                script.UseActiveSkill(skillName);
        }
        else
        {
            // With no skill data the click does nothing, and this is logged only in debug mode.
            if (GameManager.DEBUG)
                Debug.Log("Null exception");
        }
    }
}
