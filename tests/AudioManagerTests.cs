/*
 * Checks how the "audio" save drives the toggles and the channel volumes. The save holds two
 * comma-separated values, sound first and then music, where 0 means off. Sound covers sfxPlayer
 * and loopSFXPlayer, and music covers bgmPlayer and stingerPlayer. The tests check the volumes on
 * load, when a toggle flips, and through a match.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioManagerTests : Play
{
    AudioSource Source(string _name) => F<AudioSource>(Audio, _name);

    [Fact]
    public void NoSaveStoresFullVolumesAndASavedZeroTurnsItsToggleOff()
    {
        Assert.Equal("1,1", Save("audio"));
        PlayerPrefs.SetString("audio", "0,1");
        Restart();
        Assert.False(F<Toggle>(Audio, "soundToggle").isOn);
        Assert.True(F<Toggle>(Audio, "musicToggle").isOn);
        Assert.Equal((0f, 0f, 1f), (Source("sfxPlayer").volume, Source("loopSFXPlayer").volume, Source("bgmPlayer").volume));
    }

    [Fact]
    public void TogglesSetTheirChannelsVolumes()
    {
        Cmd("set AudioManager.musicToggle.isOn false");
        Assert.Equal((0f, 0f, 1f), (Source("bgmPlayer").volume, Source("stingerPlayer").volume, Source("sfxPlayer").volume));
        Cmd("set AudioManager.soundToggle.isOn false");
        Assert.Equal((0f, 0f), (Source("sfxPlayer").volume, Source("loopSFXPlayer").volume));
        Cmd("set AudioManager.musicToggle.isOn true");
        Assert.Equal((1f, 1f), (Source("bgmPlayer").volume, Source("stingerPlayer").volume));
    }

    [Fact]
    public void MutedMusicStaysSilentThroughTheMatchFade()
    {
        Cmd("set AudioManager.musicToggle.isOn false");
        StartMatch();
        Assert.Equal("mapBGM0", Source("bgmPlayer").clip.name);
        Assert.Equal(0f, Source("bgmPlayer").volume);
        // Leaving the match fades the music back to the menu, and a muted bgmPlayer must stay at 0
        // through that fade.
        Lose();
        Quit();
        Assert.Equal(0f, Source("bgmPlayer").volume);
    }
}
