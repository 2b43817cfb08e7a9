// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): how serious a notification is.
namespace Jalrizo.Abp.Notification.Notifications;

/// <summary>通知级别</summary>
public enum NotificationSeverity
{
    Info = 0,
    Success = 1,
    Warn = 2,
    Error = 3,
    Fatal = 4
}
