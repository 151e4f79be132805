/*
 * Tests the "daily" save. It holds the date, mission index, progress and collected flag joined by
 * bars, followed by the cat ids already counted today. Mission writes such a save and restarts so
 * the manager loads it. Progress is clamped, a stale date starts a fresh mission, and both rewards
 * and cats count only once.
 */
using System;
using UnityEngine;
using Xunit;

public class DailyMissionManagerTests : Play
{
    static void Mission(int _index, int _progress, int _collected = 0, string _date = null)
    {
        PlayerPrefs.SetString("daily", (_date ?? Today) + "|" + _index + "|" + _progress + "|" + _collected + "|");
        Restart();
    }

    [Fact]
    public void ProgressStaysWithinZeroAndMax()
    {
        Mission(0, 1);
        // Mission 0 has a maximum of 3. Adding 5 to 1 clamps to 3, which fills the bar to 1, and
        // then 3 - 9 clamps to 0.
        Daily.UpdateTodayMission(5);
        Shows("progressText: 3/3");
        Assert.Equal("1", Daily.progressBar.fillAmount.ToString());
        Daily.UpdateTodayMission(-9);
        Shows("progressText: 0/3");
        Assert.StartsWith(Today + "|0|0|0|", Save("daily"));
    }

    [Fact]
    public void ANewDayStartsANewMission()
    {
        Mission(0, 3, 1, DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd"));
        Assert.StartsWith(Today + "|", Save("daily"));
        Assert.Equal(0, Daily.GetTodayMission().currentProgress);
        Assert.False(On(Daily.completedMark));
        Assert.EndsWith("|0|0|", Save("daily"));
    }

    [Fact]
    public void EachCatCountsOnceADay()
    {
        Mission(5, 0);
        Assert.True(Daily.UpdateCatUsed("CAT_0"));
        Assert.False(Daily.UpdateCatUsed("CAT_0"));
        Restart();
        Assert.False(Daily.UpdateCatUsed("CAT_0"));
        Assert.True(Daily.UpdateCatUsed("CAT_1"));
        Assert.EndsWith("|CAT_0,CAT_1,", Save("daily"));
    }

    [Fact]
    public void MatchesWithTheSameCatCountOnce()
    {
        Mission(5, 0);
        StartMatch();
        Lose();
        Quit();
        Shows("progressText: 1/2");
        StartMatch();
        Lose();
        Quit();
        // The second match uses the same cat, so mission 5, which counts different cats, stays at
        // 1 of 2.
        Shows("progressText: 1/2");
    }

    [Fact]
    public void ALossResetsAnUnfinishedWinRow()
    {
        Mission(2, 1);
        StartMatch();
        // Mission 2 counts wins in a row, so this loss drops its 1 back to 0 before the match is
        // even quit.
        Lose();
        Assert.Equal("0/2", Daily.progressText.text);
    }

    [Fact]
    public void TheRewardIsCollectedOnce()
    {
        Mission(1, 1);
        Daily.OnCollectDailyReward();
        Daily.OnCollectDailyReward();
        Run(0.5f);
        Shows("coinAmountText: 100");
        Restart();
        Assert.True(On(Daily.completedMark));
        Assert.False(Daily.collectButton.interactable);
    }
}
