#region Using Directives
// ReSharper disable RedundantUsingDirective

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using Jalrinix.AbpExtensions.EpPlus;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.deviceStatus;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties.Extensions;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Uow;

// ReSharper enable RedundantUsingDirective
#endregion

namespace Jalrinix.EquipmentManagement.ExtendProperties
{
	/// <summary>
	/// Application service that manages a device's extended properties, the property groups
	/// (templates) that organise them, and the ordering inside both. Create, update, lock and
	/// delete calls go to the extend-property repository, the generic extend-property app service
	/// and the template repository, with the device found first through the device repository.
	/// Reads get properties and groups for a device from the device extend-property manager and
	/// pass them through CreateMapOutputDto(s), which adds property type and parent id and sorts
	/// the result. History properties bound to a data-source tag also write that tag onto the
	/// device before the property is saved. Paged device listings first collect device ids from
	/// templates or properties, then filter and page the devices and load each device's groups and
	/// properties one device at a time.
	/// </summary>
	[Authorize]
    public class DeviceExtendPropertyAppService : EquipmentManagementAppService,
        IDeviceExtendPropertyAppService
    {
        /// <summary>
        /// Source of the device that owns each property; its CreateExtendPropertyEntityId builds
        /// the key that ties a property to that device.
        /// </summary>
        private readonly IDeviceRepository _deviceRepository;
        private readonly IExtendPropertyAppService _extendPropertyAppService;
        /// <summary>
        /// Group (template) store; group membership and in-group order live in each template's
        /// Properties collection as PropertyId/Sort pairs.
        /// </summary>
        private readonly IExtendPropertyTemplateRepository _extendPropertyTemplateRepository;
        private readonly IExtendPropertyRepository _extendPropertyRepository;
        private readonly IDeviceExtendPropertyManager _deviceExtendPropertyManager;
        /// <summary>
        /// Passed to SetPropertyType and SetParentId in CreateMapOutputDto so they can deserialize
        /// values held in the DTO.
        /// </summary>
        private readonly Volo.Abp.Json.IJsonSerializer _serializer;
        /// <summary>
        /// Used only to turn a device's entity id into the stored EntityId form when properties are
        /// created.
        /// </summary>
        private readonly IExtendPropertyManager _extendPropertyManager;
        private readonly IDeviceDataSourceTagRepository _deviceDataSourceTagRepository;
        private readonly IHdOrganizationUnitLookupAppService _hdOrganizationUnitLookupAppService;
        /// <summary>
        /// Carries the device-status initialisation event published by
        /// DeviceStatusExtendPropertyInitAsync.
        /// </summary>
        private readonly ILocalEventBus _localEventBus;

        public DeviceExtendPropertyAppService(IDeviceDataSourceTagRepository deviceDataSourceTagRepository,Volo.Abp.Json.IJsonSerializer jsonSerializer,IExtendPropertyManager extendPropertyManager,IDeviceRepository deviceRepository,
            IExtendPropertyAppService extendPropertyAppService,
            IExtendPropertyTemplateRepository extendPropertyTemplateRepository,
            IDeviceExtendPropertyManager deviceExtendPropertyManager,
            IExtendPropertyRepository extendPropertyRepository,
            IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService,
            ILocalEventBus localEventBus)
        {
            _hdOrganizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
            _serializer = jsonSerializer;
            _extendPropertyManager = extendPropertyManager;
            _deviceRepository = deviceRepository;
            _extendPropertyAppService = extendPropertyAppService;
            _extendPropertyTemplateRepository = extendPropertyTemplateRepository;
            _deviceExtendPropertyManager = deviceExtendPropertyManager;
            _extendPropertyRepository = extendPropertyRepository;
            _deviceDataSourceTagRepository = deviceDataSourceTagRepository;
            _localEventBus = localEventBus;
        }

        public virtual List<DeviceExtendPropertyDto> CreateMapOutputDtos(
            List<ExtendPropertyDto> sources)
        {
            // Orders by property type first and then by Sort, so properties of one type stay
            // together in their own sort order.
            return sources.Select(CreateMapOutputDto).OrderBy(x=>x.PropertyType).ThenBy(x => x.Sort).ToList();
        }
        
        public virtual DeviceExtendPropertyDto CreateMapOutputDto(
            ExtendPropertyDto source)
        {
            // 创建映射
            var propertyDto = ObjectMapper.Map<ExtendPropertyDto, DeviceExtendPropertyDto>(source);


            // A failure while deriving type or parent id is logged and swallowed, so the caller
            // still gets the mapped DTO without those two values instead of an error.
            try
            {
                // Type and parent id are derived only when the DTO has an EntityId; properties
                // without one come back with just the mapped fields.
                if (!propertyDto.EntityId.IsNullOrEmpty())
                {
                    propertyDto.SetPropertyType(_serializer)
                        .SetParentId(_serializer);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Deserialize Error:" + ex.Message);
                Logger.LogException(ex);
            }

            return propertyDto;
        }

        public virtual List<DeviceExtendPropertyDto> CreateMapOutputDtos(
            List<ExtendProperty> sources)
        {
            // Same ordering as the ExtendPropertyDto overload: property type first, then Sort.
            return sources.Select(CreateMapOutputDto).OrderBy(x=>x.PropertyType).ThenBy(x => x.Sort).ToList();
        }
        
        public virtual DeviceExtendPropertyDto CreateMapOutputDto(
            ExtendProperty source)
        {
            // 创建映射
            var propertyDto = ObjectMapper.Map<ExtendProperty, DeviceExtendPropertyDto>(source);


            // As in the other overload, deserialization errors are logged and the partly filled
            // DTO is still returned.
            try
            {
                if (!propertyDto.EntityId.IsNullOrEmpty())
                {
                    propertyDto.SetPropertyType(_serializer)
                        .SetParentId(_serializer);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Deserialize Error:" + ex.Message);
                Logger.LogException(ex);
            }

            return propertyDto;
        }
        
        [Authorize("EquipmentManagement.ExtendProperty.Create")]
        [UnitOfWork]
        public async Task<DeviceExtendPropertyDto> CreateAsync(DeviceExtendPropertyCreateOrUpdateDto input)
        {
            var device =
                await _deviceRepository.GetAsync(input.DeviceId);
            
            // The device's own id form is converted by the extend-property manager into the
            // EntityId string that later device queries match on.
            var entityId = _extendPropertyManager.ToEntityId(device.CreateExtendPropertyEntityId());

            var entity = new ExtendProperty(
                GuidGenerator.Create(),
                input.FieldName,
                Device.EntityTypeName,
                entityId,
                input.DisplayName,
                input.DataType,
                input.Sort,
                input.Value,
                input.Description,
                input.Editabled, input.Required,
                input.ListId, input.DataTypeId,
                input.Unit,input.MaxLimit,input.MinLimit, 
                tenantId: CurrentTenant.Id
            );
                                                                          
            entity.SetPropertyType(input.PropertyType);
            // Marks the property as belonging to this device itself.
            entity.SetIsMine(true);
            
            // Input extra properties are copied first, so the DataSourceDataGroup and
            // DataSourceTagId values set below overwrite any same-named keys from the input.
            foreach (var item in input.ExtraProperties)
            {
                entity.SetProperty(item.Key, item.Value);
            }
            
            
            // Tag binding happens only for History properties with a non-blank tag id; other
            // types, or a blank tag id, skip the device update entirely.
            if (input.PropertyType == ExtendPropertyType.History && !input.DataSourceTagId.IsNullOrWhiteSpace())
            {
                // entity.Id already holds the id from GuidGenerator, so the device can reference
                // the property before the property row is inserted.
                device.AddDataSourceTag(entity.Id, input.DataSourceDataGroup, input.DataSourceTagId, input.DataSourceTagName);
                // The device is saved right away, before the property insert; both run inside the
                // method's unit of work.
                await _deviceRepository.UpdateAsync(device, true);
                
                entity.SetProperty("DataSourceDataGroup", input.DataSourceDataGroup);
                entity.SetProperty("DataSourceTagId", input.DataSourceTagId);
            }

            // Saved immediately so the returned entity reflects what was stored before it is
            // mapped.
            entity = await _extendPropertyRepository.InsertAsync(entity, true);

            var dto = ObjectMapper.Map<ExtendProperty, ExtendPropertyDto>(entity);

            // Mapped twice, entity to ExtendPropertyDto and then to DeviceExtendPropertyDto, so
            // the output gets the same type and parent-id handling as every read path.
            return CreateMapOutputDto(dto);
        }
        
        /// <summary>
        /// Hidden from remote calls and without permission or unit-of-work attributes; otherwise
        /// its steps match CreateAsync one for one.
        /// </summary>
        [RemoteService(false)]
        public async Task<DeviceExtendPropertyDto> CreateNoAuthAsync(DeviceExtendPropertyCreateOrUpdateDto input)
        {
            var device =
                await _deviceRepository.GetAsync(input.DeviceId);
            
            var entityId = _extendPropertyManager.ToEntityId(device.CreateExtendPropertyEntityId());

            var entity = new ExtendProperty(
                GuidGenerator.Create(),
                input.FieldName,
                Device.EntityTypeName,
                entityId,
                input.DisplayName,
                input.DataType,
                input.Sort,
                input.Value,
                input.Description,
                input.Editabled, input.Required,
                input.ListId, input.DataTypeId,
                input.Unit,input.MaxLimit,input.MinLimit, 
                tenantId: CurrentTenant.Id
            );
                                                                         
            entity.SetPropertyType(input.PropertyType);
            entity.SetIsMine(true);
            
            foreach (var item in input.ExtraProperties)
            {
                entity.SetProperty(item.Key, item.Value);
            }
            
            
            // Same tag rule as CreateAsync: only History properties with a non-blank tag id update
            // the device.
            if (input.PropertyType == ExtendPropertyType.History && !input.DataSourceTagId.IsNullOrWhiteSpace())
            {
                device.AddDataSourceTag(entity.Id, input.DataSourceDataGroup, input.DataSourceTagId, input.DataSourceTagName);
                await _deviceRepository.UpdateAsync(device, true);
                
                entity.SetProperty("DataSourceDataGroup", input.DataSourceDataGroup);
                entity.SetProperty("DataSourceTagId", input.DataSourceTagId);
            }

            entity = await _extendPropertyRepository.InsertAsync(entity, true);

            var dto = ObjectMapper.Map<ExtendProperty, ExtendPropertyDto>(entity);

            return CreateMapOutputDto(dto);
        }
        
        [Authorize("EquipmentManagement.ExtendProperty.Edit")]
        [UnitOfWork]
        public async Task<DeviceExtendPropertyDto> UpdateAsync(Guid id,
            DeviceExtendPropertyCreateOrUpdateDto input)
        {
            var device =
                await _deviceRepository.GetAsync(input.DeviceId);
            
            // Here the device's entity id is given to the generic service as it is, without the
            // ToEntityId step the create methods use.
            var entityId = device.CreateExtendPropertyEntityId();
            
            // The property type is not copied into updateInput; in this method it only decides
            // whether the tag branch below runs.
            var updateInput = new CreateUpdateExtendPropertyDto
            {
                DataType = input.DataType,
                FieldName = input.FieldName,
                DisplayName = input.DisplayName,
                ListId = input.ListId,
                DataTypeId = input.DataTypeId,
                Description = input.Description,
                Editabled = input.Editabled,
                Required = input.Required,
                EntityId = entityId,
                EntityTypeName = Device.EntityTypeName,
                Value = input.Value,
                Sort = input.Sort,
                Unit = input.Unit,
                MaxLimit = input.MaxLimit,
                MinLimit = input.MinLimit,
                ExtraProperties = input.ExtraProperties
            };
          
              
            // The tag is attached under the id of the property being updated, and the device is
            // saved before the property update runs.
            if (input.PropertyType == ExtendPropertyType.History && !input.DataSourceTagId.IsNullOrWhiteSpace())
            {
                device.AddDataSourceTag(id, input.DataSourceDataGroup, input.DataSourceTagId, input.DataSourceTagName);
                await _deviceRepository.UpdateAsync(device, true);

                // Indexer assignment adds or replaces the two keys, so re-binding a property to a
                // new tag overwrites the earlier group and tag id.
                updateInput.ExtraProperties["DataSourceDataGroup"] = input.DataSourceDataGroup;
                updateInput.ExtraProperties["DataSourceTagId"] = input.DataSourceTagId;
            }
            // The generic service performs the actual property update and returns an
            // ExtendPropertyDto that is then mapped for the device view.
            var dto = await _extendPropertyAppService.UpdateAsync(id, updateInput);
            
            return CreateMapOutputDto(dto);
        }
        
        [Authorize("EquipmentManagement.ExtendProperty.Delete")]
        [UnitOfWork]
        public async Task DeleteAsync(Guid id)
        {
            // The second argument asks for details, so each matching template comes back with its
            // Properties loaded and RemoveProperty can act on them.
            var tpls = await _extendPropertyTemplateRepository.GetListAsync(x =>
                x.Properties.Select(p => p.PropertyId).Contains(id), true);
            // Every group that references the property drops it before the property itself is
            // deleted, so no template keeps a dangling PropertyId.
            foreach (var tpl in tpls)
            {
                tpl.RemoveProperty(id);
                await _extendPropertyTemplateRepository.UpdateAsync(tpl);
            }
            await _extendPropertyAppService.DeleteAsync(id);
        }

        public async Task<DeviceExtendPropertyDto> GetAsync(Guid id)
        {
            var dto = await _extendPropertyAppService.GetAsync(id);
            
            return CreateMapOutputDto(dto);
        }

        public async Task<ListResultDto<DeviceExtendPropertyDto>> GetDevicePropertiesAsync(
            GetDevicePropertiesRequestDto input)
        {
            // Looks the device up by id first and, if that fails, by code, so a caller may supply
            // either one; the error only comes when both miss.
            var device = await _deviceRepository.FirstOrDefaultAsync(x => x.Id == input.DeviceId);
            if (device is null)
            {
                device = await _deviceRepository.FirstOrDefaultAsync(x => x.Code == input.DeviceCode);
                if (device is null)
                {
                    throw new UserFriendlyException($"设备[{input.DeviceId}][{input.DeviceCode}]不存在！");
                }
            }

            // The manager decides which properties belong to the device; this method only resolves
            // the device and maps the result.
            var properties = await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);

            return new ListResultDto<DeviceExtendPropertyDto>(CreateMapOutputDtos(properties));
        }

        [Authorize("EquipmentManagement.ExtendProperty.Edit")]
        public async Task LockAsync(Guid id, bool isLocked)
        {
            var entity = await _extendPropertyRepository.GetAsync(id);
            // Sets the locked flag to the given value, so the same call both locks and unlocks.
            entity.SetIsLocked(isLocked);
            await _extendPropertyRepository.UpdateAsync(entity);
        }

        private DeviceExtendPropertyGroupDto CreateExtendPropertyGroupDto(ExtendPropertyTemplate entity)
        {
            var item = ObjectMapper.Map<ExtendPropertyTemplate, DeviceExtendPropertyGroupDto>(entity);
            // Derives the group's property type from the mapped DTO, then orders its members by
            // their in-group Sort.
            item.SetPropertyType();
            item.Properties = item.Properties.OrderBy(x => x.Sort).ToList();

            return item;
        }
        
        [Authorize("EquipmentManagement.ExtendPropertyGroup.Create")]
        public async Task<DeviceExtendPropertyGroupDto> CreateDeviceExtendPropertyGroupAsync(
            DeviceExtendPropertyGroupCreateDto input)
        {
            var device = await _deviceRepository.GetAsync(input.DeviceId);

            // Groups are scoped per device and per property type through this entity type name, so
            // equal names under different devices or types don't clash.
            var entityTypeName = device.GetExtendPropertyGroupEntityTypeName(input.PropertyType);

            // If a group with this name already exists for the device and type, it is returned
            // unchanged and input.Description is ignored.
            var item =
                await _extendPropertyTemplateRepository.FindAsync(x =>
                    x.EntityTypeName == entityTypeName
                    && x.Name == input.Name);

            if (item == null)
            {
                item = new ExtendPropertyTemplate(GuidGenerator.Create(), null, entityTypeName, input.Name,
                    input.Description, CurrentTenant.Id);
                item = await _extendPropertyTemplateRepository.InsertAsync(item);
            }

            return CreateExtendPropertyGroupDto(item);
        }

        [Authorize("EquipmentManagement.ExtendPropertyGroup.Edit")]
        [UnitOfWork]
        public async Task<DeviceExtendPropertyGroupDto> UpdateDeviceExtendPropertyGroupAsync(
            Guid id, DeviceExtendPropertyGroupUpdateDto input)
        {

            var entity = await _extendPropertyTemplateRepository.GetAsync(id);
            // The rename is refused when another group under the same entity type name already
            // uses the name; the group's own record is left out of that check by id.
            var conflict = await _extendPropertyTemplateRepository.FindAsync(x =>
                x.EntityTypeName == entity.EntityTypeName && x.Name == input.Name && x.Id != id);
            if (conflict != null)
            {
                throw new UserFriendlyException(L["NameCanNotRepeat"]);
            }

            entity.SetName(input.Name);
            entity.SetDescription(input.Description);
            entity = await _extendPropertyTemplateRepository.UpdateAsync(entity);

            return CreateExtendPropertyGroupDto(entity);
        }

        
        [Authorize("EquipmentManagement.ExtendPropertyGroup.Delete")]
        [UnitOfWork]
        public async Task DeleteDeviceExtendPropertyGroupAsync(Guid groupId)
        {
            var item = await _extendPropertyTemplateRepository.GetAsync(groupId);
            // Only an empty group can be deleted; remove its properties first through
            // DeleteExtendPropertyFromGroupAsync or AddExtendPropertyToGroupAsync.
            if (item.Properties.Any())
            {
                throw new UserFriendlyException(L["CanNotDeletePropertyGroupMessage"]);
            }

            await _extendPropertyTemplateRepository.DeleteAsync(groupId);
        }

        public async Task<ListResultDto<DeviceExtendPropertyGroupDto>> GetDeviceExtendPropertyGroupsAsync(
            Guid deviceId)
        {
            var device = await _deviceRepository.GetAsync(deviceId);

            var tpls = await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);


            return new ListResultDto<DeviceExtendPropertyGroupDto>(tpls.Select(x => CreateExtendPropertyGroupDto(x)).ToList());
        }

        public async Task<DeviceWithExtendPropertyGroupDto> GetDeviceWithExtendPropertyAsync(Guid deviceId)
        {
            var device = await _deviceRepository.GetAsync(deviceId);
            
            // Groups and properties come from two separate manager calls, so a property can appear
            // both inside a group and in the flat ExtendPropertyDto list.
            var groups =
                await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);
            
            var ret = new DeviceWithExtendPropertyGroupDto
            {
                Code = device.Code,
                Name = device.Name,
                DeviceExtendPropertyGroups = groups.Select(CreateExtendPropertyGroupDto).ToList()
            };


            var properties =
                await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);
            
