// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): a notification to send.
using System.Collections.Generic;

namespace Jalrizo.Abp.Notification.Notifications;

/// <summary>发送通知</summary>
public class SendNotificationDto
{
    /// <summary>通知名（通知定义）</summary>
    public string NotificationName { get; set; }

    /// <summary>接收用户</summary>
    public List<UserIdentifer> UserIds { get; set; } = new();

    public NotificationSeverity Severity { get; set; } = NotificationSeverity.Info;

    public MessageNotificationData Data { get; set; }
}
