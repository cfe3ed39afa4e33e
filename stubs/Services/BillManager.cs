// Stand-in of the game's in-app billing wrapper (the store SDK is not referenced). The store answers unpaid:
// nothing is bought and nothing is owned. Only a test may say otherwise, by adding product ids to Paid.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BillManager : Singleton<BillManager>
{
    // Product ids the store answers as paid; a consumable's entry is used up by its purchase. Empty unless a test fills it.
    public static List<string> Paid = new List<string>();

    List<GameData.Shop.Data> _products = new List<GameData.Shop.Data>();

    // Registers the cash items of the shop table as the store's products.
    public void Initailize()
    {
        _products.Clear();
        foreach (GameData.Shop.Data data in Singleton<DataManager>.Instance.GetShopArray())
        {
            if (data._type == GameData.Shop.Type.Cash)
                _products.Add(data);
        }
    }

    // Restores what the player owns: the ad removal, the one non-consumable.
    public void LoadPurchaseData()
    {
        foreach (GameData.Shop.Data data in _products)
        {
            if (data._sellType == GameData.Shop.SellType.BlockAd && (Paid.Contains(data._google) || Paid.Contains(data._apple)))
                Singleton<AccountManager>.Instance.SetBlockAd(true);
        }
    }

    public void Purchase(string productId)
    {
        GameData.Shop.Data data = _products.Find(d => d._google == productId || d._apple == productId);
        if (data == null || !Paid.Contains(productId))
        {
            Debug.Log("Purchase " + productId + ": not paid, nothing bought");
            return;
        }

        if (data._sellType == GameData.Shop.SellType.BlockAd)
        {
            Singleton<AccountManager>.Instance.SetBlockAd(true);
        }
        else
        {
            Paid.Remove(productId);
            if (data._sellType == GameData.Shop.SellType.Iap)
                Singleton<AccountManager>.Instance.AddIap(data._value);
        }
        Singleton<AccountManager>.Instance.Save();
    }

    // cost is the price in won; the dollar price is its store tier (1,100 won = $0.99).
    public string GetDollarPrice(string productId, int cost, bool korean)
    {
        if (korean)
            return "₩" + cost.ToString("N0", CultureInfo.InvariantCulture);
        return "$" + (cost / 1100m - 0.01m).ToString("0.00", CultureInfo.InvariantCulture);
    }
}
