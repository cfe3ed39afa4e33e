/*
 * Shows a damage number through an animation and hides itself once the animation reaches its end
 * state. SetDamage sets the text, restarts the start clip and starts a coroutine that polls
 * animator layer 0 every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DamageUI : MonoBehaviour
{
    #region Private variable
    Text _text;
    Animator _animator;
    string _startClipName = "damage_value";
    string _endClipName = "end";
    #endregion

    #region MonoBehaviour override function
    void Awake()
    {
        _animator = GetComponent<Animator>();
        _text = GetComponent<Text>();
    }
    #endregion

    #region User function
    public void SetDamage(string damage)
    {
        if (_text != null)
        {
            _text.text = damage;
        }

        if (_animator != null)
        {
            _animator.Play(_startClipName);
        }
        StartCoroutine(UpdateAnimator());
    }

    IEnumerator UpdateAnimator()
    {
        // With no Animator the loop is skipped and the object hides at once, still inside the
        // SetDamage call.
        while (_animator != null && !_animator.GetCurrentAnimatorStateInfo(0).IsName(_endClipName))
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }
    #endregion
}
