/*
 * Links devices to assets and answers lookups that join the two through a device's AssetId. The
 * import takes a batch of asset rows and builds one device per row, either from a single device
 * model, from a per-asset model list, or with no model. It then saves devices, property templates
 * and properties and raises one local event listing the new device ids. The remaining methods bind
 * devices to a model, check that a device exists, and translate between device ids and asset ids
 * in both directions. They read through the device repository and, for asset data, the asset
 * application service.
 */
using Jalrinix.AssetManagement.AssetLinks;
using Jalrinix.AssetManagement.Assets;
using Jalrinix.AuditLog.Core;
using Jalrinix.EquipmentManagement.Devices.deviceStatus;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Uow;
using ExtendProperty = Jalrinix.ExtendPropertyManagement.ExtendProperties.ExtendProperty;

namespace Jalrinix.EquipmentManagement.Devices;

public partial class DeviceAppService : CrudAppService<
    Device,//The Device entity
    DeviceDto,//Used to show Device
    Guid,//Primary key of the Device entity
    GetDevcieRequestDto,//Used for paging/sorting
    DeviceCreateDto,//Used to create
    DeviceUpdateDto>
    , IDeviceAppService
{
    [UnitOfWork]
    [Authorize("EquipmentManagement.Device.Create")]
    [HdAuditLog("设备","创建")]
    public async Task<AssetLinkResult> ImportFromLinkAsync(AssetLinkRequestDto input)
    {
        // The device auth check runs before any input is read, so if it throws, nothing is
        // created.
        await LazyServiceProvider.GetRequiredService<IDeviceAuthChecker>().CheckAsync().ConfigureAwait(false);
        var modelKey = "DeviceModelId";
        var modelsKey = "DeviceModels";
        var deviceGroupKey = "DeviceGroupId";
        var deviceStatusKey = "DeviceStatusId";
        var statusKey = "Status";
        // Group, status id and status are optional and shared by every device in the batch,
        // whichever branch creates it.
        Guid? deviceGroupId = null;
        Guid? deviceStatusId = null;
        string? status= null;
        // Values in ExtraProperties may arrive JSON-quoted, so quotes are stripped before parsing;
        // a stored value of "\"<guid>\"" parses the same as "<guid>". An unparsable group or
        // status id is silently left null rather than rejected.
        if (input.ExtraProperties.ContainsKey(deviceGroupKey) && Guid.TryParse(input.ExtraProperties[deviceGroupKey].Replace("\"",""), out var deviceGroupIdValue))
        {
            deviceGroupId = deviceGroupIdValue;
        }
        if(input.ExtraProperties.ContainsKey(deviceStatusKey) && Guid.TryParse(input.ExtraProperties[deviceStatusKey].Replace("\"",""), out var deviceStatusIdValue))
        {
            deviceStatusId = deviceStatusIdValue;
        }
        if (input.ExtraProperties.ContainsKey(statusKey))
        {
            status =input.ExtraProperties[statusKey].Replace("\"", "");
        }
        // These lists accumulate across all branches and are only written to the database at the
        // end, so a failure part-way leaves nothing inserted by this method.
        var result = new List<AssetLinkResultData>();
        var devices = new List<Device>();
        var properties = new List<ExtendPropertyManagement.ExtendProperties.ExtendProperty>();
        var templates = new List<ExtendPropertyManagement.ExtendProperties.ExtendPropertyTemplate>();
        // A single DeviceModelId wins over DeviceModels; when both keys are present the list is
        // ignored.
        if (input.ExtraProperties.ContainsKey(modelKey))
        {
            // Unlike the group and status ids, a malformed model id is an error, because every
            // device in Data would be built from it.
            if (!Guid.TryParse(input.ExtraProperties[modelKey].Replace("\"", ""), out var modelId))
                throw new ArgumentException("Key DeviceModelId Must Be A Guid");
            var sourceProperties = new List<Jalrinix.DeviceModelManagement.ExtendProperties.Dtos.DeviceModelExtendPropertyDto>();
            var sourceTemplates = new List<Jalrinix.DeviceModelManagement.ExtendProperties.Dtos.DeviceModelExtendPropertyGroupDto>();
            var deviceModel = await GetDeviceModelInfo(modelId, sourceProperties, sourceTemplates).ConfigureAwait(false);
            // Every row in Data gets a device from this one model, and the model's properties and
            // templates are loaded once and reused for each row.
            foreach (var item in input.Data)
            {
                var device = await CreateEntitiesFromDeviceModelAsync(deviceModel, sourceProperties, sourceTemplates, devices, properties, templates, item.Name).ConfigureAwait(false);
                device.SetAssetId(item.Id);
                device.SetCode(item.DeviceCode);
                // Linked devices are always marked critical here, in all three creation paths.
                device.SetCritical(true);
                device.Sequence = item.Sequence;
                device.Specification = item.Specification;
                device.ManageOrganizationUnitId = item.ManageOrganizationUnitId;
                device.SetDeviceStatus(deviceGroupId, deviceStatusId, status);
                result.Add(new AssetLinkResultData()
                {
                    AssetId = item.Id,
                    DataKey = device.Id.ToString(),
                    Remark = string.Empty
                });
            }
        }
        else if (input.ExtraProperties.ContainsKey(modelsKey))
        {
            //包含多个模型
            var ids = JsonConvert.DeserializeObject<List<DeviceAndDeviceModelDto>>(input.ExtraProperties[modelsKey]);
            // Model info is fetched once per distinct model, not once per asset; two assets on one
            // model share a single lookup.
            var modelIds = ids.Select(x => x.DeviceModelId).Distinct().ToList();
            foreach (var modelId in modelIds)
            {
                var sourceProperties = new List<Jalrinix.DeviceModelManagement.ExtendProperties.Dtos.DeviceModelExtendPropertyDto>();
                var sourceTemplates = new List<Jalrinix.DeviceModelManagement.ExtendProperties.Dtos.DeviceModelExtendPropertyGroupDto>();
                var deviceModel = await GetDeviceModelInfo(modelId, sourceProperties, sourceTemplates).ConfigureAwait(false);
                // If the same AssetId appears twice under a model, the lookup below finds the same
                // row each time and two devices are built for it.
                var assetIds = ids.Where(x => x.DeviceModelId == modelId).Select(x => x.AssetId).ToList();
                foreach (var assetId in assetIds)
                {
                    // The asset is looked up in Data by id; an entry in DeviceModels whose AssetId
                    // is not in Data has nothing to create a device from and is skipped.
                    var item = input.Data.FirstOrDefault(x => x.Id == assetId);
                    if (item == null)
                    {
                        continue;
                    }
                    var device = await CreateEntitiesFromDeviceModelAsync(deviceModel, sourceProperties, sourceTemplates, devices, properties, templates, item.Name).ConfigureAwait(false);
                    device.SetAssetId(item.Id);
                    device.SetCode(item.DeviceCode);
                    device.SetCritical(true);
                    device.Sequence = item.Sequence;
                    device.Specification = item.Specification;
                    device.ManageOrganizationUnitId = item.ManageOrganizationUnitId;
                    device.SetDeviceStatus(deviceGroupId, deviceStatusId, status);
                    result.Add(new AssetLinkResultData()
                    {
                        AssetId = item.Id,
                        DataKey = device.Id.ToString(),
                        Remark = string.Empty
                    });
                }
            }
        }
        //没有模型的添加无模型的设备
        var noModels = input.Data.Where(o=> !devices.Where(x=>x.AssetId.HasValue).Select(x=>x.AssetId.Value).Contains(o.Id));
        foreach(var item in noModels)
        {
            // Devices made here have no model, so no properties or templates are added for them.
            var device=await _deviceManager.CreateAsync(item.Name).ConfigureAwait(false);
            device.SetAssetId(item.Id);
            device.SetCode(item.DeviceCode);
            device.SetCritical(true);
            device.Sequence = item.Sequence;
            device.Specification = item.Specification;
            device.ManageOrganizationUnitId = item.ManageOrganizationUnitId;
            device.SetDeviceStatus(deviceGroupId, deviceStatusId, status);
            devices.Add(device);
            result.Add(new AssetLinkResultData()
            {
                AssetId = item.Id,
                DataKey = device.Id.ToString(),
                Remark = string.Empty
            });
        }
        // Devices go in first, then templates, then properties; the true argument asks the
        // repository to save each batch at once.
        await _deviceRepository.InsertManyAsync(devices, true).ConfigureAwait(false);
        await _propertyTemplateRepository.InsertManyAsync(templates, true).ConfigureAwait(false);
        await _propertyRepository.InsertManyAsync(properties, true).ConfigureAwait(false);
        // One event covers the whole batch, including model-less devices; on an empty Data it
        // still fires with an empty id list.
        await _localEventBus.PublishAsync(new AddDeviceStatusEvent()
        { 
            TenantId = CurrentTenant.Id, 
            DeviceIds = devices.Select(x=>x.Id).ToList() 
        }).ConfigureAwait(false);
        // Success is reported unconditionally with an empty message; per-row outcomes are in
        // result, one entry per created device.
        return new AssetLinkResult(true,string.Empty,result);
    }

    [Authorize("EquipmentManagement.Device.BindModel")]
    [HdAuditLog("设备","绑定模型")]
    public async Task BindModelAsync(BindModelInput input)
    {
        // Each value in AssetIds is loaded as a device primary key via GetAsync. A missing id
        // throws there, and any devices already updated earlier in the loop are not rolled back
        // here.
        foreach (var assetId in input.AssetIds) { 
        var device = await _deviceRepository.GetAsync(assetId).ConfigureAwait(false);
        device.FromModelInstanceId= input.ModelId;
            await _deviceRepository.UpdateAsync(device).ConfigureAwait(false);
        }
    }

    public async Task<bool> CheckDeviceIsExistAsync(Guid deviceId)
    {
        // Only the id is tested; status and model link are not considered.
        return await _deviceRepository.AnyAsync(x=>x.Id==deviceId).ConfigureAwait(false);
    }

    public async Task<ListResultDto<DeviceDto>> GetDevicesByModelIdAsync(Guid? deviceModelId)
    {
        List<Device> devices=new List<Device>();
        // With no model id, this returns devices not yet bound to any model, excluding those whose
        // Status is "已报废".
        if (!deviceModelId.HasValue)
        {
            devices=await _deviceRepository.GetListAsync(x=>!x.FromModelInstanceId.HasValue&&x.Status!="已报废").ConfigureAwait(false);
        }
        else
        {
            devices = await _deviceRepository.GetListByDeviceModelIdAsync(deviceModelId.Value).ConfigureAwait(false);
        }
        return new ListResultDto<DeviceDto>(await MapToGetListOutputDtosAsync(devices).ConfigureAwait(false));
    }

    public async Task<DeviceDto> GetDeviceByCodeAsync(string code)
    {
        // The predicate form of GetAsync throws when no device has this code.
        var device = await _deviceRepository.GetAsync(x => x.Code == code).ConfigureAwait(false);
        return ObjectMapper.Map<Device, DeviceDto>(device);
    }

    public async Task<DeviceDto?> GetDeviceByAssetIdAsync(Guid assetId)
    {
        // Devices without an AssetId are excluded up front; if several share the asset, which one
        // is returned is not ordered.
        var device = await _deviceRepository.FirstOrDefaultAsync(x => x.AssetId.HasValue && x.AssetId.Value == assetId).ConfigureAwait(false);
        return ObjectMapper.Map<Device, DeviceDto>(device);
    }

    public async Task<List<Guid>?> GetDeviceIdsAsync(List<Guid> assetIds)
    {
        // A null or empty input returns null rather than an empty list, so callers must handle
        // both.
        if (!assetIds.IsNullOrEmpty())
        {
            // Contains is translated into an IN filter; asset ids with no linked device simply
            // drop out, so the result can be shorter than the input and is in no guaranteed order.
            return(await _deviceRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.AssetId.HasValue)
                .Where(x => assetIds.Contains(x.AssetId.Value))
                .Select(x => x.Id).ToList();
        }
        return null;
    }

    public async Task<List<Guid>?> GetAssetIdsAsync(List<Guid> deviceIds)
    {
        // Same null-on-empty rule as GetDeviceIdsAsync; device ids with no asset link drop out of
        // the result.
        if (!deviceIds.IsNullOrEmpty())
        {
            return (await _deviceRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.AssetId.HasValue)
                .Where(x => deviceIds.Contains(x.Id))
                .Select(x => x.AssetId.Value).ToList();
        }
        return null;
    }

    public async Task<DeviceWithAsset> GetDeviceWithAssetAsync(Guid id)
    {
        DeviceWithAsset result = new DeviceWithAsset();
        // Here id is a device id; the asset is fetched only when the device is linked, otherwise
        // Asset stays unset.
        DeviceDto device = await GetAsync(id).ConfigureAwait(false);
        result.Device = device;
        if (device.AssetId.HasValue)
        {
            var assetAppService = LazyServiceProvider.LazyGetRequiredService<IAssetAppService>();
            var assetDto = await assetAppService.GetAsync(device.AssetId.Value).ConfigureAwait(false);
            result.Asset = assetDto;
        }
        return result;

    }

    public async Task<DeviceWithAsset> GetAssetAndDeviceAsync(Guid id)
    {
        // Here id is an asset id; the asset is loaded first and is required, while the device is
        // optional and stays null when none is linked.
        var assetDto = await _assetAppService.GetAsync(id).ConfigureAwait(false);
        DeviceDto? device = null;
        var dev = await _deviceRepository.FirstOrDefaultAsync(s => s.AssetId.HasValue && s.AssetId.Value == id).ConfigureAwait(false);
        if (dev != null)
        {
            device = ObjectMapper.Map<Device, DeviceDto>(dev);
        }
        return new DeviceWithAsset()
        {
            Asset = assetDto,
            Device = device
        };
    }

    public async Task<PagedResultDto<DeviceWithAsset>> GetDevicesWithAssetAsync(GetDevcieRequestDto input)
    {
        // Paging, sorting and TotalCount come from the standard device list, so the count is of
        // devices, and Asset is whatever the mapped DeviceDto already carries.
        var devices = await GetListAsync(input).ConfigureAwait(false);
        List<DeviceWithAsset> items = new List<DeviceWithAsset>();
        foreach (var device in devices.Items)
        {
            var item = new DeviceWithAsset()
            {
                Device = device,
                Asset = device.Asset
            };
            items.Add(item);
        }
        return new PagedResultDto<DeviceWithAsset>(
            devices.TotalCount,
            items
        );
    }


}
