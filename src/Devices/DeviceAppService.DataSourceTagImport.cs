/*
 * Lists the current tenant's devices with their linked assets, attaches data-source tag bindings
 * to devices, reads those bindings back, returns an import template file and counts devices built
 * from a model. The import and read methods share one lookup pattern: find the device by id, fall
 * back to its code, and load its DataSourceTags collection before touching it. The batch import
 * first resolves each input item's missing id or code against the devices it loaded, then groups
 * the items under their device and saves each device once. The per-model count is computed once
 * and then served from a distributed cache keyed by the model id.
 */
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.Positions;
using Jalrinix.PositionManagement.DataControl.QueryInterceptors;
using Jalrinix.Utility;
using Jalrizo.Abp.Notification;
using Jalrizo.Abp.Notification.Notifications;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Json;
using System.Linq;
using Jalrinix.AssetManagement.Assets;
using Jalrinix.AuditLog.Core;
using Jalrinix.DeviceModelManagement.DeviceModels;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using AssetDto = Jalrinix.AssetManagement.Assets.Dtos.AssetDto;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Volo.Abp.ObjectExtending;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Guids;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Caching.Distributed;
using System.Linq.Dynamic.Core;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AutoMapper;
using Volo.Abp.MultiTenancy;
using AutoMapper;
using Jalrinix.AbpExtensions.EpPlus;
using Volo.Abp.Application.Services;
using Jalrinix.AbpExtensions.Query;
using Volo.Abp;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Data;
using Jalrinix.Basals;
using Jalrinix.AssetManagement.Assets.Dtos;
using Jalrinix.DeviceModelManagement;
using DataPipeline.OrgaizationUnits;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using Jalrinix.RealtimeStorage;
using Newtonsoft.Json;
using Volo.Abp.Auditing;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Distributed;
using Microsoft.Extensions.Options;
using Volo.Abp.Security.Claims;
using Volo.Abp.Threading;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 设备服务
    /// </summary>
    public partial class DeviceAppService : CrudAppService<Device, DeviceDto, Guid, GetDevcieRequestDto,
        DeviceCreateDto, DeviceUpdateDto>, IDeviceAppService
    {
        /// <summary>
        ///     根据筛选条件获取所有设备列表，用于在空间数据管理中设备关联空间的下拉待选列表，组织结构授权数据的窗口控制
        /// </summary>
        /// <param name="input">最终数据查询条件对象，非输入</param>
        /// <returns></returns>
        [PositionFilterBeforeQuery(EquipmentPositionBusinesses.DeviceList, Required = false,
            OrganizationUnitFieldName = nameof(GetListAllDevcieRequestDto.ManageOrganizationUnitId), ContainesChildrenFieldName = nameof(GetListAllDevcieRequestDto.IncludeOrganizationUnitChildrenIds))]
        public async Task<ListResultDto<DeviceDto>> GetListAllAsync(GetListAllDevcieRequestDto input)
        {
            // Keeps the tenant filter on for the whole method, so only the current tenant's devices
            // and assets are read; the organisation-unit list narrows the result further.
            using (_dataFilter.Enable<IMultiTenant>())
            {
                // Stays empty when no managing unit is given, so the repository gets an empty list
                // rather than null.
                var organizationUnitIds = new List<Guid>();
                if (input.ManageOrganizationUnitId.HasValue)
                {
                    organizationUnitIds.Add(input.ManageOrganizationUnitId.Value);
                    //如果包含下级组织机构，将组织机构树的ID查询出来，加入到查询列表
                    if (input.IncludeOrganizationUnitChildrenIds)
                    {
                        //获取下级组织机构的Id
                        var list = await _hdOrganizationUnitLookupAppService.GetListAsync(OrgCache, input.ManageOrganizationUnitId.Value, true);
                        // The lookup result is appended after the parent id, so the parent is
                        // always first in the list.
                        organizationUnitIds.AddRange(list.Items.Select(x => x.Id));
                    }
                }

                var devices = await _deviceRepository.GetListAllAsync(input.Filter, input.IsBound, input.DeviceModelId, input.Status, input.IsCrucial, organizationUnitIds, true);
                var deviceDtos = ObjectMapper.Map<List<Device>, List<DeviceDto>>(devices);
                // Fetches all assets in one call; devices without an AssetId add nothing, and two
                // devices sharing an asset add its id twice.
                var assetDtos = await _assetAppService.GetAssetsByIdsAsync(new GetAssetsByIdsRequestDto
                {
                    Ids = deviceDtos.Where(x => x.AssetId.HasValue).Select(x => x.AssetId.Value).ToList()
                });
                foreach (var item in deviceDtos)
                {
                    // A device with a null AssetId never equals any asset id here, so its Asset
                    // stays null.
                    var asset = assetDtos.Items.FirstOrDefault(x => x.Id == item.AssetId);
                    item.Asset = asset;
                }

                return new ListResultDto<DeviceDto>(deviceDtos);
            }
        }


        #region 数据源数据

        /// <summary>
        /// 仅支持导入同类型的数据。比如 能源表导入能源表。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [UnitOfWork]
        public async Task ImportDataSourceTagsAsync(ImportDataSourceTagsDto input)
        {
            // An empty or null item list is rejected before any query runs.
            if (input.Items == null || input.Items.Count() == 0)
                throw new ArgumentNullException("Items");

            var deviceList = new List<Device>();

            // Grouping and taking the keys yields each non-null device id once, e.g. items with
            // ids A, A, null, B give [A, B].
            var deviceIds = input.Items.GroupBy(x => x.DeviceId).Select(x => x.Key).Where(x => x.HasValue).ToList();
            // Blank or whitespace-only codes are dropped, so such items can only be matched
            // through their id.
            var deviceCodes = input.Items.GroupBy(x => x.DeviceCode).Select(x => x.Key).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

            // One batch query for all ids; the second argument asks the repository to include the
            // device's details.
            deviceList = await _deviceRepository.GetListAsync(x => deviceIds.Contains(x.Id), true);

            // Every id missing from the batch result is tried again with its own query.
            foreach (var deviceId in deviceIds)
            {
                // Only the first input item carrying this id gets its DeviceCode filled in; later
                // items with the same id are still matched by id further down.
                var deviceItem = input.Items.FirstOrDefault(x => x.DeviceId == deviceId);
                if (deviceList.Any(x => x.Id == deviceId))
                {
                    deviceItem.DeviceCode = deviceList.FirstOrDefault(x => x.Id == deviceId)?.Code;
                }
                else
                {
                    //防止上方查询出现异常
                    var item = await _deviceRepository.FirstOrDefaultAsync(x => x.Id == deviceId);
                    if (item != null)
                    {
                        deviceList.Add(item);
                        deviceItem.DeviceCode = item.Code;
                    }

                    Logger.LogWarning($"当前ID{deviceId}没有找到对应的设备");
                }
            }

            // The code pass searches the devices already loaded by id, so an item naming a code
            // whose device was found through another item's id needs no extra query.
            foreach (var deviceCode in deviceCodes)
            {
                var deviceItem = input.Items.FirstOrDefault(x => x.DeviceCode == deviceCode);
                if (deviceList.Any(x => x.Code == deviceCode))
                {
                    // Fills the id from the code so that item is matched to its device by either
                    // key later on.
                    deviceItem.DeviceId = deviceList.FirstOrDefault(x => x.Code == deviceCode)?.Id;
                }
                else
                {
                    //防止上方查询出现异常
                    var item = await _deviceRepository.FirstOrDefaultAsync(x => x.Code == deviceCode);
                    if (item != null)
                    {
                        deviceList.Add(item);
                        deviceItem.DeviceId = item.Id;
                    }

                    Logger.LogWarning($"当前编码" + deviceCode + "没有找到对应的设备");
                }
            }

            Logger.LogInformation($"当前导入设备数量：{deviceList.Count}");
            // Each device is updated once, however many input items belong to it.
            foreach (var device in deviceList)
            {
                // Items are matched by id or by code, so an item whose id and code point to
                // different loaded devices is applied to both.
                var items = input.Items.Where(x => x.DeviceId == device.Id || x.DeviceCode == device.Code).ToList();
                foreach (var item in items)
                {
                    // The caller's IsUpdate flag is passed through unchanged; the single-item
                    // import always passes true.
                    device.AddDataSourceTag(item.FiledId, item.DataGroup, item.TagId, item.BindTagName, input.IsUpdate);
                }

                // The second argument saves the change at once instead of waiting for the unit of
                // work to complete.
                await _deviceRepository.UpdateAsync(device, true);
            }

        }


        /// <summary>
        /// 导入单个数据源点位
        /// </summary>
        /// <returns></returns>
        public async Task ImportDataSourceTagAsync(ImportDataSourceTagDto input)
        {
            // Id wins over code: the code is only tried when no device has the given id.
            var device = await _deviceRepository.FirstOrDefaultAsync(x => x.Id == input.DeviceId);
            if (device == null)
            {
                device = await _deviceRepository.FirstOrDefaultAsync(x => x.Code == input.DeviceCode);
                if (device == null)
                {
                    throw new UserFriendlyException($"设备[{input.DeviceId}][{input.DeviceCode}]不存在!", null, null, null, LogLevel.Warning);
                }
            }

            // Loads the tag collection so AddDataSourceTag works against the tags already stored
            // for the device.
            await _deviceRepository.EnsureCollectionLoadedAsync(device, x => x.DataSourceTags);

            // Unlike the batch import, the flag is fixed at true here.
            device.AddDataSourceTag(input.FiledId, input.DataGroup, input.TagId, input.BindTagName, true);
            await _deviceRepository.UpdateAsync(device, true);
        }

        /// <summary>
        /// 获取设备绑定数据列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<ListResultDto<DeviceDataSourceTagDto>> GetDataSourceTagsAsync(GetDataSourceTagListDto input)
        {
            // Same id-then-code lookup as the import methods, throwing a warning-level user error
            // when neither key matches.
            var device = await _deviceRepository.FirstOrDefaultAsync(x => x.Id == input.DeviceId);
            if (device == null)
            {
                device = await _deviceRepository.FirstOrDefaultAsync(x => x.Code == input.DeviceCode);
                if (device == null)
                {
                    throw new UserFriendlyException($"设备[{input.DeviceId}][{input.DeviceCode}]不存在!", null, null, null, LogLevel.Warning);
                }
            }

            await _deviceRepository.EnsureCollectionLoadedAsync(device, x => x.DataSourceTags);

            // Each tag is copied with the device's own code added; BindTagName is not copied in
            // this list, while the single-tag read below does copy it.
            return new ListResultDto<DeviceDataSourceTagDto>(
                device.DataSourceTags.Select(x => new DeviceDataSourceTagDto()
                {
                    FiledId = x.FiledId,
                    TagId = x.TagId,
                    DeviceId = x.DeviceId,
                    DataGroup = x.DataGroup,
                    DeviceCode = device.Code
                }).ToList()
            );
        }



        /// <summary>
        /// 获取设备绑定数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<DeviceDataSourceTagDto> GetDataSourceTagAsync(GetDataSourceTagDto input)
        {
            var device = await _deviceRepository.FirstOrDefaultAsync(x => x.Id == input.DeviceId);
            if (device == null)
            {
                device = await _deviceRepository.FirstOrDefaultAsync(x => x.Code == input.DeviceCode);
                if (device == null)
                {
                    throw new UserFriendlyException($"设备[{input.DeviceId}][{input.DeviceCode}]不存在!", null, null, null, LogLevel.Warning);
                }
            }

            await _deviceRepository.EnsureCollectionLoadedAsync(device, x => x.DataSourceTags);

            // Returns null when the device has no tag whose FiledId equals the requested one; if
            // several match, the first in collection order is returned.
            return device.DataSourceTags.Select(x => new DeviceDataSourceTagDto()
            {
                FiledId = x.FiledId,
                TagId = x.TagId,
                DeviceId = x.DeviceId,
                DeviceCode = device.Code,
                DataGroup = x.DataGroup,
                BindTagName = x.BindTagName
            }).FirstOrDefault(x => x.FiledId == input.FiledId);
        }

        /// <summary>
        /// 获取数据源导入文件模板
        /// </summary>
        /// <returns></returns>
        public async Task<FileDto> GetDataSourceTagFileAsync(string rootPath)
        {
            // All template building is left to the helper, which receives the caller's root path
            // unchanged.
            return await dataSourceTagFileGeneratorHelper.GenDataSourceTagFileAsync(rootPath);
        }
        #endregion

        /// <summary>
        /// 获取设备模型中设备的数量
        /// </summary>
        /// <param name="deviceModelId"></param>
        /// <returns></returns>
        public async Task<long> GetCountInDeviceModelAsync(Guid deviceModelId)
        {
            // The key is the model id's string form, so each model has its own cached count; the
            // factory runs only when no entry exists.
            var result = await _deviceCountInModelCache.GetOrAddAsync(
                    deviceModelId.ToString(),
                async () =>
                {
                    // Counts devices whose FromModelInstanceId equals the model id; devices with
                    // no model instance are left out by the HasValue check.
                    var count = await AsyncExecuter.LongCountAsync((await _deviceRepository
                        .GetQueryableAsync()).Where(x => x.FromModelInstanceId.HasValue &&
                                                         x.FromModelInstanceId == deviceModelId));

                    // The model id is stored beside the count.
                    return new DeviceCountInModelCache() { Count = count, ModelId = deviceModelId };
                },
                () => new DistributedCacheEntryOptions
                {
                    SlidingExpiration = TimeSpan.FromMinutes(60)
                }
            );
            // Because the expiration is sliding, every read within 60 minutes keeps the entry
            // alive, and this method never recomputes a cached count while the entry exists.
            return result.Count;
        }
    }
}
