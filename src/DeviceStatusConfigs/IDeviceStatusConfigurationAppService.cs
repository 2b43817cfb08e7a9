/*
 * Declares the application-service contract for device status configurations: create, fetch one or
 * all, update and delete, each configuration addressed by its Guid id.
 */
using Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs;

/// <summary>设备状态应用服务</summary>
public interface IDeviceStatusConfigurationAppService : IApplicationService
{
    /// <summary>One configuration per running status; the status must exist in base data.</summary>
    Task<DeviceStatusConfigurationDto> CreateAsync(CreateUpdateDeviceStatusConfigurationDto input);

    Task DeleteAsync(Guid id);

    Task<DeviceStatusConfigurationDto> GetAsync(Guid id);

    Task<List<DeviceStatusConfigurationDto>> GetListAsync();

    /// <summary>
    /// Takes the id separately and reuses the same input type as CreateAsync.
    /// </summary>
    Task<DeviceStatusConfigurationDto> UpdateAsync(Guid id, CreateUpdateDeviceStatusConfigurationDto input);
}
