/*
 * Popup for breaking a mounted artifact. Initialize receives the list item, looks up its sell
 * price and return points, and displays them. While the popup is active, a per-frame coroutine
 * enables the sell button only when the account's current Iap is at least the price. Selling
 * deducts the price, grants the points, unmounts the artifact, removes its buff from the player,
 * then hides the popup and destroys the item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactSellUI : MonoBehaviour
{
    public Text _pointText;
    public Text _priceText;
    public Button _sellButton;

    private ArtifactItemUI _itemUI;

    private System.Numerics.BigInteger _priceIap = new System.Numerics.BigInteger(0);
    private System.Numerics.BigInteger _returnPoint = new System.Numerics.BigInteger(0);

    private void Start()
    {
        _sellButton.onClick.AddListener(Sell);
    }

    /// <summary>
    /// Initialize must have run first, because every step reads _itemUI. The item is destroyed last
    /// since the earlier calls still need its name.
    /// </summary>
    private void Sell()
    {
        Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroArtifact_Break", _itemUI.GetArtifactName());

        System.Numerics.BigInteger currentIap = Singleton<AccountManager>.Instance.GetCurrentIap();
        Singleton<AccountManager>.Instance.SetCurrentIap(currentIap - _priceIap);

        System.Numerics.BigInteger currentPoint = Singleton<AccountManager>.Instance.GetCurrentPoint();
        Singleton<AccountManager>.Instance.SetCurrentPoint(currentPoint + _returnPoint);

        Singleton<HeroManager>.Instance.GetArtifact().RemoveMount(_itemUI.GetArtifactName());
        Singleton<ObjectManager>.Instance.GetPlayerScript().RemoveArtifactBuff(_itemUI.GetArtifactName());

        this.gameObject.SetActive(false);
        GameObject.Destroy(_itemUI.gameObject);
    }

    public void Initialize(ArtifactItemUI itemUI)
    {
        _itemUI = itemUI;

        // Both values are fixed when the popup is opened, and Sell later uses exactly these
        // amounts.
        _returnPoint = Singleton<HeroManager>.Instance.GetArtifact().GetReturnPoint(_itemUI.GetArtifactName());
        _priceIap = Singleton<HeroManager>.Instance.GetArtifact().GetSellPrice();
        
        _priceText.text = _priceIap.ToUnitString();
        _pointText.text = _returnPoint.ToUnitString(); 
    }

    private void OnEnable()
    {
        StartCoroutine(ResetSellState());
    }

    /// <summary>
    /// Rechecks every frame so the button follows Iap changes made elsewhere. Unity stops this loop
    /// when the object is deactivated, and OnEnable starts a new one.
    /// </summary>
    IEnumerator ResetSellState()
    {
        while (true)
        {
            if(_priceIap <= Singleton<AccountManager>.Instance.GetCurrentIap())
            {
                SetSellState(true);
            }
            else
            {
                SetSellState(false);
            }

            yield return null;
        }
    }

    void SetSellState(bool enable)
    {
        _sellButton.interactable = enable;
    }
}
