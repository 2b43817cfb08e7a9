// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): the sending service as this module calls it.
using System.Threading.Tasks;

namespace Jalrizo.Abp.Notification.Notifications;

/// <summary>通知管理服务</summary>
public interface INotificationManagementAppService
{
    Task SendAsync(SendNotificationDto input);
}
