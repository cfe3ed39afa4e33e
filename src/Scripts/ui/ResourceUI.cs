/*
 * Keeps three text labels in step with the AccountManager's gold, iap and point values. Initialize
 * writes the current values once and then subscribes to the manager's text events, so later
 * changes arrive as already-formatted strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceUI : MonoBehaviour
{
    public Text _textGold;
    public Text _textIap;
    public Text _textPoint;

    public void Initialize()
    {
        // Unsubscribes first, so calling Initialize again does not attach the handlers twice and
        // update each label twice.
        Destroy();

        // When this flag is set, the labels keep their old text and receive no further updates.
        if (GameManager.LEAK )
            return;

        UpdateGoldUI(AccountManager.Instance.GetCurrentGold().ToUnitString());
        UpdateIapUI(AccountManager.Instance.GetCurrentIap().ToUnitString());
        UpdatePointUI(AccountManager.Instance.GetCurrentPoint().ToUnitString());

        AccountManager.Instance._eventTextGold += UpdateGoldUI;
        AccountManager.Instance._eventTextIap += UpdateIapUI;
        AccountManager.Instance._eventTextPoint += UpdatePointUI;
    }

    void Destroy()
    {
        AccountManager.Instance._eventTextGold -= UpdateGoldUI;
        AccountManager.Instance._eventTextIap -= UpdateIapUI;
        AccountManager.Instance._eventTextPoint -= UpdatePointUI;
    }

    void UpdateGoldUI(string gold)
    {
        // A label left unassigned is skipped, and the event still fires without error.
        if(_textGold != null)
        {
            _textGold.text = gold;
        }
    }
    void UpdateIapUI(string iap)
    {
        if(_textIap != null)
        {
            _textIap.text = iap;
        }
    }
    void UpdatePointUI(string point)
    {
        if(_textPoint != null)
        {
            _textPoint.text = point;
        }
    }
}
