/*
 * Tests CatManager's saves and the unlock counters. The "cats" save holds one record per cat: id,
 * progress and owned, joined by commas, with each record ended by a bar. The "alert" save lists
 * the ids waiting for the shop's new-cat badge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatManagerTests : Play
{
    [Fact]
    public void SaveParsingPadsShortRecordsAndSkipsUnknownIds()
    {
        // CAT_1 lacks its owned field, XYZ is no known cat, and CAT_3 has only its id. The
        // rewritten save pads every record to three fields, drops XYZ and keeps the default CAT_0
        // owned.
        PlayerPrefs.SetString("cats", "CAT_1,1|XYZ,5,1|CAT_2,0,1|CAT_3|");
        Restart();
        BumperCat tabby = Cats.GetBumperCatWithId("CAT_1"), brawler = Cats.GetBumperCatWithId("CAT_3");
        Assert.Equal((1, 0), (tabby.currentProgress, tabby.owned));
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_2").owned);
        Assert.Equal((0, 0), (brawler.currentProgress, brawler.owned));
        Assert.StartsWith("CAT_0,0,1|CAT_1,1,0|CAT_2,0,1|CAT_3,0,0|", Save("cats"));
        Assert.DoesNotContain("XYZ", Save("cats"));
    }

    [Fact]
    public void EachUnlockTypeReadsItsOwnCounter()
    {
        PlayerPrefs.SetString("player", "Player|0|1|120|1|2|1|" + System.DateTime.UtcNow.AddHours(1) + "|1|0|3|0|0|0|");
        Restart();
        Cats.UpdateDummyCatProgress();
        string[] owned = Cats.GetAllBumperCats().Where(_c => _c.owned == 1).Select(_c => _c.id).ToArray();
        Assert.Equal(new[] { "CAT_0", "CAT_2", "CAT_4", "CAT_6", "CAT_7", "CAT_8", "BAL_0" }, owned);
        Assert.Equal(2, Cats.GetBumperCatWithId("CAT_3").currentProgress);
        Assert.Equal(1, Cats.GetBumperCatWithId("CAT_5").currentProgress);
        // WIN and PLAY wait for the result screen; the others pop up at once.
        Assert.Equal(2, F<List<NotificationObject>>(G, "standByNotification").Count);
        Assert.Equal(6, Cats.GetCatAlertCount());
    }

    [Fact]
    public void AlertsAreSavedRemovedByIdAndReloaded()
    {
        Cats.AddCatToAlert("CAT_1");
        // Adding the same id twice must leave a single entry, because one remove takes CAT_1 out
        // entirely.
        Cats.AddCatToAlert("CAT_1");
        Cats.AddCatToAlert("CAT_2");
        Cats.RemoveCatAlert("CAT_1");
        Assert.Equal("CAT_2|", Save("alert"));
        Restart();
        Assert.True(Cats.CheckForCatIdInAlert("CAT_2"));
        Assert.True(On(F<GameObject>(Cats, "alertGO")));
    }
}
