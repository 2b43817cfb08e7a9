// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here):
// keeps every notification sent in this process, so a host or a test can read what was sent.
using System.Collections.Generic;
using Volo.Abp.DependencyInjection;

namespace Jalrizo.Abp.Notification.Notifications;

public class SentNotificationStore : ISingletonDependency
{
    private readonly List<SendNotificationDto> _sent = new();

    /// <summary>A copy of the notifications sent so far, oldest first.</summary>
    public IReadOnlyList<SendNotificationDto> Sent
    {
        get
        {
            lock (_sent)
            {
                return _sent.ToArray();
            }
        }
    }

    public void Add(SendNotificationDto notification)
    {
        lock (_sent)
        {
            _sent.Add(notification);
        }
    }
}