            ret.ExtendPropertyDto = CreateMapOutputDtos(properties);
            return ret;
        }



        public async Task<List<DeviceExtendPropertyDto>> ReOrderAsync(Guid sourceId, Guid targetId, int position)
        {
            // Only sourceId is used here, to find which device's properties (same EntityId) take
            // part in the reorder.
            var source = await _extendPropertyRepository.GetAsync(sourceId);//拖动的属性

            var list = await _extendPropertyRepository.GetListAsync(x =>
                x.EntityTypeName == Device.EntityTypeName && x.EntityId == source.EntityId);

            // Works on the device's properties ordered by their current Sort so that list
            // positions match display order.
            list = list.OrderBy(x => x.Sort).ToList();

            // Re-selects the source from the loaded list so the instance being moved is the same
            // one that is renumbered and saved.
            source = list.FirstOrDefault(x => x.Id == sourceId);
            var target = list.FirstOrDefault(x => x.Id == targetId) ?? throw new UserFriendlyException("拖动无效！");

            // A position of 0 leaves the order as it is and only compacts Sort values; a positive
            // position puts the source after the target and a negative one before it.
            if (position != 0)
            {
                list.RemoveAll(x => x.Id == sourceId);
                // Example: order A,B,C,D, move A after C with position 1: removing A gives B,C,D,
                // IndexOf(C) is 1, plus 1 gives 2, so the result is B,C,A,D.
                list.Insert(list.IndexOf(target) + (position > 0 ? 1 : 0), source);
            }

            // Renumbers every property from 0 in list order, closing gaps and duplicates left by
            // earlier edits.
            var index = 0;
            foreach (var item in list)
            {
                item.Sort = index;
                index++;
            }

            // All of the device's properties are written back, not only the moved one, since any
            // of their Sort values may have changed.
            await _extendPropertyRepository.UpdateManyAsync(list, true);

            return CreateMapOutputDtos(list);
        }
        
        [Authorize("EquipmentManagement.ExtendPropertyGroup.Edit")]
        public async Task AddExtendPropertyToGroupAsync(AddExtendPropertyToGroupDto input)
        {
            var tpl = await _extendPropertyTemplateRepository.GetAsync(input.GroupId);
            // Loads the Properties collection explicitly so that the removal and renumbering below
            // act on the stored membership.
            await _extendPropertyTemplateRepository.EnsureCollectionLoadedAsync(tpl, x => x.Properties);

            //移除组中已经不包含的属性
            tpl.Properties.RemoveAll(x => !input.Properties.Contains(x.PropertyId));
            
            //设置原来属性的顺序
            var originalProperties = tpl.Properties.OrderBy(x => x.Sort).ToList();
            // After removal the kept members are renumbered 0..n-1 in their old order; index then
            // holds n, the first slot for new members.
            var index = 0;
            foreach (var p in originalProperties)
            {
                tpl.SetPropertySort(p.PropertyId, index);
                index++;
            }

            //注意索引起始位
            foreach (var item in input.Properties.Where(x =>
                         !tpl.Properties.Select(p => p.PropertyId).Contains(x)))
            {
                // Example: group X(0), Y(1), Z(2) with input [Z, W, X]: Y is dropped, X becomes 0
                // and Z 1, then W is added with Sort 2.
                tpl.AddProperty(item, index);
                index++;
            }

            await _extendPropertyTemplateRepository.UpdateAsync(tpl, true);
        }

        [Authorize("EquipmentManagement.ExtendPropertyGroup.Edit")]
        public async Task SetExtendPropertySortInGroupAsync(SetExtendPropertySortInGroupDto input)
        {
            var tpl = await _extendPropertyTemplateRepository.GetAsync(input.GroupId);
            await _extendPropertyTemplateRepository.EnsureCollectionLoadedAsync(tpl, x => x.Properties);

            // First throws if the property is not a member of the group.
            var p = tpl.Properties.Where(x => x.PropertyId == input.ExtendPropertyId).First();

            // Moving up: input.Sort is the target slot. Example: move the item at 3 to 1, so items
            // at 1 and 2 shift to 2 and 3 and the moved item takes 1.
            if (p.Sort > input.Sort)
            {
                foreach (var item in tpl.Properties)
                {
                    if (item.Sort >= input.Sort && item.Sort < p.Sort)
                    {
                        item.Sort = item.Sort + 1;
                    }
                }

                tpl.SetPropertySort(input.ExtendPropertyId, input.Sort);
            }
            else
            {
                foreach (var item in tpl.Properties)
                {
                    if (item.Sort <= input.Sort - 1 && item.Sort > p.Sort)
                    {
                        item.Sort = item.Sort - 1;
                    }
                }

                tpl.SetPropertySort(input.ExtendPropertyId, input.Sort - 1);
            }

            // A final pass renumbers every member from 0 in Sort order so the group ends up with
            // contiguous values.
            var index = 0;
            foreach (var item in tpl.Properties.OrderBy(x => x.Sort))
            {
                item.Sort = index;
                index++;
            }

            await _extendPropertyTemplateRepository.UpdateAsync(tpl, true);
        }

        [Authorize("EquipmentManagement.ExtendPropertyGroup.Delete")]
        public async Task DeleteExtendPropertyFromGroupAsync(DeleteExtendPropertyFromGroupDto input)
        {
            var tpl = await _extendPropertyTemplateRepository.GetAsync(input.GroupId);
            await _extendPropertyTemplateRepository.EnsureCollectionLoadedAsync(tpl, x => x.Properties);

            // Kept before removal so its Sort is still known for closing the gap; First throws if
            // the property is not in the group.
            var p = tpl.Properties.Where(x => x.PropertyId == input.PropertyId).First();

            tpl.RemoveProperty(input.PropertyId);
            // Members after the removed one move up by one. Example: sorts 0,1,2,3 and removing
            // the one at 1 leaves the former 2 and 3 at 1 and 2.
            foreach (var item in tpl.Properties)
            {
                if (item.Sort > p.Sort)
                {
                    item.Sort = item.Sort - 1;
                }
            }

            await _extendPropertyTemplateRepository.UpdateAsync(tpl, true);
        }

        public async Task<FileDto> DownloadExtendPropertiesAsync(Guid id)
        {
            var ret = new List<ExtendPropertyGroupWithDetailDto>();
            
            // The Excel exporter is resolved only when a download is requested.
            var epPlusExcelExporter = LazyServiceProvider.LazyGetRequiredService<IEpPlusExcelExporter>();
            
            var device = await _deviceRepository.GetAsync(id);
            
            var properties =
                await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);
            
            var propertyGroups = await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);

            // Rows are written group by group; a property that belongs to several groups gets one
            // row per group.
            foreach (var group in propertyGroups)
            {
                var groupProperties = properties
                    .Where(x => group.Properties
                        .Select(p => p.PropertyId)
                        .Contains(x.Id)).ToList();
                

                var items = CreateMapOutputDtos(
                        groupProperties)
                    .Select(x => ExtendPropertyGroupWithDetailDto.FromProperty(x).SetGroup(group.Name))
                    .ToList();

                ret.AddRange(items);
            }

            // Properties not in any of the device's groups follow after all group rows with an
            // empty group name.
            var notGrouped =
                properties.Where(p => !propertyGroups
                        .SelectMany(x => x.Properties)
                        .Select(x => x.PropertyId)
                        .Contains(p.Id)).ToList();

            ret.AddRange(notGrouped
                .Select(x => ExtendPropertyGroupWithDetailDto.FromProperty(CreateMapOutputDto(x)).SetGroup("")));
            
            // Keys are DTO member names and values are the column titles, so column order follows
            // the order of these entries.
            var header = new Dictionary<string, string>
            {
                { "Id", "Id" },
                { "GroupName", "分组" },
                { "DisplayName", "属性名称" },
                { "FieldName", "字段标识" },
                { "Value", "默认值" },
                { "PropertyType", "属性类型" },
                { "DataType", "数据类型" },
                { "Editabled", "可编辑" },
                { "Required", "必填" },
                { "Description", "描述" },
                { "DataTypeId", "自定义数据" },
                { "Sort", "顺序" }
            };

            FileDto excelFile = epPlusExcelExporter.ExportToFile(device.Name + "-属性列表","属性列表",ret,header);
            
            return excelFile;
        }

        public async Task<PagedResultDto<DeviceWithExtendPropertyGroupDto>> GetDeviceExtendPropertyGroupsByDeviceAsync(
            GetDevicePropertiesGroupRequestDto input)
        {
            // The count and the page come from two separate queries built with the same filters,
            // so both describe the same set of devices.
            var totalCount =
                await GetCountByExtendPropertyGroupAsync(input.propertyType, input.OrgId)
                    .ConfigureAwait(false);

            var items = await GetListByExtendPropertyGroupAsync(input.propertyType, input.Sorting, input.SkipCount,
                    input.MaxResultCount, true, input.OrgId)
                .ConfigureAwait(false);

            return new PagedResultDto<DeviceWithExtendPropertyGroupDto>(totalCount, items);
        }
        
        protected async Task<int> GetCountByExtendPropertyGroupAsync(
            ExtendPropertyType? propertyType = null,
            Guid? OrgId = null
        )
        {
            var templateQueryable = await _extendPropertyTemplateRepository.GetQueryableAsync();
            // propertyType.ToString() gives the enum member name, and only templates whose
            // EntityTypeName contains that text are kept; without a type, every template counts.
            List<string> ids = templateQueryable.WhereIf(propertyType.HasValue, x => (x.EntityTypeName.Contains(propertyType.ToString()))).Select(p => p.EntityTypeName).ToList();
            // Keeps the text after the first '|' and before any second one, which is then compared
            // with a device id string; a name with no '|' would make the indexer throw.
            ids = ids.Select(x => x.Split('|')[1]).ToList();

            var devices = await _deviceRepository.GetQueryableAsync();
            // ids is an in-memory list here, so Contains becomes a membership test on each
            // device's id string; the org filter applies only when OrgId is given.
            var query = devices.WhereIf(OrgId.HasValue, p => p.ManageOrganizationUnitId == OrgId.Value).Where(p => ids.Contains(p.Id.ToString()));

            return query.Count();
        }
        
        
        protected async Task<List<DeviceWithExtendPropertyGroupDto>> GetListByExtendPropertyGroupAsync(
            ExtendPropertyType? propertyType = null,
            string? sorting = null,
            int skipCount = 0,
            int maxResultCount = int.MaxValue,
            bool includeDetails = false,
            Guid? OrgId = null
        )
        {
            var templateQueryable = await _extendPropertyTemplateRepository.GetQueryableAsync();
            List<string> ids = templateQueryable.WhereIf(propertyType.HasValue, x => (x.EntityTypeName.Contains(propertyType.ToString()))).Select(p => p.EntityTypeName).ToList();
            ids = ids.Select(x => x.Split('|')[1]).ToList();

            var devices = await _deviceRepository.GetQueryableAsync();
            var query = devices.WhereIf(OrgId.HasValue, p => p.ManageOrganizationUnitId == OrgId.Value).Where(p => ids.Contains(p.Id.ToString()));

            // The sorting text is applied through System.Linq.Dynamic.Core; blank or missing
            // sorting falls back to CreationTime.
            var pagedDevices = query
                .OrderBy(sorting.IsNullOrWhiteSpace() ? nameof(Device.CreationTime) : sorting)
                .PageBy(skipCount, maxResultCount)
                .ToList();
            var ret = new List<DeviceWithExtendPropertyGroupDto>();

            // Each device on the page costs two manager calls, one for its groups and one for its
            // properties.
            foreach (var device in pagedDevices)
            {
                var groups =
                    await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);
                
                var item = new DeviceWithExtendPropertyGroupDto();

                item.DeviceExtendPropertyGroups =
                    groups.Select(x => CreateExtendPropertyGroupDto(x)).ToList();

                item.Code = device.Code;
                item.Name = device.Name;
                
                var properties =
                    await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);
            
                item.ExtendPropertyDto = CreateMapOutputDtos(properties);

                ret.Add(item);
            }


            return ret;
        }
        
        
        
        
        
        /// <summary>
        /// Open to anonymous callers and left out of auditing.
        /// </summary>
        [AllowAnonymous]
        [DisableAuditing]
        public async Task<DeviceExtendPropertyValueDto> GetValueAsync(GetDeviceExtendPropertyDto input)
        {
            // A missing property or a missing device returns null instead of throwing.
            var entity = await _extendPropertyRepository.FindAsync(input.PropertyId);
            if (entity == null)
            {
                return null;
            }

            var device = await _deviceRepository.FindAsync(input.DeviceId);
            if (device == null)
            {
                return null;
            }

            // Value is the property's stored value and Time is the current clock reading at the
            // call, not the time the value was recorded.
            return new DeviceExtendPropertyValueDto
            {
                FieldId = input.PropertyId,
                FieldName = entity.FieldName,
                DisplayName = entity.DisplayName,
                Time = Clock.Now,
                Value = entity.Value,
                DeviceCode = device.Code,
                DeviceId = device.Id,
                DeviceName = device.Name,
                DataType = entity.DataType,
                PropertyType = entity.GetPropertyType()
            };
        }
        
        
        
        
        
        
        public async Task<PagedResultDto<DeviceWithExtendPropertyGroupDto> > GetDeviceExtendPropertyByDeviceAsync(
            GetDevicePropertiesGroupRequestDto input)
        {
            // The given OrgId is expanded through the organization lookup, and every unit id it
            // returns is used as an allowed owner.
            var orgs = (await _hdOrganizationUnitLookupAppService.GetListAllAsync(input.OrgId)).Items;
            var allUnitIds = orgs.Select(a => a.Id).ToList();

            // Count and page use the same property type, unit ids and text filter so the total
            // matches the paged set.
            var totalCount = await GetCountByExtendPropertyAsync(input.propertyType, allUnitIds, input.Filter);

            var items = await GetListByExtendPropertyAsync(input.propertyType, input.Sorting, input.SkipCount,
                input.MaxResultCount, true, allUnitIds, input.Filter);
            
            return new PagedResultDto<DeviceWithExtendPropertyGroupDto>(totalCount,items);
        }
        
        protected async Task<int> GetCountByExtendPropertyAsync(
            ExtendPropertyType? propertyType = null,
            List<Guid>? OrgIds = null,
            string Filter = ""
        )
        {
            var propertyQueryable = await _extendPropertyRepository.GetQueryableAsync();
            // Entity ids are made unique before devices are matched, so a device with many
            // matching properties counts once.
            List<string> ids = propertyQueryable.WhereIf(propertyType.HasValue, x => x.GetPropertyType() == propertyType).Select(p => p.EntityId).Distinct().ToList();
            // Keeps the text between the third and fourth double quote of each EntityId, which is
            // then compared with each device id string.
            ids = ids.Select(x => x.Split('"')[3]).ToList();

            var devices = await _deviceRepository.GetQueryableAsync();
            // Each filter applies only when given: the text filter through
            // DeviceFilterSpecification, and the unit filter only for devices that have a managing
            // unit.
            var query = devices
                .WhereIf(!string.IsNullOrEmpty(Filter), new DeviceFilterSpecification(Filter).ToExpression())
                .WhereIf(!OrgIds.IsNullOrEmpty(),p=>p.ManageOrganizationUnitId.HasValue && OrgIds.Contains(p.ManageOrganizationUnitId.Value))
                .Where(p => ids.Contains(p.Id.ToString()));

            return query.Count();
        }
        
        protected async Task<List<DeviceWithExtendPropertyGroupDto>> GetListByExtendPropertyAsync(
            ExtendPropertyType? propertyType = null,
            string? sorting = null,
            int skipCount = 0,
            int maxResultCount = int.MaxValue,
            bool includeDetails = false,
            List<Guid>? OrgIds = null,
            string Filter = ""
        )
        {
            var propertyQueryable = await _extendPropertyRepository.GetQueryableAsync();
            // Same device-id extraction as GetCountByExtendPropertyAsync, so the page and the
            // count agree.
            List<string> ids = propertyQueryable.WhereIf(propertyType.HasValue, x => x.GetPropertyType() == propertyType).Select(p => p.EntityId).Distinct().ToList();
            
            ids = ids.Select(x => x.Split('"')[3]).ToList();

            var devices = await _deviceRepository.GetQueryableAsync();
            var query = devices
                .WhereIf(!string.IsNullOrEmpty(Filter), new DeviceFilterSpecification(Filter).ToExpression())
                .WhereIf(!OrgIds.IsNullOrEmpty(),p=>p.ManageOrganizationUnitId.HasValue && OrgIds.Contains(p.ManageOrganizationUnitId.Value))
                .Where(p => ids.Contains(p.Id.ToString()));

            // Only a null sorting falls back to CreationTime; any other text goes straight to the
            // dynamic OrderBy.
            var pagedDevices = query.OrderBy( sorting ?? nameof(Device.CreationTime))
                .PageBy(skipCount, maxResultCount).ToList();
            var ret = new List<DeviceWithExtendPropertyGroupDto>();

            foreach (var device in pagedDevices)
            {
                var groups =
                    await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);
                
                var item = new DeviceWithExtendPropertyGroupDto();

                item.DeviceExtendPropertyGroups =
                    groups.Select(x => CreateExtendPropertyGroupDto(x)).ToList();

                item.Code = device.Code;
                item.Name = device.Name;
                
                var properties =
                    await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);
            
                item.ExtendPropertyDto = CreateMapOutputDtos(properties);
                
                // Narrows to realtime properties only to decide which data-source tags to look up;
                // the DTO list already built keeps every property.
                properties = properties.Where(p => p.IsRealtimeProperty()).ToList();
                if (!properties.IsNullOrEmpty())
                {
                    var tagQueryable = await _deviceDataSourceTagRepository.GetQueryableAsync();
                    // Loads the device data-source tags whose FiledId matches one of these
                    // realtime property ids.
                    var deviceTags = tagQueryable.Where(p =>properties.Select(x=>x.Id).Contains(p.FiledId)).ToList();
                    foreach (var extproperty in item.ExtendPropertyDto)
                    {
                        // Every property DTO of the device gets a "tagkey" entry: the TagId of the
                        // first matching tag, or null when there is none; devices without realtime
                        // properties get no such entry.
                        extproperty.SetProperty("tagkey", deviceTags.Where(p=>p.FiledId == extproperty.Id).FirstOrDefault()?.TagId);
                    }
                }

                ret.Add(item);
            }


            return ret;
        }
        
        
        
        /// <summary>
        /// 查询设备及属性
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        public async Task<ListResultDto<DeviceInfoWithExtendPropertyDto>> GetDeviceInfoWithExtendPropertyAsync(
            GetDeviceInfoWithExtendPropertyDto input)
        {
            var result = new List<DeviceInfoWithExtendPropertyDto>();
            var entity = await _deviceRepository.FindAsync(input.DeviceId);
            // An unknown device yields an empty list; a known device always yields exactly one
            // item.
            if (entity == null)
            {
                return new ListResultDto<DeviceInfoWithExtendPropertyDto>();
            }

            var properties = await _deviceExtendPropertyManager.GetExtendPropertiesAsync(entity);

            
            var dto = new DeviceInfoWithExtendPropertyDto(entity.Id, entity.Name, entity.Code, entity.TenantId);
            
            foreach (var p in properties)
            {
                try
                {
                    object value = null;
                    // Numerical types become decimals, with a null value read as "0"; a value
                    // Convert cannot parse throws and is handled below.
                    if (p.DataType.IsNumerical())
                    {
                        value = Convert.ToDecimal(p.Value ?? "0");
                    }
                    else
                    {
                        value = p.Value;
                    }


                    // The value is stored under the property's FieldName, so FieldName works as
                    // the key on the result.
                    dto[p.FieldName] = value;
                }
                catch (Exception e)
                {
                    // A failing property is logged and left out while the rest are still filled
                    // in.
                    Logger.LogError("读取属性" + p.DisplayName + "出错");
                    Logger.LogException(e);
                }
            }


            result.Add(dto);

            return new ListResultDto<DeviceInfoWithExtendPropertyDto>(result);
        }

        public async Task DeviceStatusExtendPropertyInitAsync()
        {
            var devices = await _deviceRepository.GetQueryableAsync();
            // Collects the id of every device the repository queryable returns, with no filter
            // added here.
            var ids = devices.Select(x => x.Id).ToList();
            
            // One local event carries all ids and the current tenant id; the handlers subscribed
            // to AddDeviceStatusEvent do the actual work in-process.
            await _localEventBus.PublishAsync(
                new AddDeviceStatusEvent
                {
                    TenantId = CurrentTenant.Id,
                    DeviceIds = ids
                });
        }
    }


}
