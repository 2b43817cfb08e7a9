/*
 * Returns a paged list of string-typed extended properties, each paired with its data-source tag
 * binding, if any, and the device it belongs to. When a filter, status or organization unit is
 * given, matching device ids are turned into entity ids with DeviceEntityIdHelper and used to
 * narrow the properties. The properties are left-joined to the tag table, filtered by binding
 * state or tag id, counted, then paged in entity-id order. One repository call loads every device
 * the page refers to, and each row is mapped to a DTO.
 */
using AutoMapper.Internal;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.Utility.String;
using Jalrizo.FileManagement.Files;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.ObjectExtending;
using Volo.Abp.Uow;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 设备
    /// </summary>
    public partial class DeviceAppService : CrudAppService<Device, DeviceDto, Guid, GetDevcieRequestDto, DeviceCreateDto, DeviceUpdateDto>,IDeviceAppService
    {
        public virtual async Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> GetDataSourceTagsAsync(GetDataSourceTagsWithDeviceRequestDto input)
        {
            DeviceEntityIdHelper entityHelper = LazyServiceProvider
               .LazyGetRequiredService<DeviceEntityIdHelper>();


            // Null means no narrowing by device; an empty list means no device matched, so every
            // property is filtered out.
            List<String> entityIds = null;
            if (!input.Filter.IsNullOrWhiteSpace() ||
                input.ManageOrganizationUnitId.HasValue ||
                !input.Status.IsNullOrEmpty())
            {
                var deviceQuery = (await _deviceRepository.GetQueryableAsync())
                    .WhereIf(!input.Filter.IsNullOrEmpty(),new DeviceFilterSpecification(input.Filter))
                    .WhereIf(!input.Status.IsNullOrEmpty(), x=> x.Status== input.Status)
                    .WhereIf(input.ManageOrganizationUnitId.HasValue, x=>x.ManageOrganizationUnitId.HasValue&&   x.ManageOrganizationUnitId.Value == input.ManageOrganizationUnitId.Value);

                var deviceIds  = await AsyncExecuter.ToListAsync(deviceQuery.Select(x => x.Id));

                // Property rows refer to their owner by an entity id string, so device Guids are
                // converted here; GetId reverses this later.
                entityIds = deviceIds.Select(entityHelper.ToEntityId).ToList();
            }

            var stringPropertyRange = ExtendPropertyType.String.ToString().String2Unicode();

            // The result is still a query, so the filters and joins below are combined into one
            // database query.
            var properties = await _extendPlusRepository.Query(stringPropertyRange, "ExtendPropertyManagementExtendProperties")
                            .ConfigureAwait(false);




            var dataSourceTagQuery = await _deviceDataSourceTagRepository.GetQueryableAsync();

            if (entityIds != null)
            {
                properties = properties.Where(x => entityIds.Contains(x.EntityId));
            }
            // This is a left join: a property with no tag row still appears, with dt set to null.
            var query = from p in properties
                        join dt in dataSourceTagQuery on p.Id equals dt.FiledId
                        into tagGroup
                        from dt in tagGroup.DefaultIfEmpty()
                        select new 
                        {
                            p,dt
                        };

            // OnlyUnBindTag is nullable: true keeps only unbound properties, false keeps only
            // bound ones, null keeps both. A TagId filter does a substring match and implies a
            // binding.
            query = query.WhereIf(input.OnlyUnBindTag == true, x => x.dt == null)
            .WhereIf(!input.TagId.IsNullOrEmpty(), x => x.dt != null && x.dt.TagId != null && x.dt.TagId.Contains(input.TagId))
            .WhereIf(input.OnlyUnBindTag == false, x => x.dt != null);

            // The count is taken before paging, so it is the total across all pages.
            var count = await AsyncExecuter.LongCountAsync(query);

            var queryResult = await AsyncExecuter
                .ToListAsync(
                query.OrderBy(x => x.p.EntityId)
                .PageBy(input));

            // Both owner ids and bound device ids are gathered, so one query loads every device
            // that the rows below look up.
            var resultDeviceIds = queryResult
                .Select(x => entityHelper.GetId(x.p.EntityId))
                .Concat(queryResult.Where(x => x.dt != null).Select(x => x.dt.DeviceId).ToList())
                .ToList();

            List<Device> devices =
              await _deviceRepository.GetListAsync(x => resultDeviceIds.Contains(x.Id));

            List<DevicePropertyWithReatimeTagDto> devicePropertyDtos = new();

            foreach (var item in queryResult)
            {
                // When a tag is bound, the tag's DeviceId replaces the property's owner as the
                // device shown.
                var currentDevice=devices.FirstOrDefault(x => x.Id == entityHelper.GetId(item.p.EntityId));
                if (item.dt != null)
                {
                    currentDevice = devices.FirstOrDefault(x => x.Id == item.dt.DeviceId);
                }

                devicePropertyDtos.Add(new DevicePropertyWithReatimeTagDto()
                {
                    FiledId = item.p.Id,
                    FiledDisplay = item.p.DisplayName,
                    EntityId = item.p.EntityId,
                    DataGroup = item.dt?.DataGroup,
                    TagId = item.dt?.TagId,
                    TagDisplay = item.dt?.BindTagName,
                    Device=ObjectMapper.Map<Device,DeviceDto>(currentDevice),
                });
            }


            return new(count, devicePropertyDtos);
        }
    }
}
