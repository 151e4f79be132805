/*
 * Drives the shop through the Play base's helpers: each test either spotlights a catalogue cat or
 * buys a product, then checks the visible widgets, cat ownership, saved strings and button state.
 * Spotlight sets the cat index by command before refreshing, so the refresh reads the chosen cat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopManagerTests : Play
{
    /// <summary>The shop open with the catalogue's cat at that index in the spotlight.</summary>
    static string[] Spotlight(int _index)
    {
        Shop.OpenShopMenu(0);
        Cmd("set ShopManager.currentCatIndex " + _index);
        Shop.UpdateSpotlightCatInfo();
        // Keeps only button lines and lines starting with "unlock"; the asserts compare whole
        // arrays in order, so Show's ordering matters.
        return Show().Where(_l => _l.Contains("Button (button)") || _l.StartsWith("unlock")).ToArray();
    }

    static void Buy(string _id)
    {
        // Purchases are set to be approved before the buy call, so BuyIAP's purchase goes through
        // in the test.
        UnityPurchasing.approvePurchases = true;
        Shop.BuyIAP(_id);
    }

    [Fact]
    public void SpotlightButtonsFollowTheUnlockType()
    {
        Assert.Equal(new[] { "unlockDescription: Your first cat", "equipThisButton (button)" }, Spotlight(0));
        Assert.Equal(new[] { "unlockDescription: Buy with coins", "unlockWithCoinButton (button)", "unlockWithCoinCostText: 100" }, Spotlight(1));
        // One of two days played gives a progress fill of 1 / 2 = 0.5.
        Assert.Equal(new[] { "unlockDescription: Play on 2 days", "unlockProgressText: 1 / 2", "lockedButton (button)", "unlockProgressBar (fill): 0.5" }, Spotlight(5));
    }

    [Fact]
    public void IAPCatShowsThePackButtonOnlyWithAPrice()
    {
        Assert.Equal(new[] { "unlockDescription: Buy this cat", "unlockWithPackButton (button)", "unlockWithPackCostText: $1.99" }, Spotlight(8));
        // Clearing the price and restarting drops the pack button and its cost text, leaving only
        // the description.
        UnityPurchasing.prices["com.lifebelt.cat"] = string.Empty;
        Restart();
        Assert.Equal(new[] { "unlockDescription: Buy this cat" }, Spotlight(8));
    }

    [Fact]
    public void BuyingACatOwnsItAndSavesIt()
    {
        Buy("com.lifebelt.cat");
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_8").owned);
        Assert.Contains("CAT_8,0,1|", Save("cats"));
        Assert.Equal("0", PlayerField(9));
    }

    [Fact]
    public void BuyingNoAdsHidesOnlyTheNoAdsButton()
    {
        GameObject starPack = F<GameObject>(Shop, "starPackContainer");
        starPack.SetActive(true);
        Buy("com.lifebelt.noads");
        // A cat purchase leaves PlayerField(9) at "0", while no-ads sets it to "1".
        Assert.Equal("1", PlayerField(9));
        Assert.False(On(G.mainMenuNoAdsIAPButton));
        // The no-ads purchase leaves the star pack container active, unlike the star pack purchase
        // below.
        Assert.True(starPack.activeSelf);
        Assert.Equal(0, Cats.GetBumperCatWithId("BAL_0").owned);
        Assert.Equal("com.lifebelt.noads|", Save("iapinventory"));
    }

    [Fact]
    public void BuyingTheStarPackOwnsItsCatWithAnAlertAndRemovesAds()
    {
        F<GameObject>(Shop, "starPackContainer").SetActive(true);
        Buy("com.lifebelt.starpack");
        Assert.Equal(1, Cats.GetBumperCatWithId("BAL_0").owned);
        Assert.Equal("BAL_0|", Save("alert"));
        Assert.Equal("1", PlayerField(9));
        Assert.False(F<GameObject>(Shop, "starPackContainer").activeSelf);
        Assert.True(On(G.mainMenuNoAdsIAPButton));
    }

    [Fact]
    public void BuyingCoinsEarnsThePacksAmount()
    {
        Buy("com.lifebelt.coinst1");
        // Time is advanced before reading the coin text.
        Run(1.5f);
        Shows("coinAmountText: 500");
        // A coin pack, unlike no-ads, adds nothing to the saved purchase inventory.
        Assert.Equal("", Save("iapinventory"));
    }
}
