/*
 * Declares the remote service for alarm rules. Its writes return the saved rule as
 * DeviceEarlyWarningConfigureDto, and its list query returns one page with a total count.
 */
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.EarlyWarnings;

/// <summary>设备报警配置管理服务</summary>
public interface IDeviceEarlyWarningConfigureAppService : IApplicationService
{
    /// <summary>A rule's name is unique per device field.</summary>
    Task<DeviceEarlyWarningConfigureDto> CreateAsync(DeviceEarlyWarningConfigureCreateDto input);

    Task DeleteAsync(Guid id);

    Task<PagedResultDto<DeviceEarlyWarningConfigureDto>> GetListAsync(GetDeviceEarlyWarningConfigureRequestDto input);

    /// <summary>
    /// The id comes as its own argument, and the body carries only name and condition.
    /// </summary>
    Task<DeviceEarlyWarningConfigureDto> UpdateAsync(Guid id, DeviceEarlyWarningConfigureUpdateDto input);
}
