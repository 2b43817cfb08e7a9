// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): its contracts module.
using Volo.Abp.Modularity;

namespace Jalrizo.Abp.Notification;

public class NotificationApplicationContractsModule : AbpModule
{
}
