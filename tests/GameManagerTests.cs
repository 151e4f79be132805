/*
 * Tests GameManager's "player" save, a single bar-joined string of fields, and the rules that read
 * it. These are rank from exp, when the rate prompt shows, map progress wrapping into the grand
 * prix, the place after a match, and queued notices shown one at a time.
 */
using System;
using UnityEngine;
using Xunit;

public class GameManagerTests : Play
{
    [Fact]
    public void PlayerSaveRoundTripsEveryField()
    {
        string save = "Kit|250|1|120|2|7|3|" + DateTime.UtcNow.AddHours(1) + "|1|1|4|1|1|2|";
        PlayerPrefs.SetString("player", save);
        Restart();
        G.SaveData();
        Assert.Equal(save, Save("player"));
    }

    [Fact]
    public void LevelFollowsExpUpToMax()
    {
        // Gold shows 50 of 300 at 350 exp, so Gold starts at 300 exp. 700 exp is past the last
        // rank and shows MAX.
        SavePlayer(_exp: 350);
        Restart();
        Shows("rankNameText: Gold");
        Shows("expAmountText: 50/300");
        SavePlayer(_exp: 700);
        Restart();
        Shows("rankNameText: Diamond");
        Shows("expAmountText: MAX");
    }

    [Fact]
    public void RateAppShowsAtTheSetCountsUntilTheLast()
    {
        // Starting at 2 played, the prompt shows at 3, not at 4, and again at 6. A second check at
        // the same count says no.
        SavePlayer(_played: 2);
        Restart();
        Assert.False(G.CanShowRateApp());
        G.IncreaseMatchPlayed();
        Assert.True(G.CanShowRateApp());
        G.IncreaseMatchPlayed();
        Assert.False(G.CanShowRateApp());
        G.IncreaseMatchPlayed();
        G.IncreaseMatchPlayed();
        Assert.True(G.CanShowRateApp());
        Assert.False(G.CanShowRateApp());
    }

    [Fact]
    public void MapProgressNotifiesThenWrapsIntoTheGrandPrix()
    {
        // Progress 1 is Harbor. The next step wraps progress to 0 and counts one grand prix, whose
        // reward is 500 coins.
        G.IncreaseMapProgress();
        Assert.Equal(1, G.GetMapProgress());
        Shows(@"notiText: New Map Unlocked!\n<color=green>Harbor</color>");
        G.IncreaseMapProgress();
        Assert.Equal((0, 1), (G.GetMapProgress(), G.GetGrandPrixCompletedCount()));
        G.GiveOutGrandPrixReward();
        Run(1.2f);
        Shows("coinAmountText: 500");
    }

    [Fact]
    public void PlaceCountsTheCatsStillIn()
    {
        StartMatch();
        // Two bots out plus the player lost leaves 6 - 3 = 3 cats still in, so the player places
        // 4th.
        BumpOff(Player, Bots[0]);
        BumpOff(Player, Bots[1]);
        Lose(Bots[2]);
        string[] screen = Show();
        Assert.Contains("rankingText: 4th", screen);
        Assert.Contains("coinGetText: +55", screen);
        Assert.Contains("totalKillText: 2", screen);
    }

    [Fact]
    public void AnEmptyNameIsSavedAndLoadedFieldByField()
    {
        SavePlayer(_coin: 25);
        Restart();
        Cmd("set GameManager.nameInputField.text ");
        G.SetName();
        G.SaveData();
        Restart();
        Shows("coinAmountText: 25");
        Assert.True(On(G.nameInputFieldEmptyIcon));
    }

    [Fact]
    public void WaitingNoticesAreNotHandedOutAgain()
    {
        G.AddNotification(false, "Champ", "UNLOCKED");
        G.AddNotification(false, "Rookie", "UNLOCKED");
        G.StartCoroutine(G.ShowStandbyNotification());
        Run(0.1f);
        Shows(@"notiText: Champ\n<color=green>UNLOCKED</color>");
        Run(2.5f);
        Shows(@"notiText: Rookie\n<color=green>UNLOCKED</color>");
    }
}
