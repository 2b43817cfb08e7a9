using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs;

/// <summary>设备状态配置仓储</summary>
public interface IDeviceStatusConfigurationRepository : IRepository<DeviceStatusConfiguration, Guid>
{
}
