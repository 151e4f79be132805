/*
 * Tests Cheat's overrides. Unlocking every cat must last across a restart, a map id past the last
 * map is rejected, and a map progress override picks the match's map while the saved progress
 * stays as it was.
 */
using System.Linq;
using Xunit;

public class CheatTests : Play
{
    static Cheat Cheat => Cheat.instance;

    [Fact]
    public void UnlockAllCatsSurvivesARestart()
    {
        Cheat.OnUnlockAllCats();
        Restart();
        Assert.All(Cats.GetAllBumperCats(), _c => Assert.Equal(1, _c.owned));
        Assert.Equal(Cats.GetAllBumperCats().Length, Cats.GetCatAlertCount());
    }

    [Fact]
    public void AnOutOfRangeMapFallsBackAndReopeningClears()
    {
        Cmd("set Cheat.mapModifierInput.text 7");
        Cheat.OnInputMapId();
        Assert.Equal(-1, Cheat.GetMapIndex());
        Cmd("set Cheat.mapModifierInput.text 1");
        Cheat.OnInputMapId();
        // Reopening the panel clears the map 1 override set just before, so the match opens on the
        // default Meadow rather than on Harbor.
        Cheat.ToggleCheatInterface(true);
        G.OnStartButton();
        Run(1f);
        Assert.Equal("Meadow", Water.transform.parent.name);
    }

    [Fact]
    public void AMapProgressOverrideSetsTheProgress()
    {
        Cmd("set Cheat.mapProgressInput.text 1");
        Cheat.OnInputMapProgress();
        StartMatch();
        Assert.Equal("Harbor", Water.transform.parent.name);
        Assert.Equal(1, G.GetMapProgress());
        Assert.Equal(0, Cheat.GetMapProgress());
    }
}
