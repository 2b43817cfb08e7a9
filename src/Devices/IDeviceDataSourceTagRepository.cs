using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备数据源点位仓储: the tags of every device (Device.DataSourceTags), seen one by one.</summary>
public interface IDeviceDataSourceTagRepository : IRepository<DeviceDataSourceTag, Guid>
{
}
