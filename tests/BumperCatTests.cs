/*
 * Covers what a BumperCat bump-off scores: the hitter's point, kill and growth, a fall with no
 * hitter, and the elimination order and retargeting. BumpOff takes the hitter first, and null
 * means nobody hit the cat.
 */
using UnityEngine;
using Xunit;

public class BumperCatTests : Play
{
    [Fact]
    public void APointGrowsTheHitterInEveryStat()
    {
        StartMatch();
        BumperCat a = Bots[0], b = Bots[1];
        BumpOff(a, b);
        Assert.Equal((1, 1), (a.point, a.kill));
        Assert.Equal(1.1f, a.transform.localScale.x, 3);
        Assert.Equal((12f, 5.25f, 5.25f), (a.collisionPower, a.speed, a.agent.speed));
        Assert.Equal(1.1f, a.rigidbodyRef.mass, 3);
        // killCountText counts only the player's kills, and here the hitter was a bot, so it stays
        // 0.
        Shows("killCountText: 0");
    }

    [Fact]
    public void AFallWithNoHitterScoresNothing()
    {
        StartMatch();
        BumperCat a = Bots[0];
        BumpOff(null, a);
        Shows("killFeedText: " + a.playerName + " fell off");
        Assert.All(Bots, _c => Assert.Equal(0, _c.point));
    }

    [Fact]
    public void TheFirstOutRanksLastAndTheOthersRetarget()
    {
        StartMatch();
        BumperCat a = Bots[0], b = Bots[1], c = Bots[2];
        c.target = b;
        BumpOff(null, a);
        BumpOff(null, b);
        Assert.Equal((0, 1), (a.deathOrder, b.deathOrder));
        Assert.True(a.isEliminated && !On(a) && !On(b));
        // Six cats start the match (Win reports five kills), so after two fall, 6 - 2 = 4 remain.
        Assert.Equal(4, G.GetRemainingInMatchBumperCatCount());
        Assert.True(c.target != b && c.target != c && !c.target.isEliminated);
    }
}
