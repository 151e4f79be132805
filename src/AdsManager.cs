using UnityEngine;

/// <summary>
/// Singleton over the ad network: rewarded videos and interstitials.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance { get; private set; }

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public bool IsRewardedVideoReady()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public void ShowRewardedVideo()
    {
        IronSource.Agent.showRewardedVideo();
    }

    public bool IsInterstitalReady()
    {
        return IronSource.Agent.isInterstitialReady();
    }

    public void ShowInterstitialAd()
    {
        IronSource.Agent.showInterstitial();
    }

    /// <summary>
    /// Called once the match is cleaned up: loads the next interstitial.
    /// </summary>
    public void FinishShowInterstitialAd()
    {
        IronSource.Agent.loadInterstitial();
    }
}
