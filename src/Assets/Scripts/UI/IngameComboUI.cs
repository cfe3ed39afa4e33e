/*
 * Shows combo feedback: a combo name label picked from a sprite array by index, a timer fill and a
 * combo count. SetComboLabel shows the label, plays its animation and starts UpdateAnimator. That
 * coroutine hides the label once the animator leaves the combo_label state or the object is
 * deactivated.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IngameComboUI : MonoBehaviour
{
    public Animator _comboLabelAnimator;
    public Animator _comboCountAnimator;

    public Image    _comboName;
    public Sprite[] _comboSprite;
    public Image    _comboTimer;
    public Text     _comboCount;

    public void Init()
    {
        _comboLabelAnimator.gameObject.SetActive(false);
    }

    public void SetComboLabel( int number )
    {
        // number must lie in 0 to GetComboNameCount()-1.
        _comboName.overrideSprite = _comboSprite[number];

        _comboLabelAnimator.Play("combo_label");
        _comboLabelAnimator.gameObject.SetActive(true);

        StartCoroutine(UpdateAnimator());
    }

    public void SetComboTimeRate( float rate )
    {
        _comboTimer.fillAmount = rate;
    }

    public void SetComboCount( int count )
    {
        // When GameManager.LEAK is set, the count is neither written nor animated.
        if( GameManager.LEAK)
        {
            return;
        }

        _comboCount.text = System.Convert.ToString(count);
        _comboCountAnimator.Play("combo");
    }

    public int GetComboNameCount()
    {
        return _comboSprite.Length;
    }

    IEnumerator UpdateAnimator()
    {
        // Checked once per frame; the label hides as soon as either condition fails.
        while( _comboLabelAnimator.gameObject.activeSelf && _comboLabelAnimator.GetCurrentAnimatorStateInfo(0).IsName("combo_label") )
        {
            yield return null;
        }

        _comboLabelAnimator.gameObject.SetActive(false);
    }
}
