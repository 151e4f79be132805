using UnityEngine;

/// <summary>
/// Singleton that logs the game's events; no analytics service is attached.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance { get; private set; }

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Logs a watched ad by placement: 0 interstitial, 1 save the cat, 2 double reward, 3 growth.
    /// </summary>
    public void AdWatchedFor(int _placement)
    {
        string placementName;
        switch (_placement)
        {
            case 0:
                placementName = "interstitial";
                break;
            case 1:
                placementName = "save the cat";
                break;
            case 2:
                placementName = "double reward";
                break;
            case 3:
                placementName = "growth";
                break;
            default:
                placementName = "placement " + _placement;
                break;
        }
        Debug.Log("Ad watched for " + placementName);
    }
}
