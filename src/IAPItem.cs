using System;

/// <summary>
/// A store item as set in the shop's inspector. iapType holds an IAPTYPE (every type below COINS
/// is non-consumable); multiplier is the coins a coin pack gives.
/// </summary>
[Serializable]
public class IAPItem
{
    public enum IAPTYPE { CAT, ADS, ADS_AND_CATS, ALL_ACCESS, COINS }

    public string id;
    public int iapType;
    public float multiplier;

    /// <summary>
    /// The store's localized price, empty while the store gives none.
    /// </summary>
    public string GetRealMoneyString()
    {
        return IAPManager.instance.GetLocalizedPrice(id);
    }
}
