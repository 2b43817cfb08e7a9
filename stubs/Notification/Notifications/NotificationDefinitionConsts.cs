// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): names of notification definitions.
namespace Jalrizo.Abp.Notification.Notifications;

public static class NotificationDefinitionConsts
{
    public static class SystemNotificationDefinitionKeys
    {
        /// <summary>系统通知</summary>
        public const string NotificationName = "Notification.System";
    }
}
