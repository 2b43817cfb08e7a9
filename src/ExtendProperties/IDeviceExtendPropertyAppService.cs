/*
 * Declares the remote service for a device's extend properties and the groups that organize them.
 * Properties and groups are created and changed separately. The group methods place a property in
 * a group, order it there and take it out, while ReOrderAsync moves properties relative to each
 * other. Reads come per property, per device with its groups, as values, as device-info
 * dictionaries or as an xlsx download, several of them paged.
 */
using Jalrinix.AbpExtensions.EpPlus;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.ExtendProperties;

/// <summary>设备扩展属性及属性分组服务</summary>
public interface IDeviceExtendPropertyAppService : IApplicationService
{
    Task<DeviceExtendPropertyDto> CreateAsync(DeviceExtendPropertyCreateOrUpdateDto input);

    /// <summary>Same as CreateAsync, without the create permission (built-in properties).</summary>
    Task<DeviceExtendPropertyDto> CreateNoAuthAsync(DeviceExtendPropertyCreateOrUpdateDto input);

    /// <summary>
    /// Takes the same DTO as create, with the target property chosen by id.
    /// </summary>
    Task<DeviceExtendPropertyDto> UpdateAsync(Guid id, DeviceExtendPropertyCreateOrUpdateDto input);

    /// <summary>Deletes the property and takes it out of every group.</summary>
    Task DeleteAsync(Guid id);

    Task<DeviceExtendPropertyDto> GetAsync(Guid id);

    Task<ListResultDto<DeviceExtendPropertyDto>> GetDevicePropertiesAsync(GetDevicePropertiesRequestDto input);

    /// <summary>
    /// isLocked true locks the property, and false unlocks it.
    /// </summary>
    Task LockAsync(Guid id, bool isLocked);

    Task<DeviceExtendPropertyGroupDto> CreateDeviceExtendPropertyGroupAsync(DeviceExtendPropertyGroupCreateDto input);

    Task<DeviceExtendPropertyGroupDto> UpdateDeviceExtendPropertyGroupAsync(Guid id, DeviceExtendPropertyGroupUpdateDto input);

    /// <summary>Only an empty group can be deleted.</summary>
    Task DeleteDeviceExtendPropertyGroupAsync(Guid groupId);

    Task<ListResultDto<DeviceExtendPropertyGroupDto>> GetDeviceExtendPropertyGroupsAsync(Guid deviceId);

    Task<DeviceWithExtendPropertyGroupDto> GetDeviceWithExtendPropertyAsync(Guid deviceId);

    /// <summary>
    /// Returns the property list after the move.
    /// </summary>
    Task<List<DeviceExtendPropertyDto>> ReOrderAsync(Guid sourceId, Guid targetId, int position);

    /// <summary>
    /// Adds many properties to one group in a single call.
    /// </summary>
    Task AddExtendPropertyToGroupAsync(AddExtendPropertyToGroupDto input);

    Task SetExtendPropertySortInGroupAsync(SetExtendPropertySortInGroupDto input);

    Task DeleteExtendPropertyFromGroupAsync(DeleteExtendPropertyFromGroupDto input);

    /// <summary>The device's properties with their groups as an xlsx file.</summary>
    Task<FileDto> DownloadExtendPropertiesAsync(Guid id);

    Task<PagedResultDto<DeviceWithExtendPropertyGroupDto>> GetDeviceExtendPropertyGroupsByDeviceAsync(GetDevicePropertiesGroupRequestDto input);

    Task<DeviceExtendPropertyValueDto> GetValueAsync(GetDeviceExtendPropertyDto input);

    /// <summary>
    /// Shares its request and result types with GetDeviceExtendPropertyGroupsByDeviceAsync.
    /// </summary>
    Task<PagedResultDto<DeviceWithExtendPropertyGroupDto>> GetDeviceExtendPropertyByDeviceAsync(GetDevicePropertiesGroupRequestDto input);

    /// <summary>
    /// Each item is a dictionary seeded with Id, Name, Code and TenantId.
    /// </summary>
    Task<ListResultDto<DeviceInfoWithExtendPropertyDto>> GetDeviceInfoWithExtendPropertyAsync(GetDeviceInfoWithExtendPropertyDto input);

    /// <summary>Adds the running-status property to every device that lacks it.</summary>
    Task DeviceStatusExtendPropertyInitAsync();
}
