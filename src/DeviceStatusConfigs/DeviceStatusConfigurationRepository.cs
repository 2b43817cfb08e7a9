/*
 * Serves IDeviceStatusConfigurationRepository with only the inherited in-memory repository
 * operations; ITransientDependency has ABP register it, so each resolution gets a new instance.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs;

/// <summary>设备状态配置仓储, on the in-memory store.</summary>
public class DeviceStatusConfigurationRepository : InMemoryRepository<DeviceStatusConfiguration, Guid>,
    IDeviceStatusConfigurationRepository, ITransientDependency
{
    public DeviceStatusConfigurationRepository(IAbpLazyServiceProvider lazyServiceProvider)
        : base(lazyServiceProvider)
    {
    }
}
