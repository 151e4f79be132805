/*
 * Each test sets up saves through PlayerPrefs or SavePlayer and restarts so the game loads them.
 * It then drives the game through its public handlers and host commands such as set, drag, key,
 * pause and ads off, and lets time pass with Run. Last it reads the screen, the saves and the
 * counters kept by the ad, store and notification classes. Screen lines read as a name, a colon
 * and the shown text. PlayerField reads a field of the player save by its position.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing a player does, driven as the host's commands drive the game.
/// </summary>
public class Jobs : Play
{
    [Fact]
    public void StartLoadsTheSavesIntoTheMainMenu()
    {
        // 120 exp is 20 into Silver, which spans 200 exp, and map 1 gives the Harbor background.
        SavePlayer(_name: "Kit", _coin: 250, _exp: 120, _map: 1);
        Restart();
        string[] screen = Show();
        Assert.Contains("coinAmountText: 250", screen);
        Assert.Contains("expAmountText: 20/200", screen);
        Assert.Contains("rankNameText: Silver", screen);
        Assert.Contains("mainMenuName: Kit", screen);
        Assert.Contains("played bgmPlayer: gameBGM", screen);
        Assert.Equal("rankSilver", G.mainMenuRankIcon.sprite.name);
        Assert.Equal("v1.0.0 (1)", F<Text>(Audio, "versionText").text);
        Assert.Equal("HarborBG", G.bgRenderer.sprite.name);
        Assert.False(On(G.loadingPanel));
    }

    [Fact]
    public void RenameSavesANameButNotAnEmptyOne()
    {
        Cmd("set GameManager.nameInputField.text Kit");
        G.SetName();
        Shows("mainMenuName: Kit");
        // An empty name is refused: the empty-name icon shows, the menu name hides, and the save
        // keeps Kit.
        Cmd("set GameManager.nameInputField.text ");
        G.SetName();
        Assert.True(On(G.nameInputFieldEmptyIcon));
        Assert.False(On(G.mainMenuName));
        Assert.StartsWith("Kit|", Save("player"));
        Restart();
        Shows("mainMenuName: Kit");
        // The save's field separator in a name.
        Cmd("set GameManager.nameInputField.text Bo|b");
        G.SetName();
        Restart();
        // The bar is dropped before saving, so "Bo|b" comes back as Bob and the fields after the
        // name keep their places.
        Shows("mainMenuName: Bob");
    }

    [Fact]
    public void SoundSettingsAreSavedOnCloseAndRestored()
    {
        Audio.ToggleAudioUI(true);
        Shows("audioSettingsUI (panel)");
        Cmd("set AudioManager.soundToggle.isOn false");
        Cmd("set AudioManager.musicToggle.isOn false");
        // Closing the panel writes the "audio" save; the panel itself is gone only after the 0.6 s
        // run.
        Audio.ToggleAudioUI(false);
        Run(0.6f);
        Assert.False(On(F<GameObject>(Audio, "audioSettingsUI")));
        Assert.Equal("0,0", Save("audio"));
        Restart();
        Assert.False(F<Toggle>(Audio, "soundToggle").isOn);
        Assert.False(F<Toggle>(Audio, "musicToggle").isOn);
        Assert.Equal(0f, F<AudioSource>(Audio, "bgmPlayer").volume);
        // A comma-decimal locale and a fractional music volume.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE a 0.5 volume would be written with a decimal comma, which would collide with
        // the save's comma separator. The culture is restored before the asserts, so a failing
        // assert cannot leave it set.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        PlayerPrefs.DeleteAll();
        Restart();
        // The toggle goes off and on so that the new 0.5 maximum is applied to bgmPlayer and then
        // saved on close.
        Audio.bgmMaxVol = 0.5f;
        Cmd("set AudioManager.musicToggle.isOn false");
        Cmd("set AudioManager.musicToggle.isOn true");
        Audio.ToggleAudioUI(false);
        Restart();
        CultureInfo.CurrentCulture = culture;
        Assert.True(F<Toggle>(Audio, "musicToggle").isOn);
        Assert.Equal((1f, 0.5f), (F<AudioSource>(Audio, "sfxPlayer").volume, F<AudioSource>(Audio, "bgmPlayer").volume));
    }

    [Fact]
    public void SwipingTheShopShowsEachCatAndCloseClearsItsAlert()
    {
        // CAT_1 gets an alert first, so its new-skin badge shows in the shop and closing the shop
        // can be seen to clear it.
        Cats.AddCatToAlert("CAT_1");
        Shop.OpenShopMenu(0);
        Shows("bumperCatNameText: Whiskers");
        Shows("equipThisButton (button)");
        // Each drag from x 800 to x 200 swipes to the next cat: Whiskers, then Tabby, then Champ.
        Cmd("drag 800 200");
        string[] screen = Show();
        Assert.Contains("bumperCatNameText: Tabby", screen);
        Assert.Contains("unlockDescription: Buy with coins", screen);
        Assert.Contains("unlockWithCoinCostText: 100", screen);
        Assert.True(On(F<GameObject>(Shop, "newSkinGO")));
        Cmd("drag 800 200");
        screen = Show();
        Assert.Contains("bumperCatNameText: Champ", screen);
        // Champ unlocks through a counter at 0 of 1 rather than coins, so the locked button shows
        // in place of a price.
        Assert.Contains("unlockProgressText: 0 / 1", screen);
        Assert.Contains("lockedButton (button)", screen);
        Shop.OnCloseShopMenuButton();
        Run(0.6f);
        Assert.Equal(0, Cats.GetCatAlertCount());
        Assert.False(On(F<GameObject>(Cats, "alertGO")));
        Assert.Equal("", Save("alert"));
    }

    [Fact]
    public void UnlockWithCoinsSpendsThemOrOpensTheCoinPage()
    {
        Shop.OpenShopMenu(0);
        Cmd("drag 800 200");
        // With 0 coins the 100-coin price can't be paid, so the coin page opens instead. After
        // earning 150, the purchase leaves 150 - 100 = 50, written to player field 1.
        Shop.UnlockThisCatWithCoin();
        Assert.True(On(F<GameObject>(Shop, "coinPageUI")));
        Assert.Equal(0, Cats.GetBumperCatWithId("CAT_1").owned);
        Shop.CloseSelectedShopMenu(1);
        G.EarnCoin(150);
        Run(0.5f);
        Shop.UnlockThisCatWithCoin();
        Shows("coinAmountText: 50");
        Shows("equipThisButton (button)");
        Assert.Equal("50", PlayerField(1));
        Assert.Contains("CAT_1,0,1|", Save("cats"));
    }

    [Fact]
    public void EquipChangesTheMenuCatAndKeepsIt()
    {
        // CAT_1 is saved as owned, so it can be equipped without buying it.
        PlayerPrefs.SetString("cats", "CAT_1,0,1|");
        Restart();
        Shop.OpenShopMenu(0);
        Cmd("drag 800 200");
        Shop.UseThisCat();
        Run(0.6f);
        Assert.Equal("CAT_1", Player.id);
        Assert.Equal("CAT_1", Save("lastcat"));
        Assert.False(F<Canvas>(Shop, "shopCanvas").enabled);
        Assert.True(G.mainMenuCanvas.enabled);
        Restart();
        Assert.Equal("CAT_1", Player.id);
        // After the restart only the equipped cat sits under the menu cat's parent; no default cat
        // is added beside it.
        Assert.Equal(1, Player.transform.parent.childCount);
    }

    [Fact]
    public void CoinPageShowsPricedContainersOnly()
    {
        Shop.OpenShopMenu(1);
        // The coin button stays off while the coin page is open and comes back when the page
        // closes.
        Assert.False(G.getCoinButton.interactable);
        Run(0.6f);
        string[] screen = Show();
        Assert.Contains("watchAdEarnCoinText: $0.99", screen);
        Assert.Contains("starPackPriceText: $4.99", screen);
        Assert.Contains("allAccessPriceText: $9.99", screen);
        Shop.CloseSelectedShopMenu(1);
        Assert.False(On(F<GameObject>(Shop, "coinPageUI")));
        Assert.False(On(F<GameObject>(Shop, "starPackContainer")));
        Assert.True(G.getCoinButton.interactable);
        // The store reads prices only when it initializes, so after the restart the two products
        // with empty prices have their containers hidden.
        UnityPurchasing.prices["com.lifebelt.coinst1"] = UnityPurchasing.prices["com.lifebelt.allaccess"] = string.Empty;
        Restart();
        Shop.OpenShopMenu(1);
        Run(0.6f);
        Assert.False(On(F<GameObject>(Shop, "watchAdEarnCoinContainer")));
        Assert.False(On(F<GameObject>(Shop, "allAccessContainer")));
    }

    [Fact]
    public void AdCoinsOrTheNoAdsWarning()
    {
        // One rewarded video pays 50 coins. With ads off, the warning panel shows instead and the
        // coins stay at 50.
        Shop.OnWatchAdToEarnCoin();
        Run(1.5f);
        Shows("coinAmountText: 50");
        Assert.Equal(1, IronSource.Agent.rewardedVideosShown);
        Cmd("ads off");
        Shop.OnWatchAdToEarnCoin();
        Run(1.5f);
        Assert.True(On(G.noAdsWarningPanel));
        Assert.Equal("50", PlayerField(1));
    }

    [Fact]
    public void DeclinedPurchaseGrantsNothingApprovedAllAccessGrantsAll()
    {
        // With approvePurchases false the store declines, so nothing is granted and the no-ads
        // button stays. Once approved, all access owns every cat and sets player fields 8 and 9 to
        // 1, and its id is kept in "iapinventory".
        Shop.BuyIAP("com.lifebelt.allaccess");
        Assert.Equal(0, Cats.GetBumperCatWithId("CAT_7").owned);
        Assert.True(On(G.mainMenuNoAdsIAPButton));
        UnityPurchasing.approvePurchases = true;
        Shop.BuyIAP("com.lifebelt.allaccess");
        Assert.All(Cats.GetAllBumperCats(), _c => Assert.Equal(1, _c.owned));
        Assert.False(On(G.mainMenuNoAdsIAPButton));
        Assert.Equal(("1", "1"), (PlayerField(8), PlayerField(9)));
        Assert.Equal("com.lifebelt.allaccess|", Save("iapinventory"));
        Assert.DoesNotContain(",0|", Save("cats"));
    }

    [Fact]
    public void RestoreGrantsWhatTheSavedInventoryHolds()
    {
        UnityPurchasing.approvePurchases = true;
        Shop.BuyIAP("com.lifebelt.noads");
        Assert.Equal("com.lifebelt.noads|", Save("iapinventory"));
        // An empty player save puts the ads flag back to 0. Only RestoreIAPLocally, reading
        // "iapinventory", can then grant no-ads (player field 9) and the cat product's CAT_8.
        PlayerPrefs.SetString("player", "");
        PlayerPrefs.SetString("iapinventory", "com.lifebelt.noads|com.lifebelt.cat|");
        Restart();
        Assert.Equal(0, G.GetIntAds());
        Shop.RestoreIAPLocally();
        Assert.Equal("1", PlayerField(9));
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_8").owned);
        Assert.Equal("com.lifebelt.noads|com.lifebelt.cat|", Save("iapinventory"));
        // The restored cat is written to the "cats" save, so it stays owned after another restart.
        Restart();
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_8").owned);
    }

    [Fact]
    public void GrowthAdGrowsTheCatOnceForTheMatch()
    {
        // The growth ad scales the player to 1.5 once: its button hides, a second press plays no
        // second video, and the size carries into the match.
        G.OnAdGrowthButton();
        Assert.False(On(G.adGrowthButton));
        Run(0.6f);
        Assert.Equal(1.5f, Player.transform.localScale.x, 3);
        G.OnAdGrowthButton();
        Run(0.6f);
        Assert.Equal(1.5f, Player.transform.localScale.x, 3);
        Assert.Equal(1, IronSource.Agent.rewardedVideosShown);
        StartMatch();
        Assert.Equal(1.5f, Player.transform.localScale.x, 3);
    }

    [Fact]
    public void PlayAMatchToAWinAndEarnTheRewards()
    {
        // A first start shows the newbie panel after 2.3 s. Closing it leads to the countdown and
        // tutorial, and 3.3 s later the match is on.
        G.OnStartButton();
        Run(2.3f);
        Assert.True(On(G.newbiePanel));
        G.ToggleNewbiePanel(false);
        Run(1.5f);
        Assert.True(On(G.countdownPanel) && On(G.tutorialPanel));
        Run(3.3f);
        Assert.True(G.GetIsMatchStarted());
        Assert.False(On(G.countdownPanel));
        BumperCat bot = Bots[0];
        Vector3 from = bot.transform.position;
        // 0.2 s is long enough for a bot to pick a target other than itself and move more than
        // 0.5.
        Run(0.2f);
        Assert.True(bot.target != null && bot.target != bot);
        Assert.True(Vector3.Distance(from, bot.transform.position) > 0.5f);
        Win();
        string[] screen = Show();
        Assert.Contains("rankingText: 1st", screen);
        Assert.Contains("totalKillText: 5", screen);
        Assert.Contains("expGetText: +50", screen);
        Assert.Contains("coinGetText: +100", screen);
        Assert.True(On(G.winHeader));
        // 0.7 s after quitting the reward icons are in flight. After 1.3 s more they have landed
        // in the totals: 100 coins and 50 of rank one's 100 exp.
        G.OnQuitMatchButton();
        Run(0.7f);
        Assert.Contains(G.flyingRewardPocket.Cast<Transform>(), _t => On(_t));
        Run(1.3f);
        screen = Show();
        Assert.Contains("coinAmountText: 100", screen);
        Assert.Contains("expAmountText: 50/100", screen);
        Assert.True(G.mainMenuCanvas.enabled && !G.matchCanvas.enabled);
        Assert.Equal("1", PlayerField(10));
    }

    [Fact]
    public void BumpsPointsAndTheCriticalHitRetarget()
    {
        StartMatch();
        BumperCat a = Bots[0], b = Bots[1], c = Bots[2];
        // The collision records each cat as the other's last hitter, with the player as number 0,
        // and pushes the bot at a speed of 10.
        Engine.Collide(Player.gameObject, a.gameObject);
        Assert.Equal(0, a.GetLastHitByPlayerId());
        Assert.Equal(a.playerNumber, Player.GetLastHitByPlayerId());
        Assert.Equal(10f, a.rigidbodyRef.velocity.magnitude, 2);
        // Touching the water counts as a bump-off by the last hitter, the player, whose point
        // lifts the scale to 1.1 and collisionPower from 10 to 12.
        Engine.Trigger(a.gameObject, Water);
        Shows("killFeedText: Player bumped off " + a.playerName);
        Shows("killCountText: 1");
        Assert.Equal(1.1f, Player.transform.localScale.x, 3);
        Assert.Equal(12f, Player.collisionPower);
        b.target = Player;
        // b's velocity is zeroed first, so the speed measured afterwards comes only from the
        // critical hit: c's collisionPower times b's criticalMultiplier.
        b.rigidbodyRef.velocity = Vector3.zero;
        Engine.Trigger(b.bumpers, c.gameObject);
        Assert.Same(c, b.target);
        Assert.NotSame(c, c.target);
        Assert.Equal((c.playerNumber, b.playerNumber), (b.GetLastHitByPlayerId(), c.GetLastHitByPlayerId()));
        Assert.Equal(c.collisionPower * b.criticalMultiplier, b.rigidbodyRef.velocity.magnitude, 2);
        Assert.Equal("Critical", b.bumperCatAnim.state);
    }

    [Fact]
    public void JoystickSteersTheCatAndTheCameraFollows()
    {
        StartMatch();
        Vector3 start = Player.transform.position;
        // Dragging right moves the player towards +x and turns it to a yaw of 90 degrees. The move
        // is made on the transform, so the rigidbody's velocity stays 0.
        Cmd("drag 300 800");
        Assert.True(Player.transform.position.x > start.x + 1);
        Assert.Equal(90f, Player.transform.localEulerAngles.y, 1);
        Assert.Equal(0f, Player.rigidbodyRef.velocity.magnitude);
        start = Player.transform.position;
        // This drag moves the player towards -z with x unchanged. The camera must then sit at the
        // player's position plus its offset.
        Cmd("drag 540 540 900 100");
        Assert.True(Player.transform.position.z < start.z - 1 && Math.Abs(Player.transform.position.x - start.x) < 0.01f);
        Vector3 cam = G.camFollowScriptRef.transform.position;
        Assert.True((cam - Player.transform.position - G.camFollowScriptRef.offset).magnitude < 0.01f);
    }

    [Fact]
    public void FallingOffOffersTheSaveDeclineLosesConfirmRevives()
    {
        StartMatch();
        BumperCat bot = Bots[0];
        BumpOff(bot, Player);
        // 1.6 s after falling off, the offer to save the cat with an ad shows. Declining ends the
        // match as a loss naming the bot as hitter; confirming plays one video and puts the player
        // back in.
        Run(1.6f);
        Shows("saveCatWatchAdPanel (panel)");
        G.RejectToSaveCatWithAds();
        Run(2.5f);
        Assert.False(On(G.saveCatWatchAdPanel));
        Assert.True(On(G.resultPanel) && On(G.loseHeader));
        Assert.Contains("Bumped off by", G.loseHeader.text);
        Assert.Contains(bot.playerName, G.loseHeader.text);
        Quit();
        StartMatch();
        BumpOff(null, Player);
        Run(1.6f);
        G.ConfirmToSaveCatWithAds();
        Run(1f);
        Assert.Equal(1, IronSource.Agent.rewardedVideosShown);
        Assert.True(On(Player) && !Player.isEliminated);
        Assert.False(On(G.saveCatWatchAdPanel) || On(G.resultPanel));
    }

    [Fact]
    public void DoubleRewardWithAnAd()
    {
        StartMatch();
        Lose();
        // A loss pays 25 coins. The ad doubles it to 50 and the exp shown to 20, hides the offer,
        // and the doubled 50 is what lands on quitting.
        Shows("coinGetText: +25");
        G.WatchAdDoubleReward();
        Run(1f);
        string[] screen = Show();
        Assert.Contains("coinGetText: +50", screen);
        Assert.Contains("expGetText: +20", screen);
        Assert.False(On(G.doubleRewardContainer));
        Assert.Equal(1, IronSource.Agent.rewardedVideosShown);
        Quit();
        Shows("coinAmountText: 50");
    }

    [Fact]
    public void InterstitialAfterAnEvenMatchCountButNotTheFirstSinceLaunch()
    {
        SavePlayer(_played: 2);
        Restart();
        // From 2 played, the first match brings the count to 3, so no interstitial shows. The rate
        // prompt that 3 opens is closed, and the second match, at 4, shows one.
        StartMatch();
        Lose();
        Quit();
        Assert.Equal(0, IronSource.Agent.interstitialsShown);
        G.ToggleRateUsUi(false);
        StartMatch();
        Lose();
        Quit();
        Assert.Equal(1, IronSource.Agent.interstitialsShown);
    }

    [Fact]
    public void RankUpShowsTheLevelPanelAndUnlocksRankCats()
    {
        // 120 exp from 0 crosses into Silver at 100. That opens the level panel, unlocks the rank
        // cat CAT_4 and leaves 20 of Silver's 200.
        G.EarnExp(120);
        Run(1f);
        Assert.True(On(G.levelUpSequenceUIPanel));
        Assert.Equal("Silver", G.levelUpSequenceCurrentLevelName.text);
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_4").owned);
        Assert.Contains("rankUpSFX", string.Join(",", Show()));
        G.CloseLevelUpSequenceUI();
        Assert.False(On(G.levelUpSequenceUIPanel));
        Shows("rankNameText: Silver");
        Shows("expAmountText: 20/200");
    }

    [Fact]
    public void RateShowsAtTheSetMatchCountAndOpensTheStore()
    {
        SavePlayer(_played: 2);
        Restart();
        // The prompt waits for the quit, not the result screen. Confirming opens the store page
        // and sets player field 11 to 1.
        StartMatch();
        Lose();
        Assert.False(On(G.rateUsPanel));
        Quit();
        Assert.True(On(G.rateUsPanel));
        G.ConfirmRate();
        Run(0.3f);
        Shows("opened: " + GameManager.androidRateUrl);
        Assert.False(On(G.rateUsPanel));
        Assert.Equal("1", PlayerField(11));
    }

    [Fact]
    public void BackKeyOpensQuitOrClosesTheOpenPanel()
    {
        // Escape opens the quit panel from the main menu; otherwise it closes the top panel: audio
        // settings, the shop, or the coin page over the shop.
        Cmd("key Escape");
        Assert.True(On(G.quitGamePanel));
        G.ToggleQuitGameUI(false);
        Run(0.6f);
        Audio.ToggleAudioUI(true);
        Cmd("key Escape");
        Run(0.6f);
        Assert.False(On(F<GameObject>(Audio, "audioSettingsUI")) || On(G.quitGamePanel));
        Shop.OpenShopMenu(0);
        Cmd("key Escape");
        Run(0.6f);
        Assert.False(F<Canvas>(Shop, "shopCanvas").enabled);
        Shop.OpenShopMenu(1);
        Cmd("key Escape");
        Assert.False(On(F<GameObject>(Shop, "coinPageUI")));
        Cmd("key Escape");
        // A badge of 3 is set so that confirming the quit can be seen to clear it.
        UTNotifications.Manager.Instance.badge = 3;
        G.ConfirmQuitGame();
        Run(0.6f);
        Assert.False(On(G.quitGamePanel));
        Assert.Equal(0, UTNotifications.Manager.Instance.badge);
    }

    [Fact]
    public void ADayCatUnlocksAtStartWithNoticeAndAlert()
    {
        // A saved last play time a minute in the past makes this start count another day played.
        // That brings CAT_5 (Regular) to progress 2 and unlocks it with a notice and an alert.
        SavePlayer(_playTime: DateTime.UtcNow.AddMinutes(-1).ToString());
        Restart();
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_5").owned);
        Assert.Contains("CAT_5,2,1|", Save("cats"));
        Shows(@"notiText: Regular\n<color=green>UNLOCKED</color>");
        Assert.True(On(F<GameObject>(Cats, "alertGO")));
        Assert.Equal("CAT_5|", Save("alert"));
    }

    /// <summary>
    /// Mission 3, play 2 matches, starts at 1 of 2, so one match completes it. The 125 coins are
    /// the loss's 25 plus the 100 reward.
    /// </summary>
    [Fact]
    public void DailyMissionProgressesFromMatchesAndPaysOnce()
    {
        PlayerPrefs.SetString("daily", Today + "|3|1|0|");
        Restart();
        Shows("missionText: Play 2 matches");
        Shows("progressText: 1/2");
        StartMatch();
        Lose();
        Quit();
        Shows("progressText: 2/2");
        Assert.True(Daily.collectButton.interactable);
        Daily.OnCollectDailyReward();
        Run(0.5f);
        Shows("coinAmountText: 125");
        Assert.True(On(Daily.completedMark));
        Assert.False(Daily.collectButton.interactable);
    }

    [Fact]
    public void DaysPlayedRemindersAndTheBadgeClearedOnResume()
    {
        // Start schedules reminders 1 and 2, the second about a day away (86000 to 86400 seconds).
        // Pausing and resuming clears the badge and hides the notifications already shown.
        var n = UTNotifications.Manager.Instance;
        Assert.Equal("1", PlayerField(6));
        Assert.Equal(new[] { 1, 2 }, n.scheduled.Select(_s => _s.id).OrderBy(_i => _i));
        Assert.InRange(n.scheduled.Single(_s => _s.id == 2).seconds, 86000, 86400);
        n.badge = 4;
        int hidden = n.hideAllCount;
        Cmd("pause");
        Cmd("resume");
        Assert.Equal(0, n.badge);
        Assert.True(n.hideAllCount > hidden);
        SavePlayer(_playTime: DateTime.UtcNow.AddMinutes(-1).ToString());
        Restart();
        Assert.Equal("2", PlayerField(6));
    }

    [Fact]
    public void WinningTheLastMapPaysTheGrandPrix()
    {
        // From map 1 the match is on Harbor. Winning it wraps map progress to 0 and the Meadow
        // background, and pays the grand prix: 100 for the win plus 500 makes 600. Fields 12 and
        // 13 end as 0 and 1.
        SavePlayer(_played: 1, _map: 1);
        Restart();
        Assert.Equal("HarborBG", G.bgRenderer.sprite.name);
        StartMatch();
        Assert.Equal("Harbor", Water.transform.parent.name);
        Win();
        Quit();
        Assert.Equal("MeadowBG", G.bgRenderer.sprite.name);
        Shows("coinAmountText: 600");
        Assert.Equal(("0", "1"), (PlayerField(12), PlayerField(13)));
    }

    [Fact]
    public void CheatPanelOverridesMapGivesCoinsAndClearsData()
    {
        Cheat cheat = Cheat.instance;
        cheat.ToggleCheatInterface(true);
        Assert.True(On(cheat.cheatInterface));
        // The FPS readout must read 59 or 60. Map 1 and 40 coins take effect after the panel
        // closes, and clearing player data brings the coins back to 0 after a restart.
        Assert.Matches("^FPS: (59|60)$", cheat.fpsText.text);
        Cmd("set Cheat.mapModifierInput.text 1");
        cheat.OnInputMapId();
        Cmd("set Cheat.coinModifierInput.text 40");
        cheat.OnInputCoinAmount();
        cheat.ToggleCheatInterface(false);
        Run(0.5f);
        Shows("coinAmountText: 40");
        G.OnStartButton();
        Run(1f);
        Assert.Equal("Harbor", Water.transform.parent.name);
        cheat.OnClearPlayerData();
        Restart();
        Shows("coinAmountText: 0");
    }

    [Fact]
    public void MusicSoundsAndTheRelay()
    {
        Shows("played bgmPlayer: gameBGM");
        // With sound off, the bots' cat sources and a splash's own source play at volume 0. goSFX
        // sent through that splash plays on sfxPlayer, which the screen marks as muted.
        Cmd("set AudioManager.soundToggle.isOn false");
        StartMatch();
        Assert.Equal(0f, Bots[0].catAS.volume);
        string[] screen = Show();
        Assert.Contains("played bgmPlayer: noBGM, mapBGM0", screen);
        Assert.Contains("played stingerPlayer: camIntroStinger", screen);
        G.SpawnSplashAtPos(Vector3.zero);
        AudioManagerChild splash = Engine.Objects.Select(_go => _go.GetComponent<AudioManagerChild>()).First(_c => _c != null && On(_c));
        Assert.Equal(0f, splash.childAS.volume);
        Assert.Equal("splashSFX", splash.childAS.played.Single().name);
        splash.ChildPlayGoSFX();
        Assert.Contains("played sfxPlayer (muted): goSFX", Show());
    }
}
