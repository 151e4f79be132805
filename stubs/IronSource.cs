// Stands in for the ad network's SDK (IronSource.Agent). An ad "shows" at once and nothing is
// displayed; a rewarded video and a loaded interstitial are available unless adsAvailable is false.
public class IronSource
{
    /// <summary>False makes every ad unavailable (the no-ads paths).</summary>
    public static bool adsAvailable = true;

    public static IronSource Agent { get; } = new IronSource();

    /// <summary>Counts of the ads shown, for the host and tests.</summary>
    public int rewardedVideosShown, interstitialsShown;
    private bool interstitialLoaded = true;

    public void loadInterstitial()
    {
        interstitialLoaded = true;
    }

    public bool isInterstitialReady()
    {
        return adsAvailable && interstitialLoaded;
    }

    /// <summary>Shows the loaded interstitial; the next needs loadInterstitial first.</summary>
    public void showInterstitial()
    {
        if (!isInterstitialReady())
            return;
        interstitialLoaded = false;
        interstitialsShown++;
    }

    public bool isRewardedVideoAvailable()
    {
        return adsAvailable;
    }

    public void showRewardedVideo()
    {
        if (adsAvailable)
            rewardedVideosShown++;
    }
}
