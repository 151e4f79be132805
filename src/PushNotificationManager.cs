using UnityEngine;

/// <summary>
/// Singleton that schedules the comeback reminder for when the next play day starts.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    public static PushNotificationManager instance { get; private set; }

    public string reminderTitle = "Your cats miss you!";
    public string reminderText = "A new day of bumping is waiting.";

    /// <summary>
    /// Id 2, so the reminder does not replace CatManager's new-cat notice (id 1).
    /// </summary>
    private const int ReminderId = 2;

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
    /// Must run after GameManager has counted the days played, so GetNextPlayTime is up to date.
    /// </summary>
    public void Initialize()
    {
        int secondsLeft = GameManager.instance.GetNextPlayTime();
        UTNotifications.Manager.Instance.ScheduleNotification(secondsLeft, reminderTitle, reminderText, ReminderId, null, null, 1, null);
    }
}
