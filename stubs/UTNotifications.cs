// Stands in for the phone's notification service (namespace UTNotifications). Nothing is shown:
// the scheduled notifications and the badge are kept so the host and tests can read them.
using System.Collections.Generic;

namespace UTNotifications
{
    public class Manager
    {
        /// <summary>A scheduled notification as the stand-in keeps it.</summary>
        public class Scheduled
        {
            public int id, seconds;
        }

        public static Manager Instance { get; } = new Manager();

        /// <summary>Scheduled notifications; scheduling an id that exists replaces it.</summary>
        public List<Scheduled> scheduled = new List<Scheduled>();
        public int badge;
        /// <summary>How many times HideAllNotifications was called.</summary>
        public int hideAllCount;

        public void Initialize(bool _willHandleReceivedNotifications, int _startId, bool _incrementalId)
        {
        }

        public void SetBadge(int _badge)
        {
            badge = _badge;
        }

        public void HideAllNotifications()
        {
            hideAllCount++;
        }

        public void ScheduleNotification(int _triggerInSeconds, string _title, string _text, int _id,
            IDictionary<string, string> _userData, string _notificationProfile, int _badgeNumber, ICollection<string> _buttons)
        {
            scheduled.RemoveAll(_n => _n.id == _id);
            scheduled.Add(new Scheduled { id = _id, seconds = _triggerInSeconds });
        }
    }
}
