/*
 * Shows a notice panel with a title and info text, plays the "notice" sound and animation, then
 * hides the panel once the animator leaves that state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NoticeUI : MonoBehaviour
{
    [SerializeField]
    public Text _titleText;
    [SerializeField]
    public Text _infoText;

    Animator _animator;
    List<string> _noticeList = new List<string>();

    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();

        this.gameObject.SetActive(false);
    }

    public void SetText(string title, string info)
    {
        _titleText.text = title;
        _infoText.text = info;

        this.gameObject.SetActive(true);

        if (_animator != null)
        {
            SoundManager.Instance.Play("notice");
            _animator.Play("notice");
        }

        StartCoroutine(this.ResetNotice());
    }

    IEnumerator ResetNotice()
    {
        // Without an Animator the loop never runs, so the notice stays visible.
        while (_animator != null)
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("notice") == false)
            {
                // Deactivating the object also stops this coroutine, because Unity halts
                // coroutines on inactive objects.
                this.gameObject.SetActive(false);
            }

            yield return null;
        }
    }
}
