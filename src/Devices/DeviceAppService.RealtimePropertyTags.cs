/*
 * Serves three device operations: queueing a background job that builds a data-source tag file,
 * listing one device's data-source tags grouped by property together with matching real-time
 * extended properties, and a paged left join of extended properties with data-source tags across a
 * filtered set of devices. The single-device listing first builds its groups through
 * MapTemplatesToDtosAsync. It then loads the device under a tenant and user scope and narrows each
 * group's tags in memory. The paged query filters devices, joins on entity id, pages in the
 * database and finally loads the devices referenced by the returned page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.DeviceDataSourceTags;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.Extensions;
using Jalrinix.Utility;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Specifications;
using Volo.Abp.Uow;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// DeviceAppService
/// </summary>
public partial class DeviceAppService :
    CrudAppService<
        Device,
        DeviceDto,
        Guid,
        GetDevcieRequestDto,
        DeviceCreateDto,
        DeviceUpdateDto>,
    IDeviceAppService
{
    /// <summary>
    /// Returns as soon as the job is queued, and the file is produced later by the job handler with
    /// the caller's tenant, user and root path; CurrentUser.Id.Value throws if no user is signed
    /// in.
    /// </summary>
    public async Task GetDataSourceTagFileBackAsync(string rootPath)
    {
        await BackgroundJobManager.EnqueueAsync(new DataSourceTagFileGeneratorArgs()
        {
            TenantId = CurrentTenant.Id,
            RootPath = rootPath,
            RequestUserId = CurrentUser.Id.Value,
        }, priority: BackgroundJobPriority.Normal).ConfigureAwait(false);
    }
    public async Task<PagedResultDto<DeviceDataSourceTagWithPropertyDto>> GetDeviceDataSourceTagsListAsync(GetDeviceDataSourceTagsDto input)
    {
        var entityHelper = LazyServiceProvider.LazyGetRequiredService<DeviceEntityIdHelper>();
        
        // Extended properties are keyed by an entity-id string, so the device Guid is converted to
        // that form before querying.
        var entityIds = new List<string> { entityHelper.ToEntityId(input.DeviceId) };
        var realTimeValues = await _extendPropertyManagementAppService.GetExtendPropertysWithBool(ExtendPropertyType.BasalsAssetDevice, entityIds, true,  filterMinId: input.MinId);
        
        // GetValueOrDefault turns a null GetIsMine into false, so properties with no value are
        // kept along with those marked false.
        var realTimeProperties = realTimeValues.Where(t=>!t.GetIsMine().GetValueOrDefault()).ToList();
        var items = await MapTemplatesToDtosAsync(input);
        
        var filterUserId = _tenantInformationService.GetUserId();
        var filterTenantId = _tenantInformationService.GetTenantId();
        var deviceIds = new List<Guid> { input.DeviceId };
        // The device read runs under the tenant and user returned by _tenantInformationService
        // instead of the ambient ones; disposing the scopes restores them, inner scope first.
        using (CurrentUnitOfWork.SetTenantId(filterTenantId))
        {
            using (CurrentUnitOfWork.SetUserId(filterUserId))
            {
                var devices = await _deviceRepository.GetListAsync(t => deviceIds.Contains(t.Id));
                foreach (var item in items)
                {
                    // Every item carries input.DeviceId, so all items are mapped from the same
                    // single loaded device, or from null if that device is not found.
                    item.Device = ObjectMapper.Map<Device, DeviceDto>(devices.FirstOrDefault(t=>t.Id == item.DeviceId));
                    if (item.DeviceDataSourceTags != null && item.DeviceDataSourceTags.Any())
                    {
                        //specifcation 过滤
                        if (item.DeviceDataSourceTags != null)
                        {
                            // Both time bounds are inclusive; with a begin of 10:00, a tag created
                            // at exactly 10:00 is kept.
                            if (input.CreationTimeBegin.HasValue)
                            {
                                item.DeviceDataSourceTags = item.DeviceDataSourceTags.Where(t =>
                                    t.CreationTime >= input.CreationTimeBegin.Value).ToList();
                            }

                            if (input.CreationTimeEnd.HasValue)
                            {
                                item.DeviceDataSourceTags = item.DeviceDataSourceTags.Where(t =>
                                    t.CreationTime <= input.CreationTimeEnd.Value).ToList();
                            }

                            // A tag survives only if its names meet the precise-name specification
                            // and the related-taxon specification combined with And.
                            item.DeviceDataSourceTags = item.DeviceDataSourceTags.Where(t =>
                                    t.DataSourceTagNames.MeetsSpecification(
                                        input.Name.ToPreciseMatchSpecification().And(input.RelatedTaxonId.ToRelatedTaxonIdSpecification())))
                                .ToList();
                        }
                    }
                    // Matching uses the field name plus a substring test of the device id text
                    // inside the property's EntityId string.
                    var fieldProperties = realTimeProperties.Where(t =>
                        item.FiledName == t.FieldName && t.EntityId.Contains(item.DeviceId.ToString())).ToList();
                    item.DataSourceTagWithProperty = ObjectMapper.Map<List<
                        ExtendProperty>, List<
                        DeviceExtendPropertyWithDatasourceTagDto>>(fieldProperties);
                }
            }
        }
       

        // Nothing is paged here, so TotalCount is simply the number of groups returned.
        return new PagedResultDto<DeviceDataSourceTagWithPropertyDto>()
        {
            Items = items,
            TotalCount = items.Count,
        };


    }

    /// <summary>
    /// One item per property of the device that has data-source tags bound, with those tags.
    /// </summary>
    private async Task<List<DeviceDataSourceTagWithPropertyDto>> MapTemplatesToDtosAsync(GetDeviceDataSourceTagsDto input)
    {
        // Loads every tag of the device, then fetches the properties named by their field ids in
        // one query.
        var tags = await _deviceDataSourceTagRepository.GetListAsync(t => t.DeviceId == input.DeviceId);
        var fieldIds = tags.Select(t => t.FiledId).ToList();
        var properties = await _propertyRepository.GetListAsync(t => fieldIds.Contains(t.Id));
        // Each group's Id is the field id; FiledName is null when no property with that id exists.
        return tags.GroupBy(t => t.FiledId).Select(g => new DeviceDataSourceTagWithPropertyDto
        {
            Id = g.Key,
            DeviceId = input.DeviceId,
            FiledName = properties.FirstOrDefault(p => p.Id == g.Key)?.FieldName,
            DeviceDataSourceTags = g.ToList()
        }).ToList();
    }

    /// <summary>
    /// 获取设备关联的数据源标签及其属性信息，支持分页
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<PagedResultDto<DevicePropertyWithReatimeTagDto>>
        GetDataSourceTagsWithDeviceAsync(GetDataSourceTagsWithDeviceRequestDto input)
    {
        var entityHelper = LazyServiceProvider.LazyGetRequiredService<DeviceEntityIdHelper>();

        #region devices

        //关联设备
        var query = await  _deviceRepository.GetQueryableAsync().ConfigureAwait(false);
        
        // Each device filter is applied only when its input is supplied; a Guid.Empty AssetBaseId
        // means no asset filter.
        if (input.Id!=null && input.Id.Any())
        {
            query = query.WhereIf(input.Id!=null, t=> input.Id.Contains(t.Id));
        }
        if (input.AssetBaseId!=Guid.Empty)
        {
            query = query.WhereIf(input.AssetBaseId != null, t => t.AssetBaseId == input.AssetBaseId);
        }

        if (input.AssetHierarchyNodeIds!=null && input.AssetHierarchyNodeIds.Any())
        {
            query = query.WhereIf(input.AssetHierarchyNodeIds!=null, t => input.AssetHierarchyNodeIds.Contains(t.AssetHierarchyNodeId));    
        }

        // The device ids are materialized so that entity ids can be built in memory and passed
        // back into the property query as a list.
        var deviceIds = await AsyncExecuter.ToListAsync(query.Select(t => t.Id)).ConfigureAwait(false);
        var entityIds = deviceIds.Select(t => entityHelper.ToEntityId(t)).ToList();
        #endregion

        //获取带数据源标签的实时属性
        var queryableRealTimeProperties = await _extendPropertyManagementAppService.GetExtendPropertyQueryables(ExtendPropertyType.BasalsAssetDevice, input.FieldName).ConfigureAwait(false);
        queryableRealTimeProperties = queryableRealTimeProperties.Where(t => entityIds.Contains(t.EntityId));

        var dataSourceTagQueryable = await _dataSourceTagRepository.GetQueryableAsync().ConfigureAwait(false);
        // This is a left join, so a property with no tag yields one row with dt null, and a
        // property matched by three tags yields three rows.
        var queryResult = from property in queryableRealTimeProperties
            join dataSourceTag in dataSourceTagQueryable
                on property.EntityId equals dataSourceTag.EntityId into tagGroup
            from dataSourceTag in tagGroup.DefaultIfEmpty() // 左连接
            select new { p = property, dt = dataSourceTag };

        // The count covers every joined row before Skip/Take, so TotalCount can be larger than the
        // returned page; rows are ordered by property and tag so that pages neither repeat nor skip rows.
        var totalCount = await AsyncExecuter.LongCountAsync(queryResult).ConfigureAwait(false);
        // Rows without a tag are ordered as Guid.Empty, which places them before tagged rows of
        // the same property.
        var itemsToFilter = await AsyncExecuter.ToListAsync(queryResult.OrderBy(t => t.p.Id).ThenBy(t => t.dt == null ? Guid.Empty : t.dt.Id)
            .Skip(input.SkipCount).Take(input.MaxResultCount)).ConfigureAwait(false);

        // Device ids are gathered from each property's JSON entity id and from each present tag,
        // then de-duplicated, so that a single query loads every device for the page.
        var resultDeviceIds = itemsToFilter
            .Select(t => _jsonSerializer.Deserialize<DeviceEntityIdDto>(t.p.EntityId, true))
            .Select(t => t.Id)
            .Concat(itemsToFilter.Where(t => t.dt != null).Select(t => t.dt.DeviceId))
            .Distinct()
            .ToList();
        var devices = await _deviceRepository.GetListAsync(t => resultDeviceIds.Contains(t.Id)).ConfigureAwait(false);

        var itemList = new List<DevicePropertyWithReatimeTagDto>();

        foreach (var item in itemsToFilter)
        {
            // When the row has a tag, its DeviceId decides the device; otherwise the id is parsed
            // from the property's entity id, and the result is null if no device matches.
            var device = item.dt != null
                ? devices.FirstOrDefault(t => item.dt.DeviceId == t.Id)
                : devices.FirstOrDefault(t => entityHelper.GetId(item.p.EntityId) == t.Id);
            itemList.Add(new DevicePropertyWithReatimeTagDto(item.p, ObjectMapper.Map<Device, DeviceDto>(device)));
        }

        return new PagedResultDto<DevicePropertyWithReatimeTagDto>()
        {
            Items = itemList,
            TotalCount = totalCount,
        };
    }
}
