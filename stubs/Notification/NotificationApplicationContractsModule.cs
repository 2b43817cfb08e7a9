// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): its contracts module.
using Volo.Abp.Modularity;

namespace Jalrizo.Abp.Notification;

/// <summary>
/// Notification contracts module; its services are registered by convention from this assembly.
/// </summary>
public class NotificationApplicationContractsModule : AbpModule
{
}
