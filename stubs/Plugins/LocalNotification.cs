// Stand-in for Plugin.LocalNotification: keeps the scheduled requests, cancels them, and prints them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    public enum NotificationRepeat
    {
        Daily = 1
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
        public NotificationRepeat RepeatType { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
    }

    public class NotificationCenter
    {
        public List<NotificationRequest> Scheduled { get; } = new List<NotificationRequest>();

        /// <summary>
        /// The request only replaces any kept one with its id and is printed, whereas the plugin
        /// schedules a real system notification.
        /// </summary>
        public Task<bool> Show(NotificationRequest request)
        {
            Scheduled.RemoveAll(r => r.NotificationId == request.NotificationId);
            Scheduled.Add(request);
            Console.WriteLine($"[notification] scheduled #{request.NotificationId} \"{request.Title}\" at {request.Schedule.NotifyTime:HH:mm}, {request.Schedule.RepeatType}");
            return Task.FromResult(true);
        }

        public bool CancelAll()
        {
            Scheduled.Clear();
            return true;
        }
    }

    public static class LocalNotificationCenter
    {
        public static NotificationCenter Current { get; } = new NotificationCenter();
    }
}
