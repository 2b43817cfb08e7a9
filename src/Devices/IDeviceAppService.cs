/*
 * Device application service: CRUD inherited from ICrudAppService, plus model binding and syncing,
 * asset lookups, and reading, importing and editing data-source tag bindings. When ApiDispatcher
 * serves it, a request names a method with or without its Async suffix and passes arguments by
 * parameter name.
 */
using Jalrinix.RealtimeStorage;
using Jalrinix.AssetManagement.AssetLinks;
using Jalrinix.EquipmentManagement.DeviceDataSourceTags;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.AbpExtensions.EpPlus;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备服务</summary>
public interface IDeviceAppService
    : ICrudAppService<DeviceDto, Guid, GetDevcieRequestDto, DeviceCreateDto, DeviceUpdateDto>
{
    Task CreateDeviceFromModelAsync(CreateDeviceFromModelDto input);

    /// <summary>Creates a device for each linked asset.</summary>
    Task<AssetLinkResult> ImportFromLinkAsync(AssetLinkRequestDto input);

    Task BindModelAsync(BindModelInput input);

    Task<bool> CheckDeviceIsExistAsync(Guid deviceId);

    Task<ListResultDto<DeviceDto>> GetDevicesByModelIdAsync(Guid? deviceModelId);

    Task<DeviceDto> GetDeviceByCodeAsync(string code);

    Task<DeviceDto?> GetDeviceByAssetIdAsync(Guid assetId);

    Task<List<Guid>?> GetDeviceIdsAsync(List<Guid> assetIds);

    Task<List<Guid>?> GetAssetIdsAsync(List<Guid> deviceIds);

    Task<DeviceWithAsset> GetDeviceWithAssetAsync(Guid id);

    Task<DeviceWithAsset> GetAssetAndDeviceAsync(Guid id);

    Task<PagedResultDto<DeviceWithAsset>> GetDevicesWithAssetAsync(GetDevcieRequestDto input);

    /// <summary>Every device of the current tenant that passes the filters.</summary>
    Task<ListResultDto<DeviceDto>> GetListAllAsync(GetListAllDevcieRequestDto input);

    Task ImportDataSourceTagsAsync(ImportDataSourceTagsDto input);

    Task ImportDataSourceTagAsync(ImportDataSourceTagDto input);

    /// <summary>
    /// Shares its name with the paged overload below, and both take a parameter named input;
    /// ApiDispatcher picks the one whose input type has more properties named in the JSON object.
    /// </summary>
    Task<ListResultDto<DeviceDataSourceTagDto>> GetDataSourceTagsAsync(GetDataSourceTagListDto input);

    Task<DeviceDataSourceTagDto> GetDataSourceTagAsync(GetDataSourceTagDto input);

    Task<FileDto> GetDataSourceTagFileAsync(string rootPath);

    Task<long> GetCountInDeviceModelAsync(Guid deviceModelId);

    /// <summary>
    /// Returns a plain Task, so ApiDispatcher answers it with JSON null.
    /// </summary>
    Task GetDataSourceTagFileBackAsync(string rootPath);

    Task<PagedResultDto<DeviceDataSourceTagWithPropertyDto>> GetDeviceDataSourceTagsListAsync(GetDeviceDataSourceTagsDto input);

    Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> GetDataSourceTagsWithDeviceAsync(GetDataSourceTagsWithDeviceRequestDto input);

    Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> GetDataSourceTagsAsync(GetDataSourceTagsWithDeviceRequestDto input);

    Task<ListResultDto<DeviceDto>> GetListByDeviceModelIdAsync(Guid? deviceModelId);

    Task<PagedResultDto<DeviceDataSourceTagWithPropertyDto>> GetDeviceToDataSourceTagListAsync(GetDeviceDataSourceTagsDto input);

    Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> GetDetailDevicePropertyListToDataSourceTag(GetDeviceDataSourceTagsDto input);

    /// <summary>
    /// Through ApiDispatcher the body carries two arguments, id and deviceDataSourceTagDto.
    /// </summary>
    Task UpdateDataSourceTagAsync(Guid id, DeviceDataSourceTagUpdateDto deviceDataSourceTagDto);

    /// <summary>
    /// The list arrives as one JSON array; Score gives it 1, since array members are not counted.
    /// </summary>
    Task AddDeviceDataSourceTagAsync(Guid deviceId, List<DeviceDataSourceTagCreateDto> deviceDataSourceTagDtos);

    /// <summary>
    /// Has no Async suffix, so a request must name it in full.
    /// </summary>
    Task RemoveDeviceDataSourceTag(Guid id);

    Task<RealtimeTagAccess[]> GetRealtimeTagAccessPoint(Guid id);

    Task SyncFromDeviceModelAsync(SyncDeviceFromDeviceModelDto input);
}
